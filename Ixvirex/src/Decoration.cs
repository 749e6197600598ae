/*
 * Holds one paint or decal entry: store, unlock and rental data copied from a data-table element,
 * or the empty entry used first in each list, plus an ownership expiry set either locally or from
 * a server value. A Day of -1 marks a permanent item throughout.
 */
using System;

public class Decoration : StoreItem
{
    public string Offer;
    public string OfferMath;
    public float OfferVariable;
    public int Day;
    public string PaintTex;
    public string PaintColor;
    public DecorationType Type;

    /// <summary>
    /// Converts the V3 enum to this DecorationType by its integer value; GetEmptyDecoration and
    /// GetDefaultTextureId do the same.
    /// </summary>
    public Decoration(DecalElement e, Ixvirex.Tank.UI.V3.DecorationType type) : this(e, (DecorationType)type)
    {
    }

    public Decoration(DecalElement e, DecorationType type)
    {
        Id = e.Id;
        Offer = e.Offer;
        OfferMath = e.OfferMath;
        OfferVariable = e.OfferVariable;
        Day = e.Day;
        UnlockType = (emUnlockType)e.UnlockType;
        UnlockVariable = e.UnlockVariable;
        MoneyType = (emMoneyType)e.MoneyType;
        Price = e.Price;
        PaintTex = e.PaintTex;
        PaintColor = e.PaintColor;
        Store = e.Store;
        Type = type;
    }

    public Decoration(DecorationType type)
    {
        Type = type;
    }

    public override bool IsPermanent
    {
        get
        {
            return Day == -1;
        }
    }

    /// <summary>
    /// Sets expiry on the client, for example Day 7 gives seven days from now.
    /// </summary>
    public void SetOwnerExpireTime()
    {
        Owned = true;
        ExpireTime = DateTime.Now.AddDays(Day);
    }

    public override void UpdateOwnership(object obj)
    {
        // obj is the seconds left, read as 0 when it can't be converted; 3600 expires in one hour,
        // and -1 also makes the item permanent.
        int expireTime = Ixvirex.Utility.ConvertToInt32(obj, 0);

        ExpireTime = DateTime.Now.AddSeconds(expireTime);
        if (expireTime == -1)
            Day = -1;
    }


    public void SetAsDefault(string defaultItemId)
    {
        // Replaces Id, which changes how lookups by id match this entry.
        Id = defaultItemId;
    }

    public static Decoration GetEmptyDecoration(Ixvirex.Tank.UI.V3.DecorationType decorationType)
    {
        return GetEmptyDecoration((DecorationType)decorationType);
    }

    /// <summary>
    /// The empty entry is free, owned, permanent and unlocked from level 0, so it can be used
    /// without a purchase.
    /// </summary>
    public static Decoration GetEmptyDecoration(DecorationType decorationType)
    {
        var result = new Decoration(decorationType);

        result.Id = string.Empty;
        result.Offer = string.Empty;
        result.OfferMath = string.Empty;
        result.OfferVariable = 0f;
        result.Day = -1;
        result.UnlockType = emUnlockType.Level;
        result.UnlockVariable = 0;
        result.MoneyType = emMoneyType.TankCoin;
        result.Price = 0;
        result.PaintTex = string.Empty;
        result.PaintColor = string.Empty;
        result.Store = 1;
        result.Owned = true;

        return result;
    }

    public static string GetDefaultTextureId(Ixvirex.Tank.UI.V3.DecorationType type)
    {
        return ((int)type).ToString() + "0000";
    }
    public static string GetDefaultTextureId(DecorationType type)
    {
        return ((int)type).ToString() + "0000";
    }
}
