/*
 * A delayed bomb that is stuck to a hit target, or placed at a world point, counts down on a HUD
 * and then explodes. SetParam reads the owner, the countdown length and the first linked guid as
 * the target, and it subscribes to that tank's OnBeforeDeath so that the target's death sets the
 * bomb off early. Enabled places the bomb and starts the countdown coroutine. Reset unsubscribes
 * and puts the bomb back under the pool's bullet container.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 延时炸弹
/// </summary>
public class BulletTimeBomb : BulletBase
{
    #region Fields
    private Tank mOwner;
    private Transform mShotTs;
    private DamageBehaviour mHitDB;
    private Tank mHitTank;
    private Vector3 mHitPoint = Vector3.zero;
    private float mCountdownTime = 5.0f;
    private Vector3 mExplodeOffset;
    private float mExplodeRange;
    private CountdownHUD mCountdownHUD;
    private Coroutine mCountdownCoroutine;
    #endregion

    private Transform mContainer
    {
        get { return ObjectPoolManager.Instance.BulletContainer; }
    }

    public override void SetParam(BulletData bulletInfo)
    {
        base.SetParam(bulletInfo);

        mOwner = ManagedObject.Get(bulletInfo.OwnerGuid) as Tank;
        mShotTs = SpAtkMapping.GetShotTs(mOwner, emBulletType.TimeBomb);
        mHitPoint = bulletInfo.HitPoint;
        // The Special field of the bullet data holds the countdown in seconds.
        mCountdownTime = bulletInfo.Special;
        mExplodeRange = bulletInfo.ExplodeRange;
        if (bulletInfo.LinkageList.Length > 0)
        {
            // Only the first linked guid is used as the stuck-to target; an empty list leaves the
            // bomb unattached.
            string target_guid = bulletInfo.LinkageList[0];
            mHitDB = DamageBehaviour.Find(target_guid);
            mHitTank = ManagedObject.Get(target_guid) as Tank;
            if (mHitTank != null)
            {
                mHitTank.OnBeforeDeath += OnDeathExplode;
            }
        }
        Trajectory = new TrajectoryNull(this);
    }

    public override void Enabled()
    {
        base.Enabled();
        UpdateBulletPosition();
        mCountdownCoroutine = StartCoroutine(CoStartCountdown());
    }

    public override void Reset()
    {
        base.Reset();
        if (mHitTank != null)
        {
            mHitTank.OnBeforeDeath -= OnDeathExplode;
        }
        BulletTs.parent = mContainer;
        mOwner = null;
        mHitDB = null;
        mHitTank = null;
    }

    private void UpdateBulletPosition()
    {
        if (mHitDB != null)
        {
            BulletTs.parent = mHitDB.transform;
            // With a target, the hit point is treated as local to the target's transform, so the
            // bomb moves with it; otherwise it is a world position.
            BulletTs.localPosition = mHitPoint;
        }
        else
        {
            BulletTs.position = mHitPoint;
        }

        mExplodeOffset = BulletTs.position - mShotTs.position;
        mExplodeOffset.Normalize();
        // Unit direction from the shot point to the bomb, scaled to 3 units. StartExplode
        // subtracts it, so the blast happens 3 units back toward the shooter's side.
        mExplodeOffset = mExplodeOffset * 3;
    }

    private IEnumerator CoStartCountdown()
    {
        float endTime = Time.realtimeSinceStartup + mCountdownTime;

        while (Time.realtimeSinceStartup < endTime)
        {
            // Truncates the remaining time, so 4.7 s left shows "4" and the final fraction of a
            // second shows "0".
            int time = (int)(endTime - Time.realtimeSinceStartup);
            UpdateCountdownHUD(time.ToString());
            yield return null;
        }
       
        yield return new WaitForSeconds(0.1f);
        StartExplode();
    }

    private void StartExplode()
    {
        Vector3 ex_point = BulletTs.position - mExplodeOffset;
        Explode(ex_point);
        HideCountdownHUD();
    }

    public void OnDeathExplode()
    {
        HideCountdownHUD();
        if (mCountdownCoroutine != null)
        {
            // Stopping the countdown here keeps the coroutine from calling StartExplode a second
            // time.
            StopCoroutine(mCountdownCoroutine);
            mCountdownCoroutine = null;
        }
        StartExplode();
    }

    private void UpdateCountdownHUD(string time)
    {
        // update time
        Vector3 staring_point = BulletTs.position;
        if (mCountdownHUD == null)
        {
            mCountdownHUD = ScreenIconMgr.Instance.GetCountdownHUD(mOwner.guid);
        }
        if (mCountdownHUD != null)
        {
            float interval;
            if(TankCamera.Instance!=null && TankCamera.Instance.PeriscopeMode)
            {
                interval = 5.0f;
            }
            else
            {
                float distance = Vector3.Distance(mOwner.Trans.position, staring_point);
                // The interval shrinks with the owner's distance: at 150 units it is 5 - 1.5 =
                // 3.5, and at 250 units it is 2.5, clamped up to 3. Periscope mode always uses 5.
                float rate = (5.0f - distance / 100);
                interval = Mathf.Clamp(rate, 3.0f, 5.0f);
            }
            if (mHitDB != null)
            {
                // The last argument is true when the bomb sits on a target of the owner's own
                // team.
                mCountdownHUD.UpdateCountdownTime(time, interval,(mOwner.TeamId == mHitDB.TeamID));
                Vector3 track_pos = mHitDB.transform.position;
                mCountdownHUD.FollowTarget(track_pos);
            }
            else
            {
                mCountdownHUD.UpdateCountdownTime(time, interval, false);
                mCountdownHUD.FollowTarget(staring_point);
            }
        }
    }

    private void HideCountdownHUD()
    {
        if (mCountdownHUD != null)
        {
            mCountdownHUD.Hide();
        }
    }
}
