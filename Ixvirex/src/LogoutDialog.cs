/*
 * Confirms logout. Yes disconnects the network session, logs out and loads the "NewLoad" scene; No
 * or back hides the dialog.
 */
using UnityEngine;
using Ixvirex.Tank.UI.V3;

public class LogoutDialog : MonoBehaviour, IPopBackClickHandler {
	public dfControl Control;
	public dfButton YesBtn;
	public dfButton NoBtn;

	void Start() {
		YesBtn.Click += delegate(dfControl c, dfMouseEventArgs args) {
			SoundMgr.ClickSound();
			Ixvirex.Networking.NetworkManager.Instance.Disconnect();
			Ixvirex.Tank.UI.V3.Login.Logout();
			SceneMgr.LoadLevel("NewLoad");
		};
		NoBtn.Click += delegate(dfControl c, dfMouseEventArgs args) {
			OnBackClick();
		};
	}

	/// <summary>
	/// Visibility and PopManager2 registration change together, so back presses reach this dialog
	/// only while it is shown.
	/// </summary>
	public void Show(bool s) {
		Control.IsVisible = s;
		if (s) {
			PopManager2.Register(Control, this);
		}
		else {
			PopManager2.Remove(this);
		}
	}

	public bool OnBackClick() {
		SoundMgr.ClickSound();
		Show(false);
		return false;
	}

}
