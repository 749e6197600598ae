/*
 * Drives one tank model in the tactics battle scene. SetParam must be called first: it stores the
 * tank info, starts HP at the info's Hp, keeps the attack-script queue and the enemy lookup, and
 * spawns the model through TankReplace once the tank tables are loaded. Each frame the tank copies
 * an assigned follow transform, then turns its turret toward the current target at a capped speed.
 * Fire plays muzzle effects, the recoil tween and a bullet. When the recoil tween completes,
 * SetNextTarget dequeues the next script step and aims at its damaged tank, while Damaged applies
 * HP after a distance-based delay and raises OnDamaged.
 */
using Ixvirex;
using System.Collections;
using System.Collections.Generic;
using System;

using DaikonForge.Tween;
using UnityEngine;

public class TankUnit : MonoBehaviour
{

    #region Field
    
    /// <summary>
    /// Added to the tank position to get the point bullets fly to, one unit above the tank's
    /// origin.
    /// </summary>
    private static readonly Vector3 HIT_OFFSET = new Vector3(0, 1, 0);

    // 任意定義
    static private bool AssetIsExist
    {
        // SetParam skips spawning the model while the tank table has not been downloaded.
        get { return GameDataDownloader.TankData != null; }
    }


    private TankUnit mAimTarget;

    // Parts
    private TankParts mTankPart;

    // 敵集合
    private Dictionary<int, TankUnit> mEnemyDict;
    #endregion


    #region Prop , Func

    public TacticsPerformDatabase.TacticTankInfo TankInfo { get; private set; }

    /// <summary>
    /// Starts at 100, but SetParam resets it to TankInfo.Hp; IsAlive is simply RemainLife &gt; 0.
    /// </summary>
    public int RemainLife = 100;

    public Transform TankTs { get; private set; }

    public Vector3 AimedPoint
    {
        get { return TankTs.position + HIT_OFFSET; }
    }

    public int Index
    {
        get { return TankInfo.Index; }
    }

    public bool IsAlive
    {
        get { return RemainLife > 0; }
    }

    public bool IsDeath
    {
        get { return !IsAlive; }
    }

    /// <summary>
    /// Fraction of the starting HP, e.g. 30 left of 120 gives 0.25; it needs TankInfo from
    /// SetParam.
    /// </summary>
    public float BloodPercent
    {
        get { return (float)RemainLife / (float)TankInfo.Hp; }
    }

    /// <summary>
    /// The queue given to SetParam, held by reference rather than copied, so dequeues here change
    /// that same queue.
    /// </summary>
    public Queue<TacticsPerformDatabase.ScriptData> Scripts { get; private set; }

    private void Awake ()
    {
        TankTs = base.transform;
    }

    private void OnDestroy ()
    {
        // Clears all subscribers so the event holds no references to listeners after destruction.
        OnDamaged = null;
    }
    
    #endregion


    #region Follow

    private Transform mFollowTs;

    #endregion


    #region Action

    private IEnumerator mDelayDamagedIE;
    #endregion


    #region Update

    /// <summary>
    /// Following runs first, so aiming uses this frame's position.
    /// </summary>
    private void Update ()
    {
        FollowUpdate();
        AimUpdate();
    }


    private Transform mTurretPivotTs;
    private Transform mTurretTs;

    private float mRotSpeed = 40;
    private Vector3 mTurretLocalPos = Vector3.zero;

    /// <summary>
    /// Looked up from the parts on first use and cached; while no parts exist it returns null and
    /// retries on the next read.
    /// </summary>
    private Transform TurretPivotTs
    {
        get
        {
            if ( mTurretPivotTs == null && mTankPart != null )
            {
                mTurretPivotTs = mTankPart.GetPart( Tank.Part.TurretPivot );
            }
            return mTurretPivotTs;
        }
    }

    private Transform TurretTs
    {
        get
        {
            if ( mTurretTs == null && mTankPart != null )
            {
                mTurretTs = mTankPart.GetPart( Tank.Part.Turret );
            }
            return mTurretTs;
        }
    }
    #endregion


    private void AimUpdate ()
    {
        // A tank without spawned parts has no pivot, so aiming is skipped.
        if ( AimNotWork() )
        {
            return;
        }

        // 自己的 look
        Vector3 forward = Vector3.forward;
        // Without a living target the turret swings back to the hull's facing.
        if ( HasTarget() )
        {
            forward = ( mAimTarget.TankTs.position - TurretPivotTs.position ).normalized;
        }
        else
        {
            forward = TankTs.forward;
        }

        // target 角度
        float targetAngle = Mathf.Atan2( forward.x, forward.z ) * Mathf.Rad2Deg;
        // 轉動向量（最大值阻止）
        float deltaAngle = Mathf.DeltaAngle( TurretPivotTs.eulerAngles.y, targetAngle );
        // Atan2(x, z) gives the yaw measured from +z, and DeltaAngle gives the shortest signed
        // turn. At 40 degrees per second and a 0.02 s frame, the step is at most 0.8: a 90-degree
        // gap turns 0.8, while a 0.5-degree gap turns the full 0.5.
        float maxDir = mRotSpeed * Time.deltaTime;
        float deltaAngleClamp = Mathf.Sign( deltaAngle ) * Mathf.Min( Mathf.Abs( deltaAngle ), maxDir );
        TurretPivotTs.Rotate( Vector3.up, deltaAngleClamp );
    }

