/*
 * Tracks how long a tank has stayed in grass and drives the "E0010" buff icon for the local tank.
 * LateUpdate counts a five-second timer down while any sensor reports a touch and the tank is
 * alive, and resets it otherwise; once the timer reaches zero the icon is added. Fire and
 * AttackedHandler close the icon and restart the countdown. OnPeriscopeMode hides and later
 * restores the renderers of the objects the sensors touch.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrassEffect : MonoBehaviour {
    public Tank TankBehaviour {
        get { return mTankBehaviour; }
        set { mTankBehaviour = value; }
    }
	/// <summary>
	/// The icon check reads the timer left by earlier frames before this frame's decrement, so the
	/// icon is first added on the frame after the timer crosses zero, then again on each frame
	/// while the tank stays in grass. With mTimeMax at 5 and 0.02 s frames, that takes about 250
	/// frames.
	/// </summary>
	void LateUpdate () {
        if ( IsEnterGrass() && mTimer <= 0f && TankBehaviour == MainGame.RefTank ) {
            BuffIconMgr.Instance.AddBuff( "E0010" );
        }
        // Leaving grass or reaching zero HP refills the timer, so the countdown has to run for
        // five unbroken seconds.
        if ( IsEnterGrass() && TankBehaviour.HP > 0 ) {
            mTimer -= Time.deltaTime;
        }
        else {
            mTimer = mTimeMax;
        }
	}
    public void SetCollider( GroundSensor gro ) {
    }
    /// <summary>
    /// Only the first mListSize entries of mSensorList are checked, not mSensorList.Count.
    /// </summary>
    public bool IsEnterGrass() {
        for ( int i = 0; i < mListSize; ++i ) {
            if (mSensorList[i].HasTouch) { return true; }
        }
        return false;
    }
    /// <summary>
    /// True while the countdown is still running, which is when the icon condition in LateUpdate
    /// cannot hold.
    /// </summary>
    public bool IsFire() {
        return mTimer > 0f;
    }
    public void Fire() {
        if ( TankBehaviour == MainGame.RefTank ) { BuffIconMgr.Instance.CloseBuffID( "E0010" ); }
        mTimer = mTimeMax;
    }
    public void AttackedHandler( IFire fireObj, float damage ) {
        if ( TankBehaviour == MainGame.RefTank ) { BuffIconMgr.Instance.CloseBuffID( "E0010" ); }
        mTimer = mTimeMax;
    }
    /// <summary>
    /// Objects hidden on open are remembered so that closing re-enables exactly those. Opening
    /// twice without closing records the same objects twice; closing only sets enabled to true on
    /// each entry and then clears the list.
    /// </summary>
    public void OnPeriscopeMode( bool open ) {
        if ( open ) {
            for ( int i = 0; i < mListSize; ++i ) {
                foreach ( var grassObj in mSensorList[i].TouchObjectList ) {
                    grassObj.renderer.enabled = false;
                    TurnOffObjectList.Add( grassObj );
                }
            }
        }
        else {
            foreach ( var grassObj in TurnOffObjectList ) {
                grassObj.renderer.enabled = true;
            }
            TurnOffObjectList.Clear();
        }
    }
    /// <summary>
    /// Restarts the countdown and sets HasRecordTouchObject to true on each of the first mListSize
    /// sensors.
    /// </summary>
    public void SetRecordGrass( bool enable ) {
        mTimer = mTimeMax;
        for ( int i = 0; i < mListSize; ++i ) {
            mSensorList[i].HasRecordTouchObject = true;
        }
    }

    Tank mTankBehaviour;
    int mListSize = 0;
    List< GroundSensor > mSensorList = new List< GroundSensor >();
    /// <summary>
    /// Seconds of continuous grass contact needed before the icon appears; every reset restores
    /// this value.
    /// </summary>
    float mTimeMax = 5f;
    float mTimer = 0f;
    List< GameObject > TurnOffObjectList = new List< GameObject >();
}
