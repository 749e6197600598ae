/*
 * Replays a label's fade and move tweens, then disables the component when the float tween
 * completes.
 */
using UnityEngine;

public class MyMsgLabel : MonoBehaviour {

	public dfLabel DFLabel;
	public string Msg;
	public dfTweenFloat DFTweenFloat;
	public dfTweenVector3 DFTweenPos;

	public void Run(){
		this.enabled = true;

		DFTweenFloat.TweenCompleted += TweenCompleted;
		DFTweenFloat.Reset ();
		DFTweenFloat.Play ();

		DFTweenPos.Reset ();
		DFTweenPos.Play ();
	}

	private void TweenCompleted (dfTweenPlayableBase sender)
	{
		// This undoes the += in Run, so each run removes its own completion handler.
		DFTweenFloat.TweenCompleted -= TweenCompleted;
		this.enabled = false;
	}
}
