/*
 * A bullet that follows the owner tank's fire transform. It starts its flame effect once a child
 * EffectSetting appears, and in judge builds it damages targets ahead of it again and again. When
 * the owner is gone, it marks the explosion ended, stops the effect, waits out the effect's
 * lifetime, then retrieves itself. Damage happens only where BUILD_AS_JUDGE is defined, because
 * both damage methods are conditional.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 火焰: a flame held at the gun's muzzle while FlameGun fires; it burns what is in front of it
/// every Special seconds (judge build) and fades out when stopped.
/// </summary>
public class FlameBlaze : BulletBase
{
    private Tank mOwner;
    private EffectConfig mEffectConfig;
    /// <summary>
    /// Seconds between damage passes; 1 by default.
    /// </summary>
    private float mDamageInterval = 1f;

    private bool IsOwnerExist { get { return mOwner != null; } }

    /// <summary>
    /// Waits the effect's LifeTime plus 0.1s so the fade finishes before retrieval, or 2s when no
    /// effect was found.
    /// </summary>
    private float EffectLifeTime { get { return mEffectConfig != null ? mEffectConfig.Setting.LifeTime + 0.1f : 2f; } }

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        // A Special of zero or less would make the wait zero, so it falls back to 1 second.
        mDamageInterval = bulletData.Special > 0f ? bulletData.Special : 1f;
        mOwner = ManagedObject.Get(BulletInfo.OwnerGuid) as Tank;
        if (IsOwnerExist)
        {
            // With an owner, the flame tracks the owner's fire transform at zero offset; without
            // one, TrajectoryNull is used.
            Trajectory = new TrajectoryFollow(this, SpAtkMapping.GetFireTs(mOwner), Vector3.zero);
        }
        else
        {
            Trajectory = new TrajectoryNull(this);
        }
    }

    public override void Enabled()
    {
        base.Enabled();
        StartCoroutine(CoOpenFlame());
        // Without BUILD_AS_JUDGE, calls to this method are left out, so only the flame effect
        // plays.
        StartComputeDamage();
    }

    public override void Reset()
    {
        base.Reset();
        // Clears the owner so a reused bullet does not follow the previous tank.
        mOwner = null;
    }

    private void Update()
    {
        // A lost owner starts the stop sequence; StopComputeDamage checks IsAlive and
        // IsExplodeEnd, so repeated frames do not start it again.
        if (!IsOwnerExist)
        {
            StopComputeDamage();
        }
        else if (!IsExplodeEnd)
        {
            Trajectory.Update();
        }
    }

    /// <summary>
    /// Burns the targets within SenseRange in front of the flame.
    /// </summary>
    [System.Diagnostics.Conditional("BUILD_AS_JUDGE")]
    private void JudgeApplyDamage()
    {
        Ray ray = new Ray(BulletTs.position, BulletTs.forward);
        IFire owner = mOwner;
        // Every target the forward sphere cast returns takes one hit of DamageInt in each pass.
        foreach (DamageBehaviour db in SearchTools.GetTargetsInSphereCast(ray, BulletInfo.TeamId, 1f, BulletInfo.SenseRange, FindType, DamageMask))
        {
            db.TakeDamage(BulletInfo.DamageType, BulletInfo.DamageInt, owner, BulletTs.position);
        }
    }

    [System.Diagnostics.Conditional("BUILD_AS_JUDGE")]
    private void StartComputeDamage()
    {
        StartCoroutine(CoComputeDamage());
    }

    private IEnumerator CoComputeDamage()
    {
        // The loop checks IsExplodeEnd each time, so the stop sequence ends damage within one
        // interval.
        while (!IsExplodeEnd)
        {
            JudgeApplyDamage();
            yield return new WaitForSeconds(mDamageInterval);
        }
    }

    public void StopComputeDamage()
    {
        if (IsAlive && !IsExplodeEnd)
        {
            StartCoroutine(CoStopComputeDamage());
        }
    }

    private IEnumerator CoStopComputeDamage()
    {
        // Set first, so Update stops moving the flame and the damage loop ends, and later stop
        // calls are ignored.
        IsExplodeEnd = true;
        if (mEffectConfig != null)
        {
            mEffectConfig.StopEffect();
        }
        yield return new WaitForSeconds(EffectLifeTime);
        RetrieveBullet();
    }

    private IEnumerator CoOpenFlame()
    {
        // The model is attached by the factory later, so the effect mount is polled for.
        while (mEffectConfig == null)
        {
            EffectSetting setting = GetComponentInChildren<EffectSetting>();
            if (setting != null)
            {
                mEffectConfig = setting.gameObject.AddComponent<EffectConfig>();
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        mEffectConfig.PlayEffect();
    }
}
