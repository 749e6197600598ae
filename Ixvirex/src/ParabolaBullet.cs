/*
 * Fires a gravity-driven projectile. Enabled sets a local forward velocity of MoveSpeed while the
 * owner tank's box collider is ignored, and after LifeTime seconds a coroutine restores that
 * collision and explodes.
 */
using UnityEngine;

/// <summary>
/// 抛物线子弹
/// </summary>
public class ParabolaBullet : BulletBase
{
    private SphereCollider mBulletCollider = null;
    private Rigidbody mBulletRigid = null;

    protected override bool IsSetLifeTime { get { return true; } }

    private Collider AttackerCollider
    {
        get
        {
            Tank attackTank = ManagedObject.Get(BulletInfo.OwnerGuid) as Tank;
            return attackTank != null ? attackTank.GetComponentInChildren<BoxCollider>() : null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (mBulletCollider == null)
        {
            // Not a trigger, so this sphere collides physically once the owner's collider is no
            // longer ignored.
            mBulletCollider         = gameObject.AddComponent<SphereCollider>();
            mBulletCollider.radius  = 0.5f;
        }
        if (mBulletRigid == null)
        {
            mBulletRigid            = gameObject.AddComponent<Rigidbody>();
            mBulletRigid.useGravity = true;
            // With VelocityChange the launch speed does not depend on mass; the tiny mass only
            // changes how collisions push this body.
            mBulletRigid.mass       = 0.0001f;
        }
    }

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        Trajectory = new TrajectoryNull(this);
    }

    public override void Enabled()
    {
        base.Enabled();
        ForceForward();
        StartCoroutine(TimeBegin());
    }

    public override void Reset()
    {
        base.Reset();
        mBulletRigid.velocity = Vector3.zero;
    }

    /// <summary>
    /// 给予初速度
    /// </summary>
    private void ForceForward()
    {
        // If the owner tank is gone, AttackerCollider is null and nothing is ignored.
        IgnoreCollision(true);

        mBulletRigid.velocity = Vector3.zero;
        mBulletRigid.AddRelativeForce(Vector3.forward * BulletInfo.MoveSpeed, ForceMode.VelocityChange);
    }

    System.Collections.IEnumerator TimeBegin()
    {
        // LifeTime sets both the collision grace period with the owner and the fuse.
        yield return new WaitForSeconds(BulletInfo.LifeTime);

        IgnoreCollision(false);
        Explode();
    }

    /// <summary>
    /// 忽略开炮坦克的碰撞
    /// </summary>
    private void IgnoreCollision(bool ignore)
    {
        Collider collider = AttackerCollider;
        if (collider != null && mBulletCollider != null)
            Physics.IgnoreCollision(collider, mBulletCollider, ignore);
    }
}
