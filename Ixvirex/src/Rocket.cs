/*
 * Flies straight at MoveSpeed, checks for hits each frame after moving, and explodes at the hit
 * point; damage is delayed by 0.1 seconds.
 */
using UnityEngine;

/// <summary>
/// 火箭射弹
/// </summary>
public class Rocket : BulletBase
{
    protected override bool IsSetLifeTime { get { return true; } }
    protected override float DamageDelay { get { return 0.1f; } }

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        Trajectory = new TrajectoryStraight(this, BulletInfo.MoveSpeed);
    }

    protected override void OnBulletHit(Vector3 hitPoint)
    {
        Explode(hitPoint);
    }

    private void Update()
    {
        DetectHitAfterMove();
    }
}
