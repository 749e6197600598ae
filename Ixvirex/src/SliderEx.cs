/*
 * Adds a pointer-up reaction to a Slider, selected by SliderUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class SliderEx : UnityEngine.UI.Slider, IPointerUpHandler 
{
	public enum SliderUIName
	{
		Music,
		Sound,
		EQ,
	}

	public SliderUIName SliderUI;

	#region IPointerUpHandler implementation
	/// <summary>
	/// Only the Sound slider plays the click sound when released; the other cases do nothing.
	/// </summary>
	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
        switch (SliderUI)
        {
            case SliderUIName.Music:
                break;
            case SliderUIName.Sound:
                SoundMgr.ClickSound();
                break;
            case SliderUIName.EQ:
                break;
        }
	}
	#endregion
}
