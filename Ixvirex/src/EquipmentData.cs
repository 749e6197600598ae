/*
 * Holds one equipment item's stats in protected fields shared with subclasses. Refresh fills the
 * fields from a server dictionary, Equip copies them from another instance, and Serialize writes
 * them back. Clear, reached through DetachFormGarage, resets them. Equip and Clear are virtual, so
 * when a subclass such as GunData overrides them, the non-virtual Equip(tid, data) and
 * DetachFormGarage still reach its versions.
 */
using System.Collections.Generic;

using Ixvirex;

public class EquipmentData
{
    #region Field

    //流水號 (CWSMALL用來查DB TABLE的ID)
    protected int mSerial;

    //戦車的種類1輕2中3重4火
    protected int mTankType;

    //套件裝備的種類
    protected int mEquipmentType;

    //此套件裝備屬於哪一台戦車(戦車ID)
    protected int mTid;

    //裝備ID
    protected string mId;

    //100%畫面特效ID
    protected string mFullPoweredId;

    //名稱
    protected string mName;

    //星級
    protected int mStar;

    //可強化值
    protected int mStrength;

    //最大強化值
    protected int mMaxStrength;

    //耐久度
    protected int mDurability;

    //最大耐久度
    protected int mMaxDurability;

    //原價
    protected int mPrice;

    //維修原價
    protected int mRepairPrice;

    #endregion Field

    #region Proeprty

    public virtual int Serial
    {
        get { return mSerial; }
    }

    public virtual TankType TankType
    {
        get { return (TankType)mTankType; }
    }

    public virtual TankEquipmentType EquipmentType
    {
        get { return (TankEquipmentType)mEquipmentType; }
    }

    public virtual string Name
    {
        get { return mName; }
    }

    public virtual int Belongs
    {
        get { return mTid; }
    }

    public virtual string Id
    {
        get { return mId; }
    }

    public virtual string FullPoweredId
    {
        get { return mFullPoweredId; }
    }

    public virtual int Strength
    {
        get { return mStrength; }
    }

    public virtual int MaxStrength
    {
        get { return mMaxStrength; }
    }

    public virtual int Star
    {
        get { return mStar; }
    }

    public virtual int Durability
    {
        get { return mDurability; }
    }

    public virtual int MaxDurability
    {
        get { return mMaxDurability; }
    }

    public virtual int Price
    {
        get { return mPrice; }
    }

    public virtual int RepairPrice
    {
        get { return mRepairPrice; }
    }

    public bool IsMar
    {
        // An item counts as worn out only when it has an Id. An empty slot with zero durability
        // does not.
        get { return Durability <= 0 && !string.IsNullOrEmpty(Id); }
    }

    #endregion Proeprty

    #region Functions

    /// <summary>
    /// 裝備配戴在戦車上.
    /// </summary>
    public void Equip(int tid, EquipmentData data)
    {
        // The virtual overload runs first so that subclass fields are copied too. mTid is set
        // afterwards, and it is set even when data is null, because that overload simply returns.
        Equip(data);
        mTid = tid;
    }

    /// <summary>
    /// 使用指定裝備.
    /// </summary>
    public virtual void Equip(EquipmentData data)
    {
        if (data == null) return;
        // mTid is not copied here; only the two-argument Equip sets it.
        mSerial = data.Serial;
        mTankType = (int)data.TankType;
        mEquipmentType = (int)data.EquipmentType;
        mName = data.Name;
        mId = data.Id;
        mFullPoweredId = data.mFullPoweredId;
        mStar = data.Star;
        string[] durability = new string[] { data.Durability.ToString(), data.MaxDurability.ToString() };
        mDurability = data.Durability;
        mMaxDurability = data.MaxDurability;
        mPrice = data.Price;
        mRepairPrice = data.RepairPrice;
        mStrength = data.Strength;
        mMaxStrength = data.MaxStrength;
    }

