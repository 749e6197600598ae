/*
 * Moves a dfGUI control one screen height away from its recorded display position and fades it.
 * Awake records the display position and screen height, and every later method offsets from those
 * values. FadeIn brings the control in from the up offset to full opacity. FadeOut sends it the
 * same distance in the opposite direction while it fades to zero.
 */
using UnityEngine;

public class MatchUITween : MonoBehaviour
{
	public dfControl Control;
	public dfTweenVector3 TweenPos;
	public dfTweenFloat TweenOpacity;
	
	private Vector3 mDisplayPosition;
	private float mScreenHeight;
	
	public float Length { get { return TweenPos.Length; } }
	
	void Awake()
	{
		mDisplayPosition = Control.RelativePosition;
		// The manager's fixed height is the offset distance, so the control starts a full screen
		// away.
		mScreenHeight = Control.GetManager().FixedHeight;
	}
	
	void Start()
	{
		Reset();
	}
	
	public void Reset()
	{
		Control.RelativePosition = mDisplayPosition + Vector3.up * mScreenHeight;
		Control.Opacity = 0;
	}
	
	public void FadeIn()
	{
		TweenPos.StartValue = mDisplayPosition + Vector3.up * mScreenHeight;
		TweenPos.EndValue = mDisplayPosition;
		TweenPos.Play();
		
		TweenOpacity.StartValue = 0;
		TweenOpacity.EndValue = 1;
		TweenOpacity.Play();
	}
	
	public void FadeOut()
	{
		TweenPos.StartValue = mDisplayPosition;
		// The control leaves in the opposite direction from where FadeIn brings it in.
		TweenPos.EndValue = mDisplayPosition - Vector3.up * mScreenHeight;
		TweenPos.Play();
		
		TweenOpacity.StartValue = 1;
		TweenOpacity.EndValue = 0;
		TweenOpacity.Play();
	}
}
