/*
 * A stationary mine (TrajectoryNull) that BulletRecorder records. It shows a ready animation when
 * enabled and switches to a start animation with a sound the first time Startup is called.
 * Animations wait for a DiscernTE child from the asynchronously loaded model and pick a teammate
 * or enemy variant by team.
 */
using UnityEngine;
using System.Collections;

public class TimeLandmine : BulletBase
{
    bool mIsTeammate;
    bool mIsStartup;
    DiscernTE mDiscernTE;
    [SerializeField]
    float mSenseRadius = 1f;

    static int READY_HASH = Animator.StringToHash("readyTrigger");
    static int PLAY_HASH = Animator.StringToHash("startTrigger");

    public bool IsStartup { get { return mIsStartup; } }
    DiscernTE DiscernTE
    {
        get
        {
            // Searches the children again on each access until one is found, then caches it.
            if (mDiscernTE == null)
            {
                mDiscernTE = GetComponentInChildren<DiscernTE>();
            }
            return mDiscernTE;
        }
    }
    public override bool IsRecord { get { return true; } }

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        Trajectory = new TrajectoryNull(this);
        mSenseRadius = BulletInfo.SenseRange * VALUE.HALF;
    }

    public override void Enabled()
    {
        base.Enabled();
        PlaceAnim();
    }

    public override void Reset()
    {
        base.Reset();
        // Clearing the flag lets a reused mine be started again.
        mIsStartup = false;
        if (DiscernTE != null)
        {
            DiscernTE.Reset();
        }
    }

    void PlaceAnim()
    {
        mIsTeammate = MainGame.TeamID == BulletInfo.TeamId;

        StartCoroutine(WaitPlayAnim(READY_HASH));
    }

    public override void Startup()
    {
        if (!mIsStartup)
        {
            mIsStartup = true;
            PlayStartupSfx(BulletTs.position);
            // Stops a ready animation that is still waiting for DiscernTE, so it cannot fire after
            // the start trigger.
            StopAllCoroutines();
            StartCoroutine(WaitPlayAnim(PLAY_HASH));
        }
    }

    IEnumerator WaitPlayAnim(int hash)
    {
        while (DiscernTE == null)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // No animation is played when MainGame.TeamID is -1.
        if (DiscernTE != null && MainGame.TeamID != -1)
        {
            var ani = DiscernTE.GetAssignAnim(mIsTeammate);
            ani.gameObject.SetActive(true);
            ani.SetTrigger(hash);
        }
    }

    protected void PlayStartupSfx(Vector3 exPoint)
    {
        SoundMgr.SimplePlaySfx3D(BulletInfo.SpSound1, exPoint);
    }
}
