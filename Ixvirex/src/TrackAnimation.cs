/*
 * Drives a tank's track animation and rolling sound from how far the object moved each frame.
 * Awake starts the looping sound and disables the component until SetParam supplies an Animator
 * and gives it the shared TrackRoot controller. From then on LateUpdate turns the frame's
 * displacement into a signed speed between -1 and 1. That speed sets the animator speed, and its
 * size sets the sound volume.
 */
using UnityEngine;

public class TrackAnimation : MonoBehaviour
{
    /// <summary>
    /// Loaded once and shared by every instance.
    /// </summary>
    private static readonly RuntimeAnimatorController mController = 
        Resources.Load<RuntimeAnimatorController>("Tank/Animation/TrackRoot");

    private Animator mAnimator;
    private Transform mTankTs;
    private SoundUnit mTrackSfx;
    /// <summary>
    /// Position at the previous frame; updated on every LateUpdate.
    /// </summary>
    private Vector3 mLastPosition = Vector3.zero;
    private float mMoveSpeed;

    private void Awake()
    {
        mTankTs = transform;
        mLastPosition = mTankTs.position;
        SetTrackSfx();
        // Disabling the component stops LateUpdate, which needs mAnimator, until SetParam turns it
        // back on.
        AnimationEnabled(false);
    }

    private void LateUpdate()
    {
        mMoveSpeed = PlayTrackAnimation();
        SetTrackSfx(mMoveSpeed);
    }

    ///////////////////////////////////////////////////////////////////////////////////
    //  public
    ///////////////////////////////////////////////////////////////////////////////////

    public void SetParam(Animator animator)
    {
        mAnimator = animator;
        mAnimator.runtimeAnimatorController = mController;
        AnimationEnabled(true);
    }

    ///////////////////////////////////////////////////////////////////////////////////
    //  sfx
    ///////////////////////////////////////////////////////////////////////////////////

    private void SetTrackSfx()
    {
        var setting = new SoundUnit.Setting()
        {
            ID = "roll",
            Loop = true,
            MinDistance = 1.0f,
            MaxDistance = 30.0f,
        };

        mTrackSfx = SoundMgr.Request();
        mTrackSfx.name = string.Format("TrackLoopSfx:[{0}]", setting.ID);
        // Attached to this object so the sound follows the tank, with distances 1 and 30 set in
        // the setting above.
        mTrackSfx.AddChild(gameObject);
        mTrackSfx.Play(setting);
    }

    ///////////////////////////////////////////////////////////////////////////////////
    //  animation
    ///////////////////////////////////////////////////////////////////////////////////

    private void AnimationEnabled(bool enable)
    {
        this.enabled = enable;
        if (mAnimator != null)
        {
            mAnimator.enabled = enable;
        }
    }

    private float PlayTrackAnimation()
    {
        // The vector's magnitude is the distance the tank moved since the last frame.
        var dirVect = mTankTs.position - mLastPosition;
        float speed = dirVect.magnitude;
        // Distance per second times 3.6, then signed and scaled by 0.1. For example, 0.05 units in
        // a 1/60 s frame is 3 units/s, which becomes 10.8, then 1.08, and is clamped to 1.
        speed = (speed / Time.smoothDeltaTime) * 3.6f;
        // A move along the tank's forward is positive; backward or sideways is negative. No
        // movement still gives 0, because the distance is 0.
        speed *= Vector3.Dot(mTankTs.forward, dirVect) > 0 ? 1 : -1;
        speed *= 0.1f;
        float clampSpeed = Mathf.Clamp(speed, -1, 1);
        mAnimator.speed = clampSpeed;
        mLastPosition = mTankTs.position;
        return clampSpeed;
    }

    private void SetTrackSfx(float speed)
    {
        // The volume follows the size of the speed, so reversing is as loud as driving forward,
        // and a stopped tank is silent.
        mTrackSfx.SetVol2(Mathf.Abs(speed));
    }
}
