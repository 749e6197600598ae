/*
 * Shows a label at a height set by padding steps and restarts its tween; the label hides when the
 * tween completes.
 */
using UnityEngine;

public class LobbyAlertMessage : MonoBehaviour 
{
	public dfLabel Label;
	public dfTweenFloat Tween;
	public float Padding = 40;
	
	void Start()
	{
		Tween.TweenCompleted += (
			dfTweenPlayableBase tween) => { Label.IsVisible = false;};
	}
	
	public void MoveUp()
	{
		Label.RelativePosition -= Vector3.up * Padding;
	}

	public void SetText(string s, int heightMultiplier)
	{
		Label.Text = s;
		// The height is Padding times the multiplier, for example 40 × 2 = 80, while x is kept.
		Label.RelativePosition = new Vector3(Label.RelativePosition.x, Padding * heightMultiplier, 0);
		Label.IsVisible = true;
		
		Tween.Reset();
		Tween.Play();
	}
}
