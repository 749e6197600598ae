/*
 * Drives a beam that stays attached to its owning tank. Each frame it follows the owner's fire
 * transform and sizes a LineRenderer to the first obstacle hit by a sphere cast. It also keeps
 * reused hit effects on every hittable surface along that length. Once the owner cannot be found,
 * it sets IsExplodeEnd, stops the beam and hit effects, waits for the effect lifetime and
 * retrieves itself. The visual parts come from the asynchronously loaded model, so the beam polls
 * for them after Enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class LineLaser : BulletBase
{
    /// <summary>
    /// Looked up by OwnerGuid in SetParam. It is null when the object is missing or is not a Tank,
    /// and a null owner makes Update begin shutdown.
    /// </summary>
    private Tank mOwner;
    private EffectConfig mEffectConfig;
    private LineRenderer mLineRenderer;
    private Transform mShotTs;

    private float mLaserRadius = 1f;
    private float mLineMax = 500f;
    private float mDamageInterval = 1f;
    /// <summary>
    /// Index i holds the effect shown at the i-th hit point. Entries are reused between frames and
    /// released only in ReleaseAllHitEffect.
    /// </summary>
    private List<EffectMgr> mHitEffectList = new List<EffectMgr>();

    bool IsOwnerExist { get { return mOwner != null; } }
    /// <summary>
    /// Wait before retrieval: the configured effect LifeTime plus 0.1s, so 1.5 gives 1.6s. It is 2s
    /// when no EffectConfig was found.
    /// </summary>
    float EffectLifeTime { get { return mEffectConfig!=null? mEffectConfig.Setting.LifeTime + 0.1f : 2f; } }

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        mDamageInterval = bulletData.Special;
        mOwner = ManagedObject.Get(BulletInfo.OwnerGuid) as Tank;

        Trajectory = new TrajectoryFollow(this, SpAtkMapping.GetFireTs(mOwner), Vector3.zero);

        // The sphere-cast radius is SenseRange scaled by VALUE.HALF. The shot transform is fetched
        // only when an owner was found.
        mLaserRadius = BulletInfo.SenseRange * VALUE.HALF;
        if (IsOwnerExist)
        {
            mShotTs = SpAtkMapping.GetShotTs(mOwner, emBulletType.BeamCannon);
        }
    }

    public override void Enabled()
    {
        base.Enabled();

        OpenLaser();
    }

    public override void Explode()
    {
        if (IsExplodeEnd)
        {
            return;
        }
    }

	/// <summary>
	/// Because of the Conditional attribute, calls to this method are compiled only when
	/// BUILD_AS_JUDGE is defined.
	/// </summary>
	[Conditional("BUILD_AS_JUDGE")]
    void JudgeApplyDamage() 
	{

        Ray ray = new Ray( 
			mShotTs.position, mShotTs.forward);

		var enemyList = SearchTools.GetTargetsInLaser(ray,  BulletInfo.TeamId, 
			mLaserRadius, FindType, DamageMask);
    }

    /// <summary>
    /// Only the owner and shot transform are cleared. mEffectConfig and mLineRenderer stay, so a
    /// reused laser skips the polling in CoOpenLaser.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        mOwner = null;
        mShotTs = null;
    }

    void Update()
    {
        Trajectory.Update();

        // Update keeps calling StopComputeDamage every frame after the owner is gone. The
        // IsExplodeEnd check in CoStopComputeDamage makes the later calls return at once.
        if (!IsOwnerExist)
        {
            StopComputeDamage();
        }
        else
        {
            SetLaserEffect();
            DetectHitEffect();
        }
    }

	/// <summary>
	/// Compiled in only under BUILD_AS_JUDGE; otherwise no damage loop is started.
	/// </summary>
	[Conditional("BUILD_AS_JUDGE")]
    void StartComputeDamage()
    {
        StartCoroutine(CoStartComputeDamage());
    }

    /// <summary>
    /// Calls Explode every mDamageInterval seconds until IsExplodeEnd is set.
    /// </summary>
    IEnumerator CoStartComputeDamage()
    {
        while (!IsExplodeEnd)
        {
            Explode();
            yield return new WaitForSeconds(mDamageInterval);
        }
    }

    public void StopComputeDamage()
    {
        if (IsAlive)
        {
            StartCoroutine(CoStopComputeDamage());
        }
    }

    IEnumerator CoStopComputeDamage()
    {
        if (IsExplodeEnd)
        {
            yield break;
        }

        // Set before the wait, so hit-effect detection stops and repeated stop requests do nothing
        // while the effects fade.
        IsExplodeEnd = true;
        CloseAllEffect();
        yield return new WaitForSeconds(EffectLifeTime);
        RetrieveBullet();
    }

    void SetLaserEffect()
    {
        if (mLineRenderer != null)
        {
            RaycastHit hit;
            bool isHitPoint = IsLaserHitPoint(out hit);
            mLineRenderer.SetPosition(0, Vector3.zero);
            // The second point's z is the beam length: the distance to the obstacle, or mLineMax
            // (500) when nothing blocks the cast.
            mLineRenderer.SetPosition(1, new Vector3(0, 0, isHitPoint ? hit.distance : mLineMax));
        }
    }

    bool IsLaserHitPoint(out RaycastHit hit)
    {
        Transform magicActor = BulletTs;
        return Physics.SphereCast(magicActor.position, mLaserRadius, magicActor.forward,	//发射一个laser检测
            out hit, mLineMax, (int)Layers.ObstacleMask);
    }

    void DetectHitEffect()
    {
        if (IsExplodeEnd)
        {
            return;
        }

        if (!Option.IsReachRequestQuality(Option.QualityMedium))
        {
            return;
        }

        if (!string.IsNullOrEmpty(BulletInfo.ExplodeEffect))
        {
            List<Vector3> points = ScanHitPoints();
            SpawnHitEffect(points);
            StopSurplusEffect(points);
        }
    }

    List<Vector3> ScanHitPoints()
    { 
        List<Vector3> hitPointList = new List<Vector3>();
        if (IsOwnerExist)
        {
            Transform magicActor = BulletTs;
            Ray ray = new Ray(magicActor.position, magicActor.forward);

            RaycastHit hit;
            bool isHitPoint = IsLaserHitPoint(out hit);
            if (isHitPoint)
            {
                // Casts only up to the obstacle distance plus 0.005, so surfaces at that distance
                // are still included. With no obstacle within mLineMax the list stays empty.
                RaycastHit[] hitList = Physics.SphereCastAll(ray, mLaserRadius, hit.distance + 0.005f, (int)Layers.BulletHitMask);
                for (int i = 0; i < hitList.Length; i++)
                {
                    hitPointList.Add(hitList[i].point);
                }
            }
        }
        return hitPointList;
    }

    void SpawnHitEffect(List<Vector3> points)
    {
        Quaternion qua = BulletTs.rotation;
        EffectMgr effect = null;
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 hitPoint = points[i];
            // The effect list grows only when there are more points than effects.
            // SetRetrieve(false) keeps each effect for reuse by this laser.
            if (mHitEffectList.Count < i + 1)
            {
                effect = EffectMaker.Request(BulletInfo.ExplodeEffect);
                effect.SetRetrieve(false);
                mHitEffectList.Add(effect);
            }

            effect = mHitEffectList[i];
            effect.SetFixed(hitPoint, qua);
            if (!effect.IsPlaying)
            {
                effect.PlayEffect();
            }
        }
    }

    /// <summary>
    /// Example: with three effects and one point this frame, effects 1 and 2 are stopped but stay
    /// in the list.
    /// </summary>
    void StopSurplusEffect(List<Vector3> points)
    {
        EffectMgr effect = null;
        for (int i = points.Count; i < mHitEffectList.Count; i++)
        {
            effect = mHitEffectList[i];
            if (effect.IsPlaying)
            {
                effect.StopEffect();
            }
        }
    }

    void OpenLaser()
    {
        StartCoroutine(CoOpenLaser());
    }

    /// <summary>
    /// The model child with EffectSetting arrives later from BulletFactory's asynchronous load, so
    /// this checks every 0.1s. Once found, it adds EffectConfig and picks the first LineRenderer,
    /// including inactive ones, then plays the effect.
    /// </summary>
    IEnumerator CoOpenLaser()
    {
        while (mEffectConfig == null)
        {
            EffectSetting setting = GetComponentInChildren<EffectSetting>();
            if (setting != null)
            {
                mEffectConfig = setting.gameObject.AddComponent<EffectConfig>();
                mLineRenderer = GetLineRenderer();
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        if (mEffectConfig != null)
        {
            mEffectConfig.PlayEffect();
        }
    }

    void HideLaser()
    {
        if (mEffectConfig != null)
        {
            mEffectConfig.StopEffect();
        }
    }

    LineRenderer GetLineRenderer()
    {
        LineRenderer[] lineRenderers = GetComponentsInChildren<LineRenderer>(true);
        if (lineRenderers.Length > 0)
        {
            return lineRenderers[0];
        }
        return null;
    }

    void ReleaseAllHitEffect()
    {
        foreach (EffectMgr effect in mHitEffectList)
        {
            // Lets each effect be retrieved again before stopping it. The list is then emptied, so
            // the next SpawnHitEffect requests new effects.
            effect.SetRetrieve(true);
            effect.StopEffect();
        }
        mHitEffectList.Clear();
    }

    void CloseAllEffect()
    {
        HideLaser();
        ReleaseAllHitEffect();
    }
}
