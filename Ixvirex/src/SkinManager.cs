/*
 * Shows one button per skin of the current tank and refreshes them when the tank is unlocked (a
 * Client event subscribed in Start and removed in OnDestroy) or a decoration is unlocked or set.
 * Refresh stores tankInfo in mTankInfo for those callbacks to reuse.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
public class SkinManager : DecorationManager {
	public List<SkinButton> Buttons;
	public override DecorationType Type { get { return DecorationType.Skin; } }
	protected override void Start () {
		base.Start ();

		Client.Instance.OnOpenLockTank += Instance_OnOpenLockTank;
	}

	protected override void OnDestroy () {
		base.OnDestroy ();
		
		Client.Instance.OnOpenLockTank -= Instance_OnOpenLockTank;
	} 
	
	void Instance_OnOpenLockTank (bool success, string tankId, string errMsg) {
		// The event can fire before any Refresh has stored a tank.
		if (mTankInfo != null)
			Refresh (mTankInfo);
	}
	public override void OnOpenLockDecoration (string itemId) {
		Refresh (mTankInfo);
	}
	
	public override void OnSetDecoration (string itemId) {
		Refresh (mTankInfo);
	}
	public void Refresh (ClientTankInfo tankInfo) {
		Control.IsVisible = true;

		int level = Client.Instance.SessionInfo.Level;
		// The VIP level passed to the buttons is fixed at 1.
		int vip = 1;
		int cash = Client.Instance.SessionInfo.Cash;
		int gMoney = Client.Instance.SessionInfo.GMoney;

		mTankInfo = tankInfo;

		for (int i = 0; i < Buttons.Count; i++) {
			// A tank with zero or one skin hides every button, and buttons past the skin count are
			// hidden.
			if (tankInfo.AllSkins.Count > 1 && i < tankInfo.AllSkins.Count) {
				Buttons[i].Refresh (tankInfo, tankInfo.AllSkins[i], dfGuiTools.GetLang (tankInfo.AllSkins[i]), level, vip, cash, gMoney);
			}else {
				Buttons[i].Control.IsVisible = false;
			}
		}
	}
}
