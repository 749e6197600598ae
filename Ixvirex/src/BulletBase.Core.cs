using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Base of the special-weapon bullets: holds the bullet's settings, moves it along its trajectory,
/// detects hits between frames, explodes and returns itself to BulletRecorder's pool.
/// BulletFactory calls SetParam (or SetConfig), places the transform, then Enabled.
/// </summary>
public abstract class BulletBase : MonoBehaviour
{
    #region Fields
    private BulletData mBulletInfo;
    private ShotConfig mBulletConfig;
    private Transform mBulletTs;
    private bool mIsRetrieving;

    protected TrajectoryBase Trajectory;
    protected bool IsExplodeEnd;
    protected Vector3 LastPoint;
    #endregion

    #region Properties
    public BulletData BulletInfo { get { return mBulletInfo; } }

    /// <summary>
    /// The volley settings; only set when the factory builds the bullet through SetConfig.
    /// </summary>
    public ShotConfig BulletConfig { get { return mBulletConfig; } }

    public Transform BulletTs
    {
        get
        {
            if (mBulletTs == null) mBulletTs = transform;
            return mBulletTs;
        }
    }

    /// <summary>
    /// An active bullet; a pooled one is inactive.
    /// </summary>
    public bool IsAlive { get { return gameObject.activeInHierarchy; } }

    /// <summary>
    /// True makes BulletFactory register the bullet by Guid with BulletRecorder.
    /// </summary>
    public virtual bool IsRecord { get { return false; } }

    /// <summary>
    /// Seconds a finished bullet stays before it goes back to the pool.
    /// </summary>
    protected virtual float RetrieveDelay { get { return 0f; } }

    /// <summary>
    /// True gives the bullet a flight of BulletInfo.LifeTime seconds, after which it explodes
    /// where it is.
    /// </summary>
    protected virtual bool IsSetLifeTime { get { return false; } }

    protected virtual bool IsCameraShake { get { return false; } }

    /// <summary>
    /// Seconds between the explosion and the damage it deals.
    /// </summary>
    protected virtual float DamageDelay { get { return 0f; } }

    /// <summary>
    /// Layers that stop the bullet's flight.
    /// </summary>
    protected virtual LayerMask BulletHitLayer { get { return Layers.BulletHitMask; } }

    /// <summary>
    /// Layers searched for damage targets.
    /// </summary>
    protected virtual LayerMask DamageMask { get { return Layers.DamageMask; } }

    protected virtual SearchTools.emFindType FindType { get { return SearchTools.emFindType.Enemy; } }
    #endregion

    #region Bullet LifeCycle
    protected virtual void Awake()
    {
        mBulletTs = transform;
    }

    public virtual void SetConfig(ShotConfig config)
    {
        mBulletConfig = config;
    }

    public virtual void SetParam(BulletData bulletData)
    {
        mBulletInfo = bulletData;
        IsExplodeEnd = false;
        mIsRetrieving = false;
    }

    /// <summary>
    /// Shows the bullet at the pose the factory set and starts its flight.
    /// </summary>
    public virtual void Enabled()
    {
        gameObject.SetActive(true);
        RecordLastPoint();
        if (IsSetLifeTime)
        {
            StartCoroutine(CoLifeTime());
        }
    }

    /// <summary>
    /// Called by the network when a placed bullet (a mine) is triggered.
    /// </summary>
    public virtual void Startup()
    {
    }

    /// <summary>
    /// Called by BulletRecorder after the bullet went back to the pool.
    /// </summary>
    public virtual void Reset()
    {
        StopAllCoroutines();
        if (Trajectory != null)
        {
            Trajectory.Reset();
            Trajectory = null;
        }
        IsExplodeEnd = false;
        mIsRetrieving = false;
        mBulletConfig = null;
    }

    private IEnumerator CoLifeTime()
    {
        yield return new WaitForSeconds(BulletInfo.LifeTime);
        Explode();
    }
    #endregion

    #region Flight
    protected void RecordLastPoint()
    {
        LastPoint = BulletTs.position;
    }

    /// <summary>
    /// Moves the bullet one frame along its trajectory, then casts from the previous point to the
    /// new one; the nearest hit that is not the shooter's own tank ends the flight.
    /// </summary>
    protected void DetectHitAfterMove()
    {
        if (IsExplodeEnd || Trajectory == null)
        {
            return;
        }

        RecordLastPoint();
        Trajectory.Update();

        Vector3 move = BulletTs.position - LastPoint;
        float distance = move.magnitude;
        if (distance <= 0f)
        {
            return;
        }

        RaycastHit[] hits = Physics.RaycastAll(LastPoint, move / distance, distance, BulletHitLayer);
        bool found = false;
        RaycastHit nearest = new RaycastHit();
        foreach (RaycastHit hit in hits)
        {
            if (IsOwnerCollider(hit.collider))
            {
                continue;
            }
            if (!found || hit.distance < nearest.distance)
            {
                nearest = hit;
                found = true;
            }
        }

        if (found)
        {
            BulletTs.position = nearest.point;
            OnBulletHit(nearest.point);
        }
    }

