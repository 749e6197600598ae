/*
 * Extends EquipmentData with a gun's firing stats and two shell effects held as BuffData. Refresh
 * reads the base keys first and then the gun keys from the same dictionary. Serialize adds the gun
 * keys to the base dictionary. Clear resets both layers. Each override calls its base before
 * handling its own fields.
 */
using System.Collections.Generic;

using Ixvirex;

public class GunData : EquipmentData
{
    public GunData()
    {
        // Clear is virtual, so both the base fields and the gun fields are reset.
        Clear();
    }

    public GunData(object obj)
    {
        // Refresh(object) is the overload chosen here, so a non-dictionary or null argument clears
        // the instance.
        Refresh(obj);
    }

    #region Field

    //發數
    private int mTimes;

    public int Times
    {
        get { return mTimes; }
    }

    //傷害最小值
    private int mSmallPower;

    public int MinPower
    {
        get { return mSmallPower; }
    }

    //傷害最大值
    private int mBigPower;

    public int MaxPower
    {
        get { return mBigPower; }
    }

    //射程
    private int mRange;

    public int Range
    {
        get { return mRange; }
    }

    //精準度最小值
    private float mSmallHit;

    public float MinHit
    {
        get { return mSmallHit; }
    }

    //精準度最大值
    private float mBigHit;

    public float MaxHit
    {
        get { return mBigHit; }
    }

    //瞄準音效時間 (200表示為2.00秒)
    private float mAimTime;

    public float AimTime
    {
        // An item with no Id reports an aim time of 0, whatever value is stored. Equip copies
        // through this property, so a source without an Id also yields 0.
        get { return string.IsNullOrEmpty(mId) ? 0f : mAimTime; }
    }

    //砲彈效果
    private BuffData mNormalEffect;

    public BuffData NormalEffect
    {
        get { return mNormalEffect; }
    }

    //命中目標生成的頁面
    private BuffData mFinalEffect;

    public BuffData FinalEffect
    {
        get { return mFinalEffect; }
    }

    public BuffData CurrentEffect
    {
        get {
            // The final effect is used once strength reaches its maximum. 3 of 5 gives
            // NormalEffect, 5 of 5 gives FinalEffect, and so does 0 of 0.
            if (Strength < MaxStrength) return NormalEffect;
            else return FinalEffect;
        }
    }

    #endregion Field

    #region Function

    /// <summary>
    /// Base fields are always copied; the gun fields are copied only when the source is a GunData.
    /// mRange is copied as well.
    /// </summary>
    public override void Equip(EquipmentData data)
    {
        base.Equip(data);
        GunData gd = data as GunData;
        if (gd == null) return;
        mNormalEffect = gd.NormalEffect;
        mFinalEffect = gd.FinalEffect;
        mTimes = gd.mTimes;
        mSmallPower = gd.MinPower;
        mBigPower = gd.MaxPower;
        mSmallHit = gd.MinHit;
        mBigHit = gd.mBigHit;
        mRange = gd.Range;
        mAimTime = gd.AimTime;
    }

    public void Refresh(object obj)
    {
        Dictionary<string, object> dict = obj as Dictionary<string, object>;
        if (dict != null)
        {
            base.Refresh(dict);
            object val;
            // A missing times defaults to 1 and a missing aim_time to float.MaxValue, unlike the
            // zero defaults of the other stats.
            mTimes = dict.TryGetValue("times", out val) ? Utility.ConvertToInt32(val, 1) : 1;
            mSmallPower = dict.TryGetValue("small_power", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mBigPower = dict.TryGetValue("big_power", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mRange = dict.TryGetValue("range", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mSmallHit = dict.TryGetValue("small_hit", out val) ? Utility.ConvertToFloat(val, 0f) : 0f;
            mBigHit = dict.TryGetValue("big_hit", out val) ? Utility.ConvertToFloat(val, 0f) : 0f;
            mAimTime = dict.TryGetValue("aim_time", out val) ? Utility.ConvertToFloat(val, float.MaxValue) : float.MaxValue;
            // dict is reused for the nested effect table. An effect that is absent or null there
            // keeps whatever value the instance held before.
            dict = (dict.TryGetValue("effect", out val) ? val : null) as Dictionary<string, object>;
            if (dict != null)
            {
                if (dict.TryGetValue("normal", out val) && val != null)
                {
                    mNormalEffect = new BuffData(val);
                }
                if (dict.TryGetValue("final_buff", out val) && val != null)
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
        var dict = base.Serialize();
        Dictionary<string, object> eff = new Dictionary<string, object>();
        // An effect that is null or has an empty Id is written as a null entry, so both effect
        // keys are always present.
        if(mNormalEffect == null || string.IsNullOrEmpty(mNormalEffect.Id)) eff.Add("normal", null);
        else eff.Add("normal", mNormalEffect.Serialize());
        if (mFinalEffect == null || string.IsNullOrEmpty(mFinalEffect.Id)) eff.Add("final_buff", null);
        else eff.Add("final_buff", mFinalEffect.Serialize());
        dict.Add("times", mTimes);
        dict.Add("small_power", mSmallPower);
        dict.Add("big_power", mBigPower);
        dict.Add("small_hit", mSmallHit);
        dict.Add("big_hit", mBigHit);
        dict.Add("aim_time", mAimTime);
        dict.Add("effect", eff);
        dict.Add("range", mRange);
        return dict;
    }

    #endregion Function

    #region Event Handling

    protected override void Clear()
    {
        base.Clear();
        mTimes = 0;
        mSmallPower = 0;
        mBigPower = 0;
        mRange = 0;
        mSmallHit = 0;
        mBigHit = 0;
        mAimTime = 0.0f;
        mNormalEffect = null;
        mFinalEffect = null;
    }

    #endregion Event Handling
}
