/*
 * Slides a dfGUI control between a shown and a hidden position. mFactor runs from 0 (hidden) to 1
 * (shown), and the position is eased between the two. Show and Hide nudge mFactor away from the
 * endpoint it rests on so that Update starts moving. When a hide finishes, the control can be made
 * invisible.
 */
using UnityEngine;

public class Lobby2TweenPosition : MonoBehaviour 
{
	public dfControl	Control;
	public dfEasingType	EasingType					= dfEasingType.QuadEaseInOut;
	public float		Speed						= 2;
	
	public bool			CurrentStateIsShow;
	public Vector3		OffsetWhenHide;
	
	public bool			HideControlWhenTweenHideComplete			= true;
	private dfEasingFunctions.EasingFunction mEasingFunction;
	private Vector3		mShowPos, mHidePos;
	private float		mFactor;
	private bool		mFetched;
	
	void Start()
	{
		if (!mFetched)
			FetchPosition();
	}
	
	void FetchPosition()
	{
		mEasingFunction		= dfEasingFunctions.GetFunction(EasingType);
		mFactor				= (CurrentStateIsShow ? 1 : 0);
		// Whichever state the control starts in takes its current position; the other end is
		// offset from it. Shown at (100,0) with an offset of (0,50) makes the hidden position
		// (100,50).
		mShowPos			= (CurrentStateIsShow 	? Control.RelativePosition 					: Control.RelativePosition - OffsetWhenHide);
		mHidePos			= (CurrentStateIsShow 	? Control.RelativePosition + OffsetWhenHide : Control.RelativePosition);
		
		mFetched 			= true;
	}
	
	void Update()
	{
		// An exact 0 or 1 is the resting state, so nothing moves until Show or Hide shifts mFactor
		// off it.
		if (mFactor == 1 || mFactor == 0)
			return;
		
		mFactor 					= Mathf.Clamp01(mFactor + (CurrentStateIsShow ? Speed : -Speed) * Time.deltaTime);
		Control.RelativePosition	= Vector3.Lerp(mHidePos, mShowPos, mEasingFunction(0, 1, mFactor));
		
		if (mFactor == 0 && HideControlWhenTweenHideComplete)
			Control.IsVisible = false;
	}
	
	public void Show(bool immediate = false)
	{
		if (!mFetched)
			FetchPosition();
		
		CurrentStateIsShow		= true;
		// Moves mFactor off 0 so Update starts; an immediate show sets 0.99, so the clamp finishes
		// it within about one frame.
		mFactor 				+= Time.deltaTime;
		Control.IsVisible		= true;
		
		if (immediate)
		{
			mFactor	= .99f;
		}
	}
	
	public void Hide(bool immediate = false)
	{		
		if (!mFetched)
			FetchPosition();
		
		CurrentStateIsShow = false;
		mFactor -= Time.deltaTime;
		
		if (immediate)
		{
			mFactor = .01f;
		}
	}
}
