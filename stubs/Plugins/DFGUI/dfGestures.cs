// Replacement for DFGUI: dfGestureBase, dfTapGesture, dfHoldGesture, dfResizeGesture and dfDragHandle.
using UnityEngine;

/// <summary>
/// A gesture sits beside a control and hears its mouse events by name (the control signals
/// OnMouseDown, OnMouseUp and OnClick to the components on its object).
/// </summary>
public class dfGestureBase : MonoBehaviour
{
	public dfGestureState State { get; protected set; }
	public Vector2 StartPosition { get; protected set; }
	public Vector2 CurrentPosition { get; protected set; }
}

/// <summary>A click on the control (or a control inside it) is a tap.</summary>
public class dfTapGesture : dfGestureBase
{
	public event dfGestureEventHandler<dfTapGesture> TapGesture;

	void OnClick(dfControl source, dfMouseEventArgs args)
	{
		StartPosition = CurrentPosition = args.Position;
		State = dfGestureState.Ended;
		if (TapGesture != null) TapGesture(this);
	}
}

/// <summary>A press kept down for MinimumHoldTime seconds starts a hold.</summary>
public class dfHoldGesture : dfGestureBase
{
	public float MinimumHoldTime = 0.75f;
	float pressedFor = -1f;

	public event dfGestureEventHandler<dfHoldGesture> HoldGestureStart;

	void OnMouseDown(dfControl source, dfMouseEventArgs args)
	{
		StartPosition = CurrentPosition = args.Position;
		State = dfGestureState.Possible;
		pressedFor = 0f;
	}

	void OnMouseUp(dfControl source, dfMouseEventArgs args)
	{
		State = State == dfGestureState.Began ? dfGestureState.Ended : dfGestureState.Failed;
		pressedFor = -1f;
	}

	void Update()
	{
		if (State != dfGestureState.Possible || pressedFor < 0f) return;
		pressedFor += Time.deltaTime;
		if (pressedFor < MinimumHoldTime) return;
		State = dfGestureState.Began;
		if (HoldGestureStart != null) HoldGestureStart(this);
	}
}

/// <summary>A two-finger pinch; SizeDelta is how much the distance between the fingers changed.</summary>
public class dfResizeGesture : dfGestureBase
{
	public float SizeDelta { get; protected set; }
}

/// <summary>A control the player drags its parent by.</summary>
public class dfDragHandle : dfControl
{
}
