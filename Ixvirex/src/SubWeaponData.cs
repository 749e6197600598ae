/*
 * Holds a sub-weapon's power, range, reload, amount and type plus two optional BuffData effects on
 * top of EquipmentData. Refresh reads them from a dictionary, Equip copies them from another
 * SubWeaponData, Serialize writes the same keys back, and Clear zeroes them, each after the base
 * version. CurrentEffect then chooses between the two effects using the inherited Strength and
 * MaxStrength.
 */
using System.Collections.Generic;
using Ixvirex;

public class SubWeaponData : EquipmentData
{
    #region Member
    private int mSmallPower;
    private int mBigPower;
    private float mPowerRange;
    private float mReloadTime;
    private int mAmount;
    private int mType;
    //正常強化的時候的附加Effect
    private BuffData mNormalEffect;
    //最大強化的時候附加的Effect
    private BuffData mFinalEffect;
    #endregion

    #region Constructor
    public SubWeaponData()
    {
        Clear();
    }
    public SubWeaponData(object obj)
    {
        // Both constructors leave the effects null unless Refresh finds them.
        Refresh(obj);
    }	
    #endregion

    #region Property
    public int MinPower { get { return mSmallPower; } }
    public int MaxPower { get { return mBigPower; } }
    public float PowerRange { get { return mPowerRange; } }
    public float ReloadTime { get { return mReloadTime; } }
    public int Amount { get { return mAmount; } }
    public int Type { get { return mType; } }
    public BuffData NormalEffect { get { return mNormalEffect; } }
    public BuffData FinalEffect { get { return mFinalEffect; } }
    //根據強化等級選出當前的效果
    public BuffData CurrentEffect
    {
        // Example: Strength 3 with MaxStrength 5 gives NormalEffect; Strength 5 gives FinalEffect.
        // Either result can be null when that effect was never read.
        get
        {
            //加成最大的附加效果是FinalEffect，否則，是NormalEffect
            if (Strength < MaxStrength)
                return NormalEffect;

            return FinalEffect;
        }
    }
    #endregion
    #region Interface
    public override void Equip(EquipmentData data)
    {
        base.Equip(data);
        // The cast is unchecked: data must be a SubWeaponData, or the next line throws on null.
        SubWeaponData swd = data as SubWeaponData;
        mNormalEffect = swd.NormalEffect;
        mFinalEffect = swd.FinalEffect;
        mSmallPower = swd.MinPower;
        mBigPower = swd.MaxPower;
        mPowerRange = swd.PowerRange;
        mAmount = swd.Amount;
        mType = swd.Type;
        mReloadTime = swd.ReloadTime;
    }
    public void Refresh(object obj)
    {
        Dictionary<string, object> dic = obj as Dictionary<string, object>;
        if (null != dic)
        {
            base.Refresh(dic);
            object val;
            mSmallPower = dic.TryGetValue("small_power", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mBigPower = dic.TryGetValue("big_power", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            // power_range is read as a float, so a fractional value keeps its fraction when
            // it is stored in the float field.
            mPowerRange = dic.TryGetValue("power_range", out val) ? Utility.ConvertToFloat(val, (0f)) : (0f);
            mAmount = dic.TryGetValue("amount", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mType = dic.TryGetValue("w_type", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mReloadTime = dic.TryGetValue("reload_time", out val) ? Utility.ConvertToFloat(val, (0f)) : (0f);
            // An effect value that isn't a dictionary is handled like a missing one.
            Dictionary<string, object> effect = dic.TryGetValue("effect", out val) ? val as Dictionary<string, object> : null;
            if (null != effect)
            {
                // A BuffData is built only for a present, non-null entry; otherwise the field is
                // not assigned here.
                if (effect.TryGetValue("normal", out val) && null != val)
                {
                    mNormalEffect = new BuffData(val);
                }
                if (effect.TryGetValue("final_buff", out val) && null != val)
                {
                    mFinalEffect = new BuffData(val);
                }	
            }
        }
        else
        {
            Clear();
        }
    }
    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> parent = base.Serialize();
        Dictionary<string, object> effect = new Dictionary<string, object>();
        // An effect that is missing or has an empty Id is written as an explicit null, so both
        // keys are always present in the output.
        if (null == mNormalEffect || string.IsNullOrEmpty(mNormalEffect.Id))
        {
            effect.Add("normal", null);
        }
        else
        {
            effect.Add("normal", mNormalEffect.Serialize());
        }
        if (null == mFinalEffect || string.IsNullOrEmpty(mFinalEffect.Id))
        {
            effect.Add("final_buff", null);
        }
        else
        {
            effect.Add("final_buff", mFinalEffect.Serialize());
        }
        // Dictionary.Add throws if the base result already contains any of these keys.
        parent.Add("small_power", mSmallPower);
        parent.Add("big_power", mBigPower);
        parent.Add("power_range", mPowerRange);
        parent.Add("amount", mAmount);
        parent.Add("w_type", mType);
        parent.Add("reload_time", mReloadTime);
        parent.Add("effect", effect);
        return parent;
    }
    #endregion
    #region Protected
    protected override void Clear()
    {
        base.Clear();
        mSmallPower = 0;
        mBigPower = 0;
        mPowerRange = 0f;
        mReloadTime = 0f;
        mAmount = 0;
        mType = 0;
        // With both effects reset, CurrentEffect returns null whichever branch it takes.
        mNormalEffect = null;
        mFinalEffect = null;
    }
    #endregion
}
