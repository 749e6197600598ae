/*
 * Holds the configuration record for one decal. Its three methods read the record's integer codes
 * to answer an unlock check, an affordability check and a currency lookup. UnlockType picks which
 * player value is compared with UnlockVariable. MoneyType picks which balance is compared with
 * Price, and which currency is reported.
 */
using System;

[Serializable]
public class DecalElement : Element
{
    public string Offer;
    public string OfferMath;
    public float OfferVariable;
    public int Day;
    public int UnlockType;
    public int UnlockVariable;
    public int MoneyType;
    public int Price;
    public string PaintTex;
    public string PaintColor;
    public int Store;

    public DecalElement()
    {
    }

    public bool IsUnlock(int level, int chart)
    {
        // UnlockType 1 compares with level and 2 compares with chart. For example, UnlockVariable
        // 10 with level 12 unlocks. Any other code stays locked.
        switch (UnlockType)
        {
            case 1:
                return UnlockVariable <= level;

            case 2:
                return UnlockVariable <= chart;

            default:
                return false;
        }
    }

    public bool Affordable(int cash, int gMoney)
    {
        // MoneyType 1 checks Price against cash and 2 against gMoney. Any other code reports
        // unaffordable.
        switch (MoneyType)
        {
            case 1:
                return Price <= cash;

            case 2:
                return Price <= gMoney;

            default:
                return false;
        }
    }

    public emMoneyType GetMoneyType()
    {
        switch (MoneyType)
        {
            case 1:
                return emMoneyType.Gold;

            case 2:
                return emMoneyType.TankCoin;

            default:
                // Every code except 1 maps to TankCoin, including codes that Affordable rejects.
                return emMoneyType.TankCoin;
        }
    }
}
