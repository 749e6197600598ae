/*
 * Builds tank records from loosely typed dictionaries through the Ixvirex.Utility getters, each of
 * which supplies a default when a key is absent. TankInfo reads its own stats, nests a
 * DurabilityInfo built from the "durability_decrease_info" sub-dictionary, and collects its skin
 * ids. Its Serialize writes those values back under the same keys. StrengthInfo turns a count of
 * remaining seconds into an absolute finish time and round-trips itself through a JSON string that
 * stores that time as ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the repair price, repair flag and stat deltas read from a dictionary. A missing "price"
/// defaults to int.MaxValue, and every other field defaults to 0.
/// </summary>
public class DurabilityInfo {
    public DurabilityInfo( Dictionary< string, object > dict ) {
        mRepairPrice = Ixvirex.Utility.GetIntValue( dict, "price", int.MaxValue );
        mRepairFlag = Ixvirex.Utility.GetIntValue( dict, "flag", 0 );
        mDeltaArmor = Ixvirex.Utility.GetIntValue( dict, "armor", 0 );
        mDeltaPower = Ixvirex.Utility.GetFloatValue( dict, "power", 0 );
        mDeltaSpeed = Ixvirex.Utility.GetFloatValue( dict, "speed", 0 );
        mDeltaReload = Ixvirex.Utility.GetFloatValue( dict, "reload", 0 );
    }

    public int RepairPrice {
        get { return mRepairPrice; }
    }
    public int RepairFlag {
        get { return mRepairFlag; }
    }
    public int DeltaArmor {
        get { return mDeltaArmor; }
    }
    public float DeltaPower {
        get { return mDeltaPower; }
    }
    public float DeltaSpeed {
        get { return mDeltaSpeed; }
    }
    public float DeltaReload {
        get { return mDeltaReload; }
    }

    private int mRepairPrice = 0;
    private int mRepairFlag = 0;
    private int mDeltaArmor = 0;
    private float mDeltaPower = 0;
    private float mDeltaSpeed = 0;
    private float mDeltaReload = 0;
}

public class TankInfo {
    public TankInfo( Dictionary< string, object > dict ) {
        var skinInfoList = new List< object >();

        mId = Ixvirex.Utility.GetStringValue( dict, "id", string.Empty );
        mRank = Ixvirex.Utility.GetStringValue( dict, "rank", string.Empty );
        mSkinId = Ixvirex.Utility.GetStringValue( dict, "set_skin", string.Empty );
        mPaintId = Ixvirex.Utility.GetStringValue( dict, "set_paint", string.Empty );
        mDecalId = Ixvirex.Utility.GetStringValue( dict, "set_decals", string.Empty );
        mDurability = Ixvirex.Utility.GetIntValue( dict, "durability", 0 );
        mArmor = Ixvirex.Utility.GetIntValue( dict, "armor", 0 );
        mReload = Ixvirex.Utility.GetFloatValue( dict, "reload", 0 );
        mSpeed = Ixvirex.Utility.GetFloatValue( dict, "speed", 0 );
        mPower = Ixvirex.Utility.GetFloatValue( dict, "power", 0 );
        // When "durability_decrease_info" is absent, an empty dictionary is passed in.
        // DurabilityInfo then takes all its defaults, including a price of int.MaxValue, and the
        // field is never null.
        mDurabilityInfo = new DurabilityInfo( ( Dictionary< string, object > )Ixvirex.Utility.GetDictionaryValue( dict, "durability_decrease_info", new Dictionary< string, object >() ) );
        skinInfoList = Ixvirex.Utility.GetListValue( dict, "skin_info", skinInfoList );

        mOwnedSkin = new List< string >();

        // Each skin_info entry is read by index as a string, with string.Empty as the fallback, so
        // the owned-skin list keeps one slot per entry.
        for ( int i = 0; i < skinInfoList.Count; ++i ) {
            mOwnedSkin.Add( Ixvirex.Utility.GetStringValue( skinInfoList, i, string.Empty ) );
        }
    }

    public string Id {
        get { return mId; }
    }
    /// <summary>
    /// The tank's id as a number (tank ids are numeric), the key PlayerInfo and NPCInfo file their
    /// tanks under; 0 when the id is not a number.
    /// </summary>
    public int Tid {
        get { int tid; return int.TryParse( mId, out tid ) ? tid : 0; }
    }
    public string Rank {
        get { return mRank; }
    }
    public string Skin {
        get { return mSkinId; }
    }
    public string Paint {
        get { return mPaintId; }
    }
    public string Decal {
        get { return mDecalId; }
    }
    public int Armor {
        get { return mArmor; }
    }
    public int Durability {
        get { return mDurability; }
    }
    public float Reload {
        get { return mReload; }
    }
    public float Speed {
        get { return mSpeed; }
    }
    public float Power {
        get { return mPower; }
    }
    public DurabilityInfo DurabilityInfo {
        get { return mDurabilityInfo; }
    }
    /// <summary>
    /// ToArray copies the list, so callers can change the returned array without touching
    /// mOwnedSkin.
    /// </summary>
    public string[] OwnedSkins {
        get { return mOwnedSkin.ToArray(); }
    }

    /// <summary>
    /// The keys the constructor reads, so new TankInfo( info.Serialize() ) gives the same tank.
    /// </summary>
    public Dictionary< string, object > Serialize() {
        var durability = new Dictionary< string, object >();
        durability.Add( "price", mDurabilityInfo.RepairPrice );
        durability.Add( "flag", mDurabilityInfo.RepairFlag );
        durability.Add( "armor", mDurabilityInfo.DeltaArmor );
        durability.Add( "power", mDurabilityInfo.DeltaPower );
        durability.Add( "speed", mDurabilityInfo.DeltaSpeed );
        durability.Add( "reload", mDurabilityInfo.DeltaReload );

        var dict = new Dictionary< string, object >();
        dict.Add( "id", mId );
        dict.Add( "rank", mRank );
        dict.Add( "set_skin", mSkinId );
        dict.Add( "set_paint", mPaintId );
        dict.Add( "set_decals", mDecalId );
        dict.Add( "durability", mDurability );
        dict.Add( "armor", mArmor );
        dict.Add( "reload", mReload );
        dict.Add( "speed", mSpeed );
        dict.Add( "power", mPower );
        dict.Add( "durability_decrease_info", durability );
        // Stored as a List<object> to match the type the constructor asks GetListValue for.
        dict.Add( "skin_info", new List< object >( mOwnedSkin.Cast< object >() ) );
        return dict;
    }

    private string mId;
    private string mRank;
    private string mSkinId;
    private string mPaintId;
    private string mDecalId;
    private int mDurability;
    private int mArmor;
    private float mReload;
    private float mSpeed;
    private float mPower;

    private DurabilityInfo mDurabilityInfo;
    private List< string > mOwnedSkin;
}

/// <summary>
/// The dictionary gives the remaining seconds as "rtime", which the constructor turns into an
/// absolute local finish time. For example, an rtime of 90 read at 12:00:00 gives 12:01:30.
/// </summary>
public class StrengthInfo {
    public StrengthInfo( Dictionary< string, object > dict ) {
        Id = Ixvirex.Utility.GetStringValue( dict, "item_id", string.Empty );
        Type = Ixvirex.Utility.GetIntValue( dict, "type", 0 );
        Level = Ixvirex.Utility.GetIntValue( dict, "level", 0 );
        FinishTime = DateTime.Now.AddSeconds( Ixvirex.Utility.GetIntValue( dict, "rtime", 0 ) );
    }

    public string Id { get; private set; }
    public int Type { get; private set; }
    public int Level { get; private set; }
    public DateTime FinishTime { get; private set; }

    public string Serialize() {
        var dict = new Dictionary< string, object >();

        dict.Add( "item_id", Id );
        dict.Add( "type", Type );
        dict.Add( "level", Level );
        // Ticks are stored instead of rtime so the absolute finish time survives a round trip.
        // Remaining seconds would otherwise be counted again from the moment of deserializing.
        dict.Add( "finish_time_ticks", FinishTime.Ticks );
        return JsonFx.Json.JsonWriter.Serialize( dict );
    }
    /// <summary>
    /// The rebuilt dictionary has no "rtime", so the constructor first sets FinishTime to now. The
    /// stored ticks then overwrite it, which the private setter allows from inside the class;
    /// missing ticks give DateTime.MinValue.
    /// </summary>
    public static StrengthInfo Deserialize( string s ) {
        var dict = JsonFx.Json.JsonReader.Deserialize< Dictionary< string, object > >( s );
        var result = new StrengthInfo( dict );

        result.FinishTime = new DateTime( Ixvirex.Utility.GetLongValue( dict, "finish_time_ticks", 0 ) );
        return result;
    }
}
