// Replacement for EasyTouch: EasyTouch and Gesture, the touch-gesture switch and events (the stand-in has no touch screen, so no swipe is raised).
using UnityEngine;

public class Gesture
{
	public Vector2 position;
}

public class EasyTouch : MonoBehaviour
{
	public delegate void EasyTouchIsReadyHandler();
	public delegate void SwipeHandler(Gesture gesture);

	public static EasyTouch instance;
	public static event EasyTouchIsReadyHandler On_EasyTouchIsReady;
	public static event SwipeHandler On_SwipeStart;
	public static event SwipeHandler On_Swipe;

	private static bool touchEnabled = true;

	public static bool GetEnabled() { return touchEnabled; }
	public static void SetEnabled(bool enable) { touchEnabled = enable; }
	public static void SetIsReservedArea(bool enable) { }
	public static void SetEnable2FingersGesture(bool enable) { }

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		if (On_EasyTouchIsReady != null)
			On_EasyTouchIsReady();
	}
}
