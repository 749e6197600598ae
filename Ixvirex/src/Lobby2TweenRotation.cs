/*
 * Rotates a transform between a shown and a hidden set of local Euler angles. mFactor runs from 0
 * (hidden) to 1 (shown), and Update eases toward whichever state was last requested. Show and Hide
 * push mFactor off its resting endpoint to start the motion. Visibility is never changed.
 */
using UnityEngine;

public class Lobby2TweenRotation : MonoBehaviour 
{
	public Transform			Trans;
	public dfEasingType			EasingType					= dfEasingType.QuadEaseInOut;
	public float				Speed						= 1;
	
	public bool					CurrentStateIsShow;
	public Vector3				OffsetWhenHide;
	
	private dfEasingFunctions.EasingFunction mEasingFunction;
	private Vector3				mShowPos, mHidePos;
	private float				mFactor;
	private bool				mFetched;
	
	void Start()
	{
		if (!mFetched)
			FetchPosition();
	}
	
	void FetchPosition()
	{
		mEasingFunction		= dfEasingFunctions.GetFunction(EasingType);
		mFactor				= (CurrentStateIsShow ? 1 : 0);
		// The angles are lerped per component, so an offset of (0,90,0) turns only around Y.
		mShowPos			= (CurrentStateIsShow 	? Trans.localEulerAngles 					: Trans.localEulerAngles - OffsetWhenHide);
		mHidePos			= (CurrentStateIsShow 	? Trans.localEulerAngles + OffsetWhenHide 	: Trans.localEulerAngles);
		
		mFetched 			= true;
	}
	
	void Update()
	{
		if (mFactor == 1 || mFactor == 0)
			return;
		
		// At Speed 1, a full show or hide takes about one second.
		mFactor 					= Mathf.Clamp01(mFactor + (CurrentStateIsShow ? Speed : -Speed) * Time.deltaTime);
		Trans.localEulerAngles		= Vector3.Lerp(mHidePos, mShowPos, mEasingFunction(0, 1, mFactor));
	}
	
	public void Show(bool immediate = false)
	{
		if (!mFetched)
			FetchPosition();
		
		CurrentStateIsShow = true;
		mFactor += Time.deltaTime;
		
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
			// 0.01 leaves the rotation one short step from hidden, so the next Update finishes it.
			mFactor = .01f;
		}
	}
}
