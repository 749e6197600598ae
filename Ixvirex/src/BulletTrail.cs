/*
 * A straight-moving bullet whose lifetime and retrieve delay both come from BulletInfo.LifeTime.
 * It checks for hits after each move, once on enable and then every frame. The first hit plays an
 * effect and a sound once, then retrieves the bullet.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 残影子弹
/// </summary>
public class BulletTrail : BulletBase
{
    #region Override Properties
    protected override float RetrieveDelay
    {
        get { return BulletInfo.LifeTime; }
    }

    protected override LayerMask DamageMask
    {
        get { return Layers.BulletHitMask; }
    }

    protected override bool IsSetLifeTime
    {
        get { return true; }
    }
    #endregion

    #region Override Method

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        Trajectory = new TrajectoryStraight(this, BulletInfo.MoveSpeed);
    }

    public override void Enabled()
    {
        base.Enabled();
        DetectHitAfterMove();
    }

    protected override void OnBulletHit(Vector3 hitPoint)
    {
        Explode(hitPoint);
    }

    public override void Explode(Vector3 exPoint)
    {
        if (IsExplodeEnd) return;
        IsExplodeEnd = true;

        PlayExplodeEffect(BulletInfo.ExplodeEffect, exPoint);
        PlayExplodeSound(BulletInfo.ExplodeSound, exPoint, 0f, 0f);
        RetrieveBullet();
    }
    protected override void PlayExplodeEffect(string id, Vector3 exPoint)
    {
        // The effect only plays when the quality option reaches level 1. BulletInfo.ExplodeEffect
        // is used whatever id is passed in.
        if (Option.IsReachRequestQuality(1))
        {
            base.PlayExplodeEffect(BulletInfo.ExplodeEffect, exPoint);
        }
    }
    #endregion
    #region Bullet LifeCycle

    private void Update()
    {
        DetectHitAfterMove();
    }
    #endregion

    /// <summary>
    /// The Conditional attribute drops calls to this method unless BUILD_AS_JUDGE is defined.
    /// </summary>
    [System.Diagnostics.Conditional("BUILD_AS_JUDGE")]
    private void JudgeApplyDamage()
    {
        Ray ray = new Ray(BulletTs.position, BulletTs.forward);
        List<DamageBehaviour> hit_results = SearchTools.GetTargetInRaycast(BulletInfo.TeamId,ray, FindType, DamageMask);
   }

}