    private void RemoveTarget ()
    {
        mAimTarget = null;
    }


    #region Func

    // 發射
    public void Fire( TankUnit dmgTank )
    {
        Vector3 shootPt;
        Quaternion shootDir;
        // Uses the model's main launch point when parts exist; otherwise it uses a point one unit
        // above the tank.
        GetGunTs( this, out shootPt, out shootDir );
        PlayEffect( "f001", shootPt, shootDir );
        // The sound id is "fire_" plus the tank id; PlaySfx substitutes a default when that clip
        // is missing.
        PlaySfx( string.Format( "fire_{0}", TankInfo.TankId ), shootPt );

        // The recoil tween's completion calls SetNextTarget, so each shot advances the script
        // queue; without a spawned model there is no tween, and the target does not advance this
        // way.
        PlayGunRecoil();
        CreateBullet( shootPt, dmgTank.AimedPoint );
    }

    private void CreateBullet( Vector3 shotPos, Vector3 dest )
    {
        TacticBullet bullet = MonoSingleton<TacticBulletFactory>.Instance.Obtain();
        bullet.SetDest( shotPos, dest );
    }
    #endregion


    public void Damaged( int hp, int damage, float distance )
    {
        // Only the latest coroutine is kept, so StopDamaged can stop only the most recent pending
        // hit.
        StartCoroutine( mDelayDamagedIE = DelayDamaged( hp, damage, distance ) );
    }

    public void StopDamaged ()
    {
        if ( mDelayDamagedIE != null )
        {
            StopCoroutine( mDelayDamagedIE );
        }
    }

    // 新增掉血方法
    public IEnumerator DelayDamaged ( int hp, int damage, float distance )
    {
        // The delay grows with distance at 100 units per second, e.g. 250 units waits 2.5 s.
        float delayTime = distance / 100f;
        yield return new WaitForSeconds( delayTime );

        // Position and rotation are captured before HideTank can move the tank to the await point,
        // so the explosion sound still plays where the hit landed.
        Vector3 hitPos = TankTs.position;
        Quaternion hitRot = TankTs.rotation;

        // The new HP comes from the caller rather than from subtracting damage; damage is only
        // forwarded to OnDamaged.
        SetRemainHP( hp, damage );
        if ( IsAlive )
        {
            PlayEffect( "e001", hitPos, hitRot );
        }
        else
        {
            PlayEffect( "e001", hitPos, hitRot );
            PlayEffect( "Damaged_2", hitPos, hitRot );

            StopGunRecoil();

            HideTank();
        }
        SoundMgr.SimplePlaySfx3D( "sfx_explode_e003", hitPos );

        mDelayDamagedIE = null;
    }
    
    // 設定生命值
    private void SetRemainHP( int lifeValue, int damage )
    {
        RemainLife = lifeValue;
        NotifyDamaged( true, damage );
    }

    // 刷新生命值
    public void RefreshRemainLife( int lifeValue, int damage )
    {
        // Same HP update without shake or hit effects; a dead tank is hidden at once.
        RemainLife = lifeValue;
        NotifyDamaged( false, damage );

        if ( IsDeath )
        {
            HideTank();
        }
    }

    /// <summary>
    /// Arguments are the tank, whether to shake (true for delayed hits, false for
    /// RefreshRemainLife) and the damage.
    /// </summary>
    public event Action<TankUnit, bool, int> OnDamaged;

    private void NotifyDamaged( bool shake, int damage )
    {
        if ( OnDamaged != null )
        {
            OnDamaged( this, shake, damage );
        }
    }

    #region Func

    public void AssignFollow( Transform followTs )
    {
        mFollowTs = followTs;
    }

    public void ResetTank()
    {
        StopFollow();
    }

    private void StopFollow()
    {
        mFollowTs = null;
    }

    /// <summary>
    /// Restores the turret to the rest position recorded after spawning and the pivot to no
    /// rotation.
    /// </summary>
    public void ResetGun()
    {
        if ( TurretTs != null )
        {
            TurretTs.localPosition = mTurretLocalPos;
        }

        if ( TurretPivotTs != null )
        {
            TurretPivotTs.localRotation = Quaternion.identity;
        }
    }

    private void FollowUpdate()
    {
        if (mFollowTs == null)
        {
            return;
        }

        TankTs.position = mFollowTs.position;
        TankTs.rotation = mFollowTs.rotation;
    }

    private static void GetGunTs(TankUnit tankUnit, out Vector3 shotPoint, out Quaternion shotDir)
    {
        if ( tankUnit.mTankPart == null )
        {
            shotPoint = tankUnit.TankTs.position + new Vector3( 0, 1f, 0 );
            shotDir = tankUnit.TankTs.rotation;
        }
        else
        {
            Transform ts = tankUnit.mTankPart.GetPart( Tank.Part.MainLaunchPoint );
            shotPoint = ts.position;
            shotDir = ts.rotation;
        }
    }

