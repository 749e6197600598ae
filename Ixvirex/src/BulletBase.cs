/*
 * Moves a bullet's transform each frame according to a pluggable trajectory: each TrajectoryBase
 * subclass holds the owning BulletBase and changes its BulletTs in Update. TrajectoryFollow pins
 * the bullet to another transform, TrajectoryStraight slides it forward, TrajectoryNull leaves it
 * still, and TrajectoryWays flies it through a list of DamageBehaviour points, reporting each
 * arrival through a callback. Reset drops the bullet reference so the object can be reused.
 */
using UnityEngine;

public abstract class TrajectoryBase {
    protected BulletBase BulletRef;

    public TrajectoryBase(BulletBase bullet) : base() {
        BulletRef = bullet;
    }

    public virtual void Update() { }

    public virtual void Reset() {
        // Subclasses that override Reset call this first, so the bullet link is cleared; after
        // that TrajectoryFollow's FollowGun returns early.
        BulletRef = null;
    }
}

public class TrajectoryFollow : TrajectoryBase {
    private Transform mFollowTs;
    private Vector3 mOffset = Vector3.zero;

    public TrajectoryFollow(BulletBase bullet, Transform ts, Vector3 offset) : base(bullet) {
        mFollowTs = ts;
        mOffset = offset;
    }

    public override void Update() {
        FollowGun();
    }

    private void FollowGun() {
        if (BulletRef == null || mFollowTs == null) {
            return;
        }

        Vector3 bom = mFollowTs.position;
        Quaternion rotation = mFollowTs.rotation;
        BulletData data = BulletRef.BulletInfo;

        // OffsetX from the bullet data is added to the offset before rotating, so both are
        // measured in the followed transform's local axes; an offset of (0,0,1) under a 90 degree
        // yaw lands one unit along world +X.
        BulletRef.BulletTs.position = bom + (rotation * (mOffset + data.OffsetX));
        BulletRef.BulletTs.rotation = rotation * data.DegreeY;
    }

    public override void Reset() {
        base.Reset();
        mFollowTs = null;
    }
}

public class TrajectoryNull : TrajectoryBase {
    public TrajectoryNull(BulletBase bullet) : base(bullet) { }
}

public class TrajectoryStraight : TrajectoryBase {
    private float mMoveSpeed = 10f;

    public TrajectoryStraight(BulletBase bullet, float moveSpeed) : base(bullet) {
        mMoveSpeed = moveSpeed;
    }

    public override void Update() {
        // Vector3.forward in Space.World moves along world +Z whatever the bullet's rotation; each
        // frame covers speed times frame time, e.g. 10 × 0.02 = 0.2 units.
        var targetPos = Vector3.forward * (mMoveSpeed * Time.deltaTime);
        BulletRef.BulletTs.Translate(targetPos, Space.World);
    }
}

public class TrajectoryWays : TrajectoryBase {
    private DamageBehaviour[] mDBList = new DamageBehaviour[0];
    private int mPathIndex;
    private float mSpeed;

    System.Action<int, Vector3, bool> mCallback;

    public TrajectoryWays(BulletBase bullet, DamageBehaviour[] points, System.Action<int, Vector3, bool> callback) : base(bullet) {
        mDBList = points;
        mCallback = callback;
        // Speed is read once here from the bullet data, so the bullet must already carry its
        // BulletInfo when this trajectory is built.
        mSpeed = BulletRef.BulletInfo.MoveSpeed;
    }

    private bool IsPursue {
        get {
            return mPathIndex < mDBList.Length;
        }
    }

    /// <summary>
    /// True when mPathIndex is on the last slot or past it; with 3 points, index 2 gives true.
    /// </summary>
    private bool IsEnd {
        get {
            return (mPathIndex + 1) >= mDBList.Length;
        }
    }

    public override void Update() {
        BulletMove();
    }

    private void BulletMove() {
        if (IsPursue) {
            DamageBehaviour dam = mDBList[mPathIndex];
            if (dam != null) {
                var targetPos = dam.DetectPoint;
                float distance = mSpeed * Time.deltaTime;
                Transform ts = BulletRef.BulletTs;
                // MoveTowards never overshoots and returns exactly targetPos once it is within one
                // step, which is what lets the equality check below detect arrival.
                ts.position = Vector3.MoveTowards(ts.position, targetPos, distance);

                // A dead or missing target ends the whole path at once rather than moving on to
                // the next point.
                if (dam.IsAlive) {
                    if (ts.position == targetPos) {
                        ArrivePoint();
                    }
                } else {
                    ForceEnd();
                }

            } else {
                ForceEnd();
            }
        } else { }
    }

    public override void Reset() {
        base.Reset();
        mPathIndex = 0;
        mSpeed = 0f;
        mDBList = new DamageBehaviour[0];
        mCallback = null;
    }

    private void ForceEnd() {
        // Jumping to the last index makes ArrivePoint report IsEnd as true and then step past the
        // end, so IsPursue turns false and BulletMove stops moving the bullet.
        mPathIndex = mDBList.Length - 1;
        ArrivePoint();
    }

    private void ArrivePoint() {
        if (mCallback != null) {
            // Reads the point at mPathIndex; when that slot is null or destroyed, the bullet's own
            // position is reported instead.
            DamageBehaviour last = mDBList[mPathIndex];
            Vector3 point = last != null ? last.DetectPoint : BulletRef.BulletTs.position;
            mCallback(mPathIndex, point, IsEnd);
        }

        // With 3 points the callbacks report (0, false), (1, false), (2, true) and the index ends
        // at 3; an empty list never moves the bullet at all.
        if (IsPursue) {
            ++mPathIndex;
        }
    }
}
