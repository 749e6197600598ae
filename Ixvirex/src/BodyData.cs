/*
 * Holds body stats (hp, armor, turn, speed, hide, expose) on top of the fields EquipmentData
 * keeps. Refresh fills them from a string-keyed dictionary, Equip copies them from another
 * BodyData, Serialize writes them back under the same keys, and Clear zeroes them. Each method
 * runs the base version first, so the inherited fields move together with these.
 */
using System.Collections.Generic;
using Ixvirex;


using dfJSON = JsonFx.Json.JsonReader;
using dfJSONWriter = JsonFx.Json.JsonWriter;
using dfJSONReaderSettings = JsonFx.Json.JsonReaderSettings;
using dfJSONWriterSettings = JsonFx.Json.JsonWriterSettings;


public class BodyData : EquipmentData
{
    #region Member
	private int	mHp;
	private int mArmor;
	private int mTurn;
	private int mSpeed;
	private float mHide;
	private int mExpose;
    #endregion

    #region Constructor
    public BodyData()
    {
        Clear();
    }
    public BodyData(object obj)
    {
        Refresh(obj);
    }
    #endregion

    #region Property
    public int Hp { get { return mHp; } }
    public int Armor { get { return mArmor; } }
    public int Turn { get { return mTurn; } }
    public int Speed { get { return mSpeed; } }
    public float Hide { get { return mHide; } }
    public int Expose { get { return mExpose; } }
    #endregion
    public override void Equip(EquipmentData data)
    {
        base.Equip(data);
        // The cast is unchecked, so data must be a BodyData: any other type gives null and the
        // next line throws.
        BodyData bd = data as BodyData;
        mHp = bd.Hp;
        mArmor = bd.Armor;
        mTurn = bd.Turn;
        mSpeed = bd.Speed;
        mHide = bd.Hide;
        mExpose = bd.Expose;
    }
    public void Refresh(object obj)
    {
        Dictionary<string, object> dic = obj as Dictionary<string, object>;
        if (null != dic)
        {
            base.Refresh(dic);
            object val;
            // A missing key gives 0, and 0 is also the fallback passed to each conversion; for
            // example {"hp":92,"hide":4} gives Hp 92 and Hide 4f, with the other stats left at 0.
            mHp = dic.TryGetValue("hp", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mArmor = dic.TryGetValue("armor", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mTurn = dic.TryGetValue("turn", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mSpeed = dic.TryGetValue("speed", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mHide = dic.TryGetValue("hide", out val) ? Utility.ConvertToFloat(val, (0f)) : (0f);
            mExpose = dic.TryGetValue("expose", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        }
        else
        {
            // Null or non-dictionary input resets everything through Clear, base fields included.
            Clear();
        }
    }
    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dic = base.Serialize();
        // Dictionary.Add throws if the base result already holds one of these keys.
        dic.Add("hp", mHp);
        dic.Add("armor", mArmor);
        dic.Add("turn", mTurn);
        dic.Add("speed", mSpeed);
        dic.Add("hide", mHide);
        dic.Add("expose", mExpose);
        return dic;
    }
    protected override void Clear()
    {
        base.Clear();
        mHp = 0;
        mArmor = 0;
        mTurn = 0;
        mSpeed = 0;
        mHide = 0f;
        mExpose = 0;
    }
}