    /// <summary>
    /// The tank is moved far below the map before its GameObject is deactivated.
    /// </summary>
    private void HideTank ()
    {
        MoveAwaitPoint();
        gameObject.SetActive( false );
    }

    public void MoveAwaitPoint ()
    {
        TankTs.position = new Vector3( 0, -1000.0f, 0 );
    }

    private static void PlayEffect ( string id, Vector3 pos, Quaternion rot )
    {
        string effabPath = string.Format( "Tactics/Effect/{0}", id );
        EffectMgr fxMgr = EffectMaker.Request( effabPath );
        fxMgr.SetFixed( pos, rot );
        fxMgr.PlayEffect();
    }

    private static void PlaySfx( string id, Vector3 point )
    {
        string sfxId = id;
        // Falls back to a fixed fire sound when no clip exists for this id.
        if ( !SoundMgr.CheckAudioIsExist( id ) )
        {
            sfxId = "sfx_fire_f001";
        }

        // With linear rolloff the sound is at full volume within 30 units and fades to silence at
        // 70.
        SoundUnit.Setting setting = new SoundUnit.Setting()
        {
            ID = sfxId,
            IsRetrieve = true,
            LocalPos = point,
            RolloffMode = AudioRolloffMode.Linear,
            MinDistance = 30,
            MaxDistance = 70
        };

        SoundMgr.PlaySfx3D( setting );
    }
    #endregion


    #region Func

    private void SetGunRecoil ()
    {
        // Built once after spawning and replayed on each Fire; it tweens the turret's local
        // position from its rest point toward (0, 0, -0.2) over 1 s with punch easing.
        mTweenGunRecoil = TurretTs.TweenPosition( true )
            .SetStartValue( mTurretLocalPos )
            .SetEndValue( new Vector3( 0, 0, -0.2f ) )
            .SetDuration( 1f )
            .SetEasing( TweenEasingFunctions.Punch )
            .OnCompleted( tw => SetNextTarget() );
    }

    private TweenBase mTweenGunRecoil;

    private void PlayGunRecoil()
    {
        if ( mTweenGunRecoil != null )
        {
            mTweenGunRecoil.Play();
        }
    }

    private void StopGunRecoil ()
    {
        if ( mTweenGunRecoil != null )
        {
            mTweenGunRecoil.Stop();
        }
    }
    #endregion


    #region Func

    /// <summary>
    /// Takes the next step whichever tank it names as attacker, and looks up the damaged tank by
    /// DmgId in the enemy dictionary; an empty queue leaves the current target unchanged.
    /// </summary>
    public void SetNextTarget()
    {
        // scripts直接往下取
        if ( Scripts.Count > 0 )
        {
            TacticsPerformDatabase.ScriptData script = Scripts.Dequeue();
            TankUnit dmgTank;
            if ( mEnemyDict.TryGetValue( script.DmgId, out dmgTank ) )
            {
                SetAimTarget( dmgTank );
            }
            else
            {
                Debug.LogError( string.Format( "無法取得目標:{0}", script.ID ) );
            }
        }
    }

    public void SetParam( TacticsPerformDatabase.TacticTankInfo tankInfo,
        Queue<TacticsPerformDatabase.ScriptData> scripts, Dictionary<int, TankUnit> enemyDict )
    {
        TankInfo = tankInfo;
        // HP restarts at the info's maximum on every SetParam call.
        RemainLife = TankInfo.Hp;
        Scripts = scripts;

        mEnemyDict = enemyDict;

        // The GameObject is named like "90001[1_3]": tank id, then team and seat.
        name = string.Format( "{0}[{1}_{2}]", TankInfo.TankId, TankInfo.Team, TankInfo.SeatId );

        if ( AssetIsExist )
        {
            StartCoroutine( WaitSpawnTank() );
        }
    }

    private IEnumerator WaitSpawnTank ()
    {
        // The model is built before the parts are searched, so turret aiming and recoil stay
        // inactive until this coroutine finishes.
        TankReplace tankReplace = gameObject.AddComponent<TankReplace>();
        TacticsPerformDatabase.PaintData paintInfo = TankInfo.PaintInfo;
        yield return StartCoroutine( tankReplace.CreateTacticTank( TankInfo.TankId,
                paintInfo.Skin, paintInfo.Paint, paintInfo.Decal, paintInfo.Tontex ) );
        
        // 尋找Parts
        mTankPart = gameObject.GetComponentInChildren<TankParts>();
        if (mTankPart == null)
        {
            yield break;
        }
        // The turret's spawned local position becomes the rest point for recoil and ResetGun.
        mTurretLocalPos = TurretTs.localPosition;

        SetGunRecoil();
    }

    public void SetAimTarget( TankUnit tankUnit )
    {
        // A dead tank is ignored, and the previous target is kept.
        if ( tankUnit.IsDeath )
        {
            return;
        }
        mAimTarget = tankUnit;
    }
    #endregion

    private bool AimNotWork()
    {
        return TurretPivotTs == null;
    }

    private bool HasTarget()
    {
        return mAimTarget != null && mAimTarget.IsAlive;
    }
}
