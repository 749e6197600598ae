/*
 * Pop-up whose Continue button sets ShopUI's mode back to Content.
 */
using UnityEngine;

public class ShopPopComplete : MonoBehaviour {
	
	public UIButton m_ContinueButton;
	
	void Awake(){
		UIEventListener.Get(m_ContinueButton.gameObject).onClick += onContinueClick;
	}
	
	void OnDestroy(){
		// Removes the handler that Awake added.
		UIEventListener.Get(m_ContinueButton.gameObject).onClick -= onContinueClick;
	}
	
	void onContinueClick(GameObject go){
		ShopUI.Instance.Mode = ShopUI.PageMode.Content;
		
	}
}
