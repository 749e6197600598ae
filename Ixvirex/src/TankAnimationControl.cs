/*
 * Drives the track animator's playback speed each frame from the tank's signed speed, scaled down
 * and clamped to the range -1 to 1.
 */
using UnityEngine;


public class TankAnimationControl : MonoBehaviour
{
	public Tank Tank;
	public Animator TrackAnimator;

	public bool AnimationEnabled {
		set {
			enabled = value;
			TrackAnimator.enabled = value;
		}
	}

	public float Speed;
	private Vector3 mPosition;
	private float d;

	private void Start()
	{
		mPosition = Tank.Trans.position;
	}

	private void LateUpdate()
	{
		TrackAnimation();

	}

	private void TrackAnimation()
	{
		if( MainGame.RefTank == Tank )
		{
			d = Tank.MoveBehaviour.SpeedKM * ( Tank.MoveBehaviour.MoveDirSign  ? 1.0f : -1.0f );
		}
		else
		{
			// mPosition holds last frame's position, becomes this frame's movement, and is reset
			// to the current position. For example, 0.5 units over 0.02 s gives 25 × 3.6 = 90,
			// times 0.1 is 9, which clamps to 1.
			mPosition = Tank.Trans.position - mPosition;
			d = mPosition.magnitude;
			d = d / Time.smoothDeltaTime * 3.6f;
			mPosition.Normalize();
			d *= Vector3.Dot( Tank.Trans.forward, mPosition) > 0.0f ? 1.0f : -1.0f ;
			mPosition = Tank.Trans.position;
		}

		d = d * 0.1f;
		Speed = d;

		TrackAnimator.speed = Mathf.Clamp( d  , -1.0f, 1.0f ) ; 
	}
}
