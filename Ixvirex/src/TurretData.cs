/*
 * Holds turret stats (hp, armor, turn, v_turn, reload time and view range) on top of
 * EquipmentData. Refresh reads them from a string-keyed dictionary, Equip copies them from another
 * TurretData, Serialize writes them under the same keys Refresh reads, and Clear zeroes them. Each
 * calls the base version first, so the inherited fields stay in step.
 */
using System.Collections.Generic;
using Ixvirex;


using dfJSON = JsonFx.Json.JsonReader;
using dfJSONWriter = JsonFx.Json.JsonWriter;
using dfJSONReaderSettings = JsonFx.Json.JsonReaderSettings;
using dfJSONWriterSettings = JsonFx.Json.JsonWriterSettings;

public class TurretData : EquipmentData
{
    #region Member
    private int mHp;
    private int mArmor;
    private int mTurn;
    private int mVTurn;
    private float mReloadTime;
    private int mViewRange;
    #endregion

    #region Constructor
    public TurretData()
    {
        Clear();
    }
    public TurretData(object obj)
    {
        Refresh(obj);
    }
    #endregion

    #region Property
    public int Hp { get { return mHp; } }
    public int Armor { get { return mArmor; } }
    public int Turn { get { return mTurn; } }
    public int VTurn { get { return mVTurn; } }
    public float ReloadTime { get { return mReloadTime; } }
    public int ViewRange { get { return mViewRange; } }

    #endregion
    public void Refresh(object obj)
    {
        Dictionary<string, object> dic = obj as Dictionary<string, object>;
        if (dic != null)
        {
            base.Refresh(dic);
            object val;
            // Each missing key yields 0, which is also the fallback given to the conversion;
            // reload_time alone is read as a float.
            mHp = dic.TryGetValue("hp", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mArmor = dic.TryGetValue("armor", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mTurn = dic.TryGetValue("turn", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mVTurn = dic.TryGetValue("v_turn", out val) ? Utility.ConvertToInt32(val, 0) : 0;
            mReloadTime = dic.TryGetValue("reload_time", out val) ? Utility.ConvertToFloat(val, (0f)) : (0f);
            // view_range is read like the rest, so a dictionary without it, such as FakeData's
            // turret entries, gives ViewRange 0.
            mViewRange = dic.TryGetValue("view_range", out val) ? Utility.ConvertToInt32(val, 0) : 0;
        }
        else
        {
            // Null or non-dictionary input resets both base and turret fields through Clear.
            Clear();
        }
    }
    public override void Equip(EquipmentData data)
    {
        base.Equip(data);
        // The cast is unchecked: data must be a TurretData, or the next line throws on null.
        TurretData td = data as TurretData;
        mHp = td.Hp;
        mArmor = td.Armor;
        mTurn = td.Turn;
        mVTurn = td.VTurn;
        mReloadTime = td.ReloadTime;
        mViewRange = td.ViewRange;
    }
    public override Dictionary<string, object> Serialize()
	{
        Dictionary<string, object> dic = base.Serialize();
        dic.Add("hp", mHp);
        dic.Add("armor", mArmor);
        dic.Add("turn", mTurn);
        dic.Add("v_turn", mVTurn);
        dic.Add("reload_time", mReloadTime);
        dic.Add("view_range", mViewRange);
        return dic;
	}
    protected override void Clear()
    {
        base.Clear();
        mHp = 0;
        mArmor = 0;
        mTurn = 0;
        mVTurn = 0;
        mReloadTime = 0f;
        mViewRange = 0;
    }
}
