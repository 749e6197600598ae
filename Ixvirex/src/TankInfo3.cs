/*
 * Holds one tank's id, cosmetic slots and combat stats read from a dictionary, with a "0" in any
 * cosmetic slot treated as empty. It offers three output shapes. SerializeToClient mirrors the
 * constructor's keys and includes durability. ToOthers carries only the id and cosmetics under
 * shorter keys. ToMe extends ToOthers with the combat stats, so it is meant for the tank's owner.
 */
using System.Collections.Generic;
using Ixvirex;

public class TankInfo3 {
    internal TankInfo3( Dictionary< string, object > dict ) {
        mId = Utility.GetStringValue( dict, "id", string.Empty );
        mSkinId = Utility.GetStringValue( dict, "set_skin", string.Empty );
        mDecalId = Utility.GetStringValue( dict, "set_decals", string.Empty );
        mPaintId = Utility.GetStringValue( dict, "set_paint", string.Empty );

        // A "0" in any cosmetic slot is normalised to string.Empty, so later code only needs to
        // test for empty. None of the serializers writes the "0" back.
        if ( mSkinId.Equals( "0" ) ) {
            mSkinId = string.Empty;
        }
        if ( mDecalId.Equals( "0" ) ) {
            mDecalId = string.Empty;
        }
        if ( mPaintId.Equals( "0" ) ) {
            mPaintId = string.Empty;
        }

        // A missing armor value defaults to 1 and a missing aim_time to float.MaxValue, while the
        // other stats default to 0.
        mArmor = Utility.GetIntValue( dict, "armor", 1 );
        mSpeed = Utility.GetFloatValue( dict, "speed", 0 );
        mPower = Utility.GetFloatValue( dict, "power", 0 );
        mReload = Utility.GetFloatValue( dict, "reload", 0 );
        mTurretTurn = Utility.GetFloatValue( dict, "turret_turn", 0 );
        mHullTurn = Utility.GetFloatValue( dict, "hull_turn", 0 );
        mAimTime = Utility.GetFloatValue( dict, "aim_time", float.MaxValue );
        mStandHit = Utility.GetFloatValue( dict, "stand_hit", 0 );
        mMoveHit = Utility.GetFloatValue( dict, "move_hit", 0 );
        mDurability = Utility.GetFloatValue( dict, "durability", 0 );
    }

    public string Id {
        get { return mId; }
    }
    public string SkinId {
        get { return mSkinId; }
    }
    public string DecalId {
        get { return mDecalId; }
    }
    public string PaintId {
        get { return mPaintId; }
    }
    public int Armor {
        get { return mArmor; }
    }
    public float Speed {
        get { return mSpeed; }
    }
    public float Power {
        get { return mPower; }
    }
    public float Reload {
        get { return mReload; }
    }
    public float TurretTurn {
        get { return mTurretTurn; }
    }
    public float HullTurn {
        get { return mHullTurn; }
    }
    public float AimTime {
        get { return mAimTime; }
    }
    public float StandHit {
        get { return mStandHit; }
    }
    public float MoveHit {
        get { return mMoveHit; }
    }
    public float Durability {
        get { return mDurability; }
    }

    /// <summary>
    /// Uses the same keys as the constructor, so its output can be fed back in to rebuild the tank.
    /// Unlike ToMe, it includes durability.
    /// </summary>
    public Dictionary< string, object > SerializeToClient() {
        var dict = new Dictionary< string, object >();

        dict.Add( "id", mId );
        dict.Add( "set_skin", mSkinId );
        dict.Add( "set_decals", mDecalId );
        dict.Add( "set_paint", mPaintId );
        dict.Add( "armor", mArmor );
        dict.Add( "speed", mSpeed );
        dict.Add( "power", mPower );
        dict.Add( "reload", mReload );
        dict.Add( "turret_turn", mTurretTurn );
        dict.Add( "hull_turn", mHullTurn );
        dict.Add( "aim_time", mAimTime );
        dict.Add( "stand_hit", mStandHit );
        dict.Add( "move_hit", mMoveHit );
        dict.Add( "durability", mDurability );
        return dict;
    }

    /// <summary>
    /// Builds on the result of ToOthers, so any key added here must differ from the four already
    /// present, or Dictionary.Add throws ArgumentException.
    /// </summary>
    internal Dictionary< string, object > ToMe() {
        var dict = ToOthers();
        
        dict.Add( "armor", mArmor );
        dict.Add( "speed", mSpeed );
        dict.Add( "power", mPower );
        dict.Add( "reload", mReload );
        dict.Add( "turret_turn", mTurretTurn );
        dict.Add( "hull_turn", mHullTurn );
        dict.Add( "aim_time", mAimTime );
        dict.Add( "stand_hit", mStandHit );
        dict.Add( "move_hit", mMoveHit );
        return dict;
    }

    /// <summary>
    /// Writes only the id and cosmetics, under the short keys skin, decals and paint rather than
    /// the set_-prefixed keys the constructor reads.
    /// </summary>
    internal Dictionary< string, object > ToOthers() {
        var dict = new Dictionary< string, object >();

        dict.Add( "id", mId );
        dict.Add( "skin", mSkinId );
        dict.Add( "decals", mDecalId );
        dict.Add( "paint", mPaintId );
        return dict;
    }

    private string mId;
    private string mSkinId;
    private string mDecalId;
    private string mPaintId;
    private int mArmor;
    private float mSpeed;
    private float mPower;
    private float mReload;
    private float mTurretTurn;
    private float mHullTurn;
    private float mAimTime;
    private float mStandHit;
    private float mMoveHit;
    private float mDurability;
}
