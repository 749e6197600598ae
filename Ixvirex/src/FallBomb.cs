/*
 * A gravity bomb that adds its own trigger sphere of radius 0.5 and a gravity-driven rigidbody in
 * Awake. On enable it is launched forward, and each frame it turns its nose toward its falling
 * velocity. The first trigger contact explodes it once, with effect, sound and camera shake,
 * before it is retrieved.
 */
using UnityEngine;

/// <summary>
/// 下落炸弹
/// 炮弹受重力下落并朝速度方向俯冲，碰到目标后爆炸
/// </summary>
public class FallBomb : BulletBase
{
    #region Fields
    private SphereCollider mBulletCollider;
    private Rigidbody mBulletRigid;
    #endregion

    #region Properties
    protected override bool IsSetLifeTime
    {
        get { return true; }
    }

    protected override bool IsCameraShake
    {
        get { return true; }
    }
    #endregion
    protected override void Awake()
    {
        base.Awake();

        if(mBulletCollider == null)
        {
            mBulletCollider = gameObject.AddComponent<SphereCollider>();
            mBulletCollider.radius = 0.5f;
            mBulletCollider.isTrigger = true;
        }
        if (mBulletRigid == null)
        {
            mBulletRigid = gameObject.AddComponent<Rigidbody>();
            mBulletRigid.useGravity = true;
        }
    }

    private void Update()
    {
        LookAtVelocity();
    }

    // 让炮弹朝着受重力的速度方向，做俯冲效果
    private void LookAtVelocity()
    {
        if (mBulletRigid == null) return;
        // Moves the forward vector at most 0.15 per frame. Turning from level (0,0,1) to straight
        // down (0,-1,0) covers a distance of about 1.41, so it takes about 10 frames.
        BulletTs.forward = Vector3.MoveTowards(BulletTs.forward, mBulletRigid.velocity.normalized, 0.15f);
    }

    #region Override Method
    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        Trajectory = new TrajectoryNull(this);
    }

    public override void Enabled()
    {
        base.Enabled();
        PushRelativeForce();
    }
    public override void Reset()
    {
        base.Reset();
        mBulletRigid.velocity = Vector3.zero;
    }
    #endregion

    // 施加向前的力，通过子弹自身的重力向下延伸
    private void PushRelativeForce()
    {
        float force = BulletInfo.SenseRange;
        mBulletRigid.velocity = Vector3.zero;
        // VelocityChange ignores mass, so the bomb leaves at exactly SenseRange units per second
        // along its local forward axis. The velocity is zeroed first so that leftover motion does
        // not add to it.
        mBulletRigid.AddRelativeForce(Vector3.forward * force, ForceMode.VelocityChange);
    }
    #region LifeCycle
    public override void Explode()
    {
        if (IsExplodeEnd)
        {
            return;
        }
        IsExplodeEnd = true;

        Vector3 pos = BulletTs.position;
        PlayExplodeEffect(BulletInfo.ExplodeEffect, pos);
        PlayExplodeSound(BulletInfo.ExplodeSound, pos, 5.0f, 100);
        ShakeCamera();
        RetrieveBullet();
    }
    #endregion
    private void OnTriggerEnter(Collider other)
    {
        Explode();
    }
}
