/*
 * Rating prompt opened by PopManager: each of the three buttons plays a click, records the choice
 * on a new RatingRule and then closes.
 */
using UnityEngine;

public class RatingUI : MonoBehaviour {
    public UIButton m_NoBtn;
    public UIButton m_RightNowBtn;
    public UIButton m_LaterBtn;

	private Ixvirex.RatingRule.RatingRule mData;

	void Awake()
	{
		mData = new Ixvirex.RatingRule.RatingRule();
        UIEventListener.Get(m_NoBtn.gameObject).onClick += vOnNoClicked;
        UIEventListener.Get(m_RightNowBtn.gameObject).onClick += vOnRightNowClicked;
        UIEventListener.Get(m_LaterBtn.gameObject).onClick += vLaterClicked;
	}

	void OnDestroy()
	{
		mData = null;
	}

	/// <summary>
	/// Destroys the window, then tells PopManager to move on to the next queued pop-up.
	/// </summary>
	void vClose()
	{
		Destroy(this.gameObject);
		PopManager.ClosePopUI();
	}

	void vOnRightNowClicked(GameObject go)
	{
		SoundEffectManager.ClickSound();
		Platform.showAppPage();
		mData.Over();
		vClose();
	}

	void vLaterClicked(GameObject go)
	{
		SoundEffectManager.ClickSound();
		mData.Later();
		vClose();
	}

	void vOnNoClicked(GameObject go)
	{
		SoundEffectManager.ClickSound();
		mData.Over();
		vClose();
	}
}
