/*
 * Orbit camera driven by uGUI drag events and touch input. It targets the reborn object and is
 * deactivated in Awake until something enables it. One-finger drags set the orbit delta, and
 * two-finger pinches change the field of view through SetFov.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.EventSystems;

public class UGuiCamOrbit : CamOrbit, IDragHandler
{
	public static UGuiCamOrbit Instance;

	protected override Transform TargetTs { get { return Reborn.Instance.RebornGO.transform; } }

	void Awake()
	{
		Instance = this;
		gameObject.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	/// <summary>
	/// Two-finger drags are ignored so a pinch does not also rotate. Each axis has a 1 pixel dead
	/// zone and is then clamped. For example, 20 becomes 19 and then 15, while 0.8 leaves mDelta
	/// unchanged.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (Input.touchCount == 2) return;

		Vector2 delta = eventData.delta;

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

	protected override void Update()
	{
		base.Update();
		if (!mIsInitial) return;

		if (Input.touchCount == 2)
		{
			Touch touch = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);

			Vector2 touchPrevPos = touch.position - touch.deltaPosition;
			Vector2 touch2PrevPos = touch2.position - touch2.deltaPosition;

			float preDist = (touchPrevPos - touch2PrevPos).magnitude;
			float currentDist = (touch.position - touch2.position).magnitude;

			// Spreading the fingers gives a positive delta, and pinching gives a negative one.
			float delta = currentDist - preDist;
			SetFov(delta);
		}
		mIsResizing = Input.touchCount == 2;
		mTouching = Input.touchCount > 0;
	}
}
