/*
 * Horizontal swipe pager that moves m_ContentTs with the pointer's horizontal motion. On release
 * it eases the content by the chosen panel's offset from m_RTS's local x origin. Drags and clicks
 * on m_MiddleRTS set Index and animate through one RunTween coroutine, while SetIndex jumps there
 * once the frame ends. The Index setter raises OnIndexChanged only when the value actually
 * changes. While TeachManager.Guideing is true, every pointer handler returns at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Ixvirex.Tank.UI.V3;

/// <summary>
/// 滑面板
/// </summary>
public class DragPanel : MonoBehaviour, IEventSystemHandler, IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	//滑動長度必須大於20才會換另一個頁面
	private const float DELTA_MAX = 20f;

    private float AnchorPosX
    {
        get
        {
            return m_ContentTs.anchoredPosition.x;
        }

        set
        {
            m_ContentTs.anchoredPosition = TweenTools.SetVector3(m_ContentTs.anchoredPosition, 0, value);
        }
    }

	private int mIndex = 0;
    public int Index
    {
        get
        {
            return mIndex;
        }

        private set
        {
            if (mIndex != value)
            {
                mIndex = value;
                NoticeIndexChanged();
            }
        }
    }

    [SerializeField]
    private RectTransform m_RTS = null;
    [SerializeField]
    private RectTransform m_MiddleRTS = null;
	[SerializeField]
	private RectTransform[] m_Panels = null;
	[SerializeField]
	private RectTransform m_ContentTs = null;


    public event UnityAction<int> OnIndexChanged;


    Coroutine mTweenCoroutine = null;


    public void OnBeginDrag( PointerEventData eventData )
    {
		if(TeachManager.Guideing == true)
			return;
		
        // Stopping the tween keeps the coroutine from pulling the content back while the finger
        // moves it.
        StopTween();
    }

	//滑動時會移動
    public void OnDrag( PointerEventData eventData )
    {
		if(TeachManager.Guideing == true)
			return;
		Vector2 vp = m_ContentTs.anchoredPosition;
		vp.x += eventData.delta.x;
		m_ContentTs.anchoredPosition = vp;
    }

	//結束滑動會進行位置計算
    public void OnEndDrag( PointerEventData eventData )
    {
		if(TeachManager.Guideing == true)
			return;
		DragSwitchTweenTo(eventData.delta.x);
    }
    

    public void OnPointerClick( PointerEventData eventData )
    {
		if(TeachManager.Guideing == true)
			return;
		// Skips a click delivered while the pointer was dragging.
		if(eventData.dragging == true) 
			return;

        if (eventData.rawPointerPress.Equals(m_MiddleRTS.gameObject))
        {
            ClickSwitchTweenTo();
        }
    }
    
    private void ClickSwitchTweenTo()
    {
        // Toggles between the first two pages: 0 gives (0+3)%2 = 1, and 1 gives 4%2 = 0.
        Index = ((Index + 1) + 2) % 2;
        TweenTo();
    }

	//拖曳換圖
	private void DragSwitchTweenTo( float delta )
	{
		// At drag end, eventData.delta is only the last frame's movement, so a quick flick decides
		// rather than total distance. A positive delta (moving right) lowers the index, so Index 2
		// with delta 35 becomes 1. The clamp keeps the result within 0 to m_Panels.Length - 1.
		int sign = Math.Sign(delta);
		//若距離超過20f  index會依滑動方向增減  否則會設定離中心最近的圖的index
		Index = Mathf.Abs(delta) > DELTA_MAX ? Mathf.Clamp(Index - sign, 0, m_Panels.Length - 1) : GetNearestIndex();
		TweenTo();
	}

	//外部設定index移動圖
	public void SetIndex( int index )
	{
		Index = index; 
		StartCoroutine(DelayMoveTo());
	}

	//移動圖
	IEnumerator DelayMoveTo()
	{
		// Waits until the current frame has finished before reading panel positions, then moves
		// with no animation.
		yield return new WaitForEndOfFrame();
		MoveTo();
	}

	//移動圖
	private void MoveTo()
	{
		//index圖的位置
		float diffX = m_RTS.InverseTransformPoint(m_Panels[mIndex].position).x;

		AnchorPosX = m_ContentTs.anchoredPosition.x - diffX;
	}

	//開始移動圖
    private void TweenTo()
    {
        StopTween();
        mTweenCoroutine = StartCoroutine(RunTween());
    }

    private void StopTween()
    {
        if (mTweenCoroutine != null)
        {
            StopCoroutine(mTweenCoroutine);
            mTweenCoroutine = null;
        }
    }

    private IEnumerator RunTween()
    {
        // The target is fixed once at the start. Each frame closes 20% of the remaining gap, so a
        // 100-unit gap goes 100, 80, 64 and drops under 0.1 after 31 frames, then snaps exactly
        // onto dest.
        float diffX = m_RTS.InverseTransformPoint(m_Panels[mIndex].position).x;
        float dest = m_ContentTs.anchoredPosition.x - diffX;
        while (Mathf.Abs(AnchorPosX - dest) > .1f)
        {
            AnchorPosX = Mathf.Lerp(AnchorPosX, dest, .2f);
            yield return null;
        }
        AnchorPosX = dest;
    }

	//獲得圖離中心最近物件的index
	private int GetNearestIndex()
	{
		// Collects each panel's absolute horizontal distance from m_RTS's local origin and returns
		// the index that Math3dUtility.FindIndex picks from that list.
		List<float> diffs = new List<float>();
		for (int i = 0; i < m_Panels.Length; i++)
		{
			diffs.Add(Mathf.Abs(m_RTS.InverseTransformPoint(m_Panels[i].position).x));
		}

		return Math3dUtility.FindIndex(diffs);
	}

    private void NoticeIndexChanged()
    {
        if (OnIndexChanged != null)
        {
            OnIndexChanged(mIndex);
        }
    }
}
