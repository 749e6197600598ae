/*
 * One-button modal: Show makes the panel visible and enabled, and the button handler hides it
 * again and then calls OnButtonClicked if one is attached.
 */
using UnityEngine;
using System;

public class Warning : MonoBehaviour {
	[SerializeField]
	private dfPanel mPanel;
	[SerializeField]
	private dfLabel mTitleLabel;
	[SerializeField]
	private dfLabel mMessageLabel;
	[SerializeField]
	private dfButton mButton;


    public Action OnButtonClicked;
	
	public void Show(){
		mPanel.IsVisible = true;
		mPanel.IsEnabled = true;
	}

	public void Button_OnClicked(){
		// The panel is hidden before the callback runs, so the callback can call Show to reopen
		// it.
		mPanel.IsVisible = false;
		mPanel.IsEnabled = false;

        if (OnButtonClicked != null)
            OnButtonClicked();
	}


}
