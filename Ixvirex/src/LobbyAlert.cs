/*
 * Shows short lobby messages and an in-app-purchase prompt from one scene singleton. Static
 * helpers reach the instance through MonoSingleton. Text messages rotate through a fixed list of
 * LobbyAlertMessage slots. The purchase prompt is registered with PopManager2 so that a back press
 * reaches OnBackClick, which hides it.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;

public class LobbyAlert : MonoSingleton<LobbyAlert>, IPopBackClickHandler {
	public dfControl IapDialog;
	public dfButton IapDialogCancelBtn;
	public dfButton IapDialogBuyBtn;

	public List<LobbyAlertMessage> Messages;
	int mIndex = 0;

	void Start() {
		// Hides the prompt first, then opens whichever purchase screen matches the current lobby
		// version.
		IapDialogBuyBtn.Click += delegate(dfControl c, dfMouseEventArgs args) {
			OnBackClick();
			if (!MonoSingleton<Lobby2>.Instance.IsLobbyV2) {
				IapManagerUGUI.OpenAfterRemoveAll();
			} else {
				MonoSingleton<Lobby2>.Instance.SysMenu2.OpenIapUI();
			}
		};
		IapDialogCancelBtn.Click += delegate(dfControl c, dfMouseEventArgs args) {
			OnBackClick();
		};
	}

	/// <summary>
	/// Only a numeric message counts as a socket error, and it is then used as the language lookup
	/// key; for example "abc" returns false and adds nothing.
	/// </summary>
	public static bool AddSocketError(string rawSocketErrorMsg) {
		int socketErrorCode = 0;
		if (int.TryParse(rawSocketErrorMsg, out socketErrorCode)) {
			LobbyAlert.AddMessage(dfGuiTools.GetLang(rawSocketErrorMsg));
			return true;
		} else {
			return false;
		}
	}

	public static void NoMoneyMessage() {
		if (MonoSingleton<Lobby2>.Instance.IsLobbyV2) {
			// Returns silently if no LobbyAlert exists in the scene, so no prompt appears.
			if (MonoSingleton<LobbyAlert>.Instance == null) return;
			MonoSingleton<LobbyAlert>.Instance.IapDialog.IsVisible = true;
			PopManager2.Register(MonoSingleton<LobbyAlert>.Instance.IapDialog, MonoSingleton<LobbyAlert>.Instance);
		} else {
			LobbyAlertUI.NoMoneyMessage();
		}
	}

	public static void AddMessage(string s) {
		MonoSingleton<LobbyAlert>.Instance.Add(s);
	}

	public bool OnBackClick() {
		IapDialog.IsVisible = false;
		PopManager2.Remove(this);
		return false;
	}

	/// <summary>
	/// Every slot moves up first, then the slot at mIndex takes the new text. With 3 slots, writes
	/// go to 0, 1, 2, 0 and so on. The list needs at least one entry.
	/// </summary>
	void Add(string s) {
		Messages.ForEach(delegate(LobbyAlertMessage m) {
			m.MoveUp();
		});
		Messages[mIndex++].SetText(s, Messages.Count-1);
		mIndex %= Messages.Count;
	}

}