    private bool IsOwnerCollider(Collider collider)
    {
        if (collider == null || string.IsNullOrEmpty(BulletInfo.OwnerGuid))
        {
            return false;
        }
        DamageBehaviour db = collider.GetComponentInParent<DamageBehaviour>();
        return db != null && db.guid == BulletInfo.OwnerGuid;
    }

    protected virtual void OnBulletHit(Vector3 hitPoint)
    {
        Explode(hitPoint);
    }
    #endregion

    #region Explode
    public virtual void Explode()
    {
        Explode(BulletTs.position);
    }

    /// <summary>
    /// Plays the explosion once, deals the damage (judge build) and returns the bullet.
    /// </summary>
    public virtual void Explode(Vector3 exPoint)
    {
        if (IsExplodeEnd)
        {
            return;
        }
        IsExplodeEnd = true;

        PlayExplodeEffect(BulletInfo.ExplodeEffect, exPoint);
        PlayExplodeSound(BulletInfo.ExplodeSound, exPoint, 0f, 0f);
        if (IsCameraShake)
        {
            ShakeCamera();
        }
        JudgeApplyDamage(exPoint);
        RetrieveBullet();
    }

    protected virtual void PlayExplodeEffect(string id, Vector3 exPoint)
    {
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        EffectMgr effect = EffectMaker.Request(id, string.Empty);
        effect.SetFixed(exPoint, BulletTs.rotation);
        effect.PlayEffect();
    }

    protected void PlayExplodeSound(string id, Vector3 exPoint, float minDistance, float maxDistance)
    {
        if (!string.IsNullOrEmpty(id))
        {
            SoundMgr.SimplePlaySfx3D(id, exPoint, minDistance, maxDistance);
        }
    }

    /// <summary>
    /// Shakes the local player's camera when the explosion is within its range.
    /// </summary>
    protected void ShakeCamera()
    {
        if (MainGame.RefTank == null)
        {
            return;
        }
        float distance = Vector3.Distance(MainGame.RefTank.Trans.position, BulletTs.position);
        if (distance <= Mathf.Max(BulletInfo.ExplodeRange, 10f))
        {
            TankCamera.ShakingByDamage();
        }
    }

    /// <summary>
    /// Every target of FindType within half the explode range takes the bullet's damage, after
    /// DamageDelay.
    /// </summary>
    [Conditional("BUILD_AS_JUDGE")]
    private void JudgeApplyDamage(Vector3 exPoint)
    {
        StartCoroutine(CoApplyDamage(exPoint));
    }

    private IEnumerator CoApplyDamage(Vector3 exPoint)
    {
        if (DamageDelay > 0f)
        {
            yield return new WaitForSeconds(DamageDelay);
        }
        IFire owner = ManagedObject.Get(BulletInfo.OwnerGuid) as IFire;
        List<DamageBehaviour> targets = SearchTools.GetTargetsInSphere(BulletInfo.TeamId, exPoint, BulletInfo.ExplodeRange * VALUE.HALF, FindType, DamageMask);
        foreach (DamageBehaviour db in targets)
        {
            db.TakeDamage(BulletInfo.DamageType, BulletInfo.DamageInt, owner, exPoint);
        }
    }

    /// <summary>
    /// Returns the bullet to the pool after RetrieveDelay; a second call while waiting is ignored.
    /// </summary>
    protected void RetrieveBullet()
    {
        if (mIsRetrieving || !IsAlive)
        {
            return;
        }
        mIsRetrieving = true;
        StartCoroutine(CoRetrieveBullet());
    }

    private IEnumerator CoRetrieveBullet()
    {
        // Waits out a pending damage delay too, since deactivating the bullet stops its coroutines.
        float delay = Mathf.Max(RetrieveDelay, DamageDelay);
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        BulletRecorder.RetrieveBullet(this);
    }
    #endregion

    /// <summary>
    /// BulletInfo.Extra holds '#'-separated values (e.g. model, effect, sound of a bomblet); an
    /// index past the end gives an empty string.
    /// </summary>
    protected string GetExtraData(int index)
    {
        if (BulletInfo == null || string.IsNullOrEmpty(BulletInfo.Extra))
        {
            return string.Empty;
        }
        string[] list = BulletInfo.Extra.Split('#');
        return (index >= 0 && index < list.Length) ? list[index] : string.Empty;
    }
}