    /// <summary>
    /// 重新格式化資料.
    /// </summary>
    public void Refresh(Dictionary<string, object> dict)
    {
        string[] temp = null;
        object val;
        // Each missing key falls back to 0 or an empty string, except the two prices, which fall
        // back to int.MaxValue, the same value Clear uses.
        mSerial = dict.TryGetValue("serial_no", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        mTankType = dict.TryGetValue("type", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        mEquipmentType = dict.TryGetValue("etype", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        mName = dict.TryGetValue("name", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
        mId = dict.TryGetValue("id", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
        mFullPoweredId = dict.TryGetValue("final_img", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
        mStar = dict.TryGetValue("star", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        mPrice = dict.TryGetValue("price", out val) ? Utility.ConvertToInt32(val, int.MaxValue) : int.MaxValue;
        mRepairPrice = dict.TryGetValue("repair_price", out val) ? Utility.ConvertToInt32(val, int.MaxValue) : int.MaxValue;
        mTid = dict.TryGetValue("tid", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        // strengthen and durability must arrive as string arrays of [current, max]. Any other type
        // sets both to zero, and a one-element array leaves max at 0. Example: {"7","10"} gives
        // strength 7 and max 10.
        temp = (dict.TryGetValue("strengthen", out val) ? val : null) as string[];
        if (temp != null)
        {
            mStrength = temp.Length > 0 ? Utility.ConvertToInt32(temp[0], 0) : 0;
            mMaxStrength = temp.Length > 1 ? Utility.ConvertToInt32(temp[1], 0) : 0;
        }
        else
        {
            mStrength = 0;
            mMaxStrength = 0;
        }
        temp = (dict.TryGetValue("durability", out val) ? val : null) as string[];
        if (temp != null)
        {
            mDurability = temp.Length > 0 ? Utility.ConvertToInt32(temp[0], 0) : 0;
            mMaxDurability = temp.Length > 1 ? Utility.ConvertToInt32(temp[1], 0) : 0;
        }
        else
        {
            mDurability = 0;
            mMaxDurability = 0;
        }
    }

    /// <summary>
    /// 修理該裝備.
    /// </summary>
    public void Repair()
    {
        // After this, IsMar is false whenever mMaxDurability is above 0.
        mDurability = mMaxDurability;
    }

    /// <summary>
    /// 序列化為適用於網路傳輸的格式.
    /// </summary>
    public virtual Dictionary<string, object> Serialize()
    {
        // Each key written here is one that Refresh reads. strengthen goes back as the same
        // two-string [current, max] pair.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("serial_no", mSerial);
        dict.Add("type", mTankType);
        dict.Add("etype", mEquipmentType);
        dict.Add("name", mName);
        dict.Add("id", mId);
        dict.Add("final_img", mFullPoweredId);
        dict.Add("star", mStar);
        dict.Add("durability", mDurability);
        dict.Add("price", mPrice);
        dict.Add("repair_price", mRepairPrice);
        dict.Add("strengthen", new string[] { mStrength.ToString(), mMaxStrength.ToString() });
        return dict;
    }

    /// <summary>
    /// 裝備從戦車上滾落.
    /// </summary>
    public void DetachFormGarage()
    {
        Clear();
    }

    #endregion Functions

    #region Event Handling.

    /// <summary>
    /// 清除資料.
    /// </summary>
    protected virtual void Clear()
    {
        mSerial = 0;
        mTankType = 0;
        mEquipmentType = 0;
        // With Id empty, IsMar reads false after a clear, and GunData.AimTime reads 0.
        mId = string.Empty;
        mFullPoweredId = string.Empty;
        mName = string.Empty;
        mStar = 0;
        mStrength = 0;
        mMaxStrength = 0;
        mDurability = 0;
        mPrice = int.MaxValue;
        mRepairPrice = int.MaxValue;
    }

    #endregion Event Handling.
}
