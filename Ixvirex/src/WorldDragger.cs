/*
 * Turns single-finger swipes from EasyTouch into a normalized pan position. The swipe handlers are
 * attached only once EasyTouch reports it is ready. Each swipe adds a scaled delta to horizontal
 * and vertical offsets that are clamped to ranges derived from the screen size, and WorldDragged
 * receives one minus each offset's fraction of its range.
 */
using UnityEngine;
using System;

/// <summary>
/// 拖曳世界
/// </summary>
[AddComponentMenu("Tactics/Map/WorldDragger")]
public class WorldDragger : MonoBehaviour
{
    private const float WORLD_DRAG_SPEED = 20.0f;

    public System.Action<Vector2> WorldDragged;

    /// <summary>
    /// Reads and writes EasyTouch's global enabled state rather than a flag of its own.
    /// </summary>
    public bool AllowDrag
    {
        get
        {
            return EasyTouch.GetEnabled();
        }
        set
        {
            EasyTouch.SetEnabled(value);
        }
    }

    private void Awake()
    {
        EasyTouch.On_EasyTouchIsReady += EasyTouch_OnReady;

        // The ranges are fixed from the screen size at Awake, for example 1920 by 360 for a
        // 1280x720 screen, and the drag starts at the midpoint of each.
        mMaxHorizontalDrag = Screen.width * 1.5f;
        mMaxVerticalDrag = Screen.height * 0.5f;
        mNowHorizontalDrag = mMaxHorizontalDrag * 0.5f;
        mNowVerticalDrag = mMaxVerticalDrag * 0.5f;
    }

    private void OnDestroy()
    {
        EasyTouch.On_EasyTouchIsReady -= EasyTouch_OnReady;
        EasyTouch.On_SwipeStart -= World_OnSwipeStart;
        EasyTouch.On_Swipe -= World_OnSwipe;
    }

    private void EasyTouch_OnReady()
    {
        EasyTouch.SetIsReservedArea(false);
        EasyTouch.SetEnable2FingersGesture(false);

        EasyTouch.On_SwipeStart += World_OnSwipeStart;
        EasyTouch.On_Swipe += World_OnSwipe;
    }

    private void World_OnSwipeStart(Gesture g)
    {
        mLastPosition = g.position;
    }

    private void World_OnSwipe(Gesture g)
    {
        // The delta scales with frame time as well as finger movement: a 10-pixel move at 60 fps
        // gives about 10 × 0.0167 × 20 = 3.3.
        mDelta = (g.position - mLastPosition) * Time.unscaledDeltaTime * WORLD_DRAG_SPEED;
        mLastPosition = g.position;

        mNowHorizontalDrag = Mathf.Clamp(mNowHorizontalDrag + mDelta.x, 0, mMaxHorizontalDrag);
        mNowVerticalDrag = Mathf.Clamp(mNowVerticalDrag + mDelta.y, 0, mMaxVerticalDrag);

        if (WorldDragged != null)
        {
            // Reported inverted, so dragging right lowers x toward 0. At the start, both
            // components are 0.5.
            WorldDragged(new Vector2(1.0f - mNowHorizontalDrag / mMaxHorizontalDrag, 1.0f - mNowVerticalDrag / mMaxVerticalDrag));
        }
    }

    private float mMaxHorizontalDrag;
    private float mMaxVerticalDrag;
    private float mNowHorizontalDrag;
    private float mNowVerticalDrag;
    private Vector2 mLastPosition;
    private Vector2 mDelta;
}
