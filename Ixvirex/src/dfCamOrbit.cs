/*
 * Orbit camera for the lobby reborn view that takes its input from dfGUI events. Mouse wheel and
 * resize gestures change the field of view. Left-button drags set the orbit delta, using the same
 * dead zone and clamp as the uGUI version.
 */
using UnityEngine;
[RequireComponent(typeof(dfResizeGesture))]
public class dfCamOrbit : CamOrbit
{
	public static dfCamOrbit Instance;

	protected override Transform TargetTs { get { return Lobby2.Instance.Reborn; } }

	void Awake() { Instance = this; }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	public void OnMouseWheel(dfControl source, dfMouseEventArgs args)
	{
		// Wheel input is scaled up by 10, while gesture size changes are scaled down by 0.1 below.
		SetFov(args.WheelDelta * 10f);
	}

	public void OnResizeGestureStart(dfResizeGesture gesture)
	{
		mIsResizing = true;
	}

	public void OnResizeGestureEnd(dfResizeGesture gesture)
	{
		mIsResizing = false;
	}

	public void OnResizeGestureUpdate(dfResizeGesture gesture)
	{
		SetFov(gesture.SizeDelta * 0.1f);
	}

	public void OnMouseDown(dfControl source, dfMouseEventArgs args)
	{
		mTouching = true;
	}

	public void OnMouseUp(dfControl source, dfMouseEventArgs args)
	{
		mTouching = false;
	}

	/// <summary>
	/// Only left-button drags rotate. A drag of 30 on either axis becomes 29 and is then clamped to
	/// 15.
	/// </summary>
	public void OnMouseMove(dfControl source, dfMouseEventArgs args)
	{
		if (args.Buttons == dfMouseButtons.Left)
		{
			Vector2 delta = args.MoveDelta;
			if (Mathf.Abs(delta.x) > 1)
			{
				delta.x -= Mathf.Sign(delta.x) * 1;
				mDelta.x = Mathf.Clamp(delta.x, -15, 15);
			}

			if (Mathf.Abs(delta.y) > 1)
			{
				delta.y -= Mathf.Sign(delta.y) * 1;
				mDelta.y = Mathf.Clamp(delta.y, -15, 15);
			}

			ResetIdleTime();
		}
	}
}
