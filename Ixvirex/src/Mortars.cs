/*
 * Drives a physics-driven bomb. Awake adds a trigger sphere and a gravity rigidbody, SetConfig
 * loads the data with no scripted trajectory, and Enabled launches it along its local forward.
 * Each frame it turns toward its velocity and explodes once it starts to fall or touches the
 * Default layer. An explosion plays the effect and sound, spawns seeded fall bombs at the current
 * position, then retrieves the bomb.
 */
using UnityEngine;

/// <summary>
/// 迫击炮
/// </summary>
public class Mortars : BulletBase
{
    private const float FORCE_BASE = 20f;

    private SphereCollider mBulletCD = null;
    private Rigidbody mBulletRigid = null;

    protected override bool IsSetLifeTime { get { return true; } }
    protected override LayerMask BulletHitLayer { get { return Layers.ObstacleMask; } }

    private Collider AttackerCollider
    {
        get
        {
            Tank attackTank = ManagedObject.Get(BulletInfo.OwnerGuid) as Tank;
            return attackTank.GetComponentInChildren<BoxCollider>();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (mBulletCD == null)
        {
            // The collider is a trigger, so ground contact arrives through OnTriggerEnter rather
            // than as a physical bounce.
            mBulletCD           = gameObject.AddComponent<SphereCollider>();
            mBulletCD.radius    = 0.5f;
            mBulletCD.isTrigger = true;
        }
        if (mBulletRigid == null)
        {
            mBulletRigid               = gameObject.AddComponent<Rigidbody>();
            mBulletRigid.useGravity    = true;
        }
    }

    private void Update()
    {
        SmoothLookAtVelocity();
        CheckExplodeAfrerHighest();
    }

    private void OnTriggerEnter(Collider other)
    {
        // 碰撞到地面后爆炸
        if (other.gameObject.layer == Layers.Default)
            Explode();
    }

    /// <summary>
    /// 朝向运动方向
    /// </summary>
    private void SmoothLookAtVelocity()
    {
        if (mBulletRigid == null) return;
        // MoveTowards shifts the forward vector by at most 0.2 per frame, so the nose turns
        // gradually toward the flight direction instead of snapping to it.
        BulletTs.forward = Vector3.MoveTowards(BulletTs.forward, mBulletRigid.velocity.normalized, 0.2f);
    }

    /// <summary>
    /// 记录炮弹到过的最高坐标，检测是否已经下落以决定爆炸，用于空爆功能 
    /// </summary>
    private void CheckExplodeAfrerHighest()
    {
        // 零点的位置配置不会爆，防止报错，一般由联网不同步导致
        if (BulletTs.position.y < LastPoint.y && !BulletTs.position.Equals(Vector3.zero))
            Explode(LastPoint);
        else RecordLastPoint();
    }

    public override void SetConfig(ShotConfig config)
    {
        base.SetConfig(config);
        SetParam(config.BulletDataRef);

        // Set after the data load so the bomb moves only under rigidbody gravity and its launch
        // velocity.
        Trajectory = new TrajectoryNull(this);
    }

    public override void Enabled()
    {
        base.Enabled();
        ForceForward();
    }

    private void ForceForward()
    {
        if (mBulletRigid != null)
        {
            // Old velocity is cleared first so VelocityChange gives exactly the computed launch
            // speed along the bomb's local forward.
            mBulletRigid.velocity = Vector3.zero;
            mBulletRigid.AddRelativeForce(GetTrajectoryVelocity(), ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// 抛射最高点约为：(initVelocity * initVelocity * sin (45° * 2)) / (2 * gravity)
    /// </summary>
    private Vector3 GetTrajectoryVelocity()
    {
        // Speed comes only from BulletInfo.Energy through PredictionTools.GetAccumulateDistance,
        // pointed along local +Z.
        return Vector3.forward * PredictionTools.GetAccumulateDistance(BulletInfo.Energy);
    }

    public override void Reset()
    {
        base.Reset();
        mBulletRigid.velocity = Vector3.zero;
    }

    public override void Explode(Vector3 exPoint)
    {
        // Explode can be reached from more than one check; this flag lets only the first call run.
        if (IsExplodeEnd) 
            return;
        IsExplodeEnd = true;

        // 爆炸效果
        PlayExplodeEffect(BulletInfo.ExplodeEffect, exPoint);
        // 爆炸音效
        PlayExplodeSound(BulletInfo.ExplodeSound, exPoint, 50.0f, 150.0f);

        // Spawned before retrieval, each fall bomb takes its start point from this bomb's
        // transform.
        CreateFallBullets();

        RetrieveBullet();
    }

    private void CreateFallBullets()
    {
        string          guid        = BulletConfig.Guids[0];
        // Seeding from the shot config means the same seed gives the same sequence of spread
        // angles.
        System.Random   random      = new System.Random(BulletConfig.Seed);
        // Special2 is floored, so 2.7 gives two bombs and any value below 1 gives none.
        int             count       = Mathf.FloorToInt(BulletInfo.Special2);
        string          modelId     = GetExtraData(0);
        string          explodeEff  = GetExtraData(1);
        string          explodeSnd  = GetExtraData(2);

        for (int i = 0; i < count; i++)
        {
            var bullet = BulletData.Copy(BulletInfo);

            // Child ids are the shot's first guid plus the index, e.g. guid_0, guid_1.
            bullet.Guid         = string.Format("{0}_{1}", guid, i);
            bullet.ShootPos     = GetPosition();
            bullet.Rotation     = GetRotation(i, count, random);
            bullet.BulletType   = emBulletType.FallBomb;
            bullet.ModelId      = modelId;
            bullet.ExplodeEffect= explodeEff;
            bullet.ExplodeSound = explodeSnd;

            BulletFactory.CreateBullet(bullet, null);
        }
    }

    /// <summary>
    /// 掉落物的出生点
    /// </summary>
    private Vector3 GetPosition()
    {
        return BulletTs.position; // 坐标不应该太高，掉下来时间太久
    }

    private Quaternion GetRotation(int index, int num, System.Random random)
    {
        // Spread widens with the index: with num 4, index 0 allows 45 degrees (offsets from -22.5
        // to 22.5) and index 3 allows 180 (from -90 to 90).
        float moveRange     = 180.0f * ((index + 1) / (float)num);
        float randomX       = (float)random.NextDouble();
        float randomY       = (float)random.NextDouble();
        float subtractRange = moveRange * 0.5f;
        float offsetY       = (-subtractRange + moveRange * randomX);
        float offsetX       = (-subtractRange + moveRange * randomY);
        // 朝上朝下后开始做随机变更
        Quaternion topBtm   = Quaternion.FromToRotation(Vector3.forward, Vector3.up);
        // 掉落物最终旋转
        Quaternion finish   = Quaternion.Euler(offsetY, offsetX, 0f);

        // The base rotation turns forward to point up; the random Euler offsets are applied in
        // that frame to tilt each bomb away from vertical.
        return topBtm * finish;
    }
}
