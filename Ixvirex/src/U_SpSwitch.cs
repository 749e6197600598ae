/*
 * Cycles the local tank's sub weapon. Initial hooks the switch button on U_TankInput to the click
 * handler. Each click advances a wrapping index over RefTank.SubWeapons, asks the server by RPC to
 * change weapon and plays the tween. Reset lets other code set the index.
 */
using UnityEngine;
using DaikonForge.Tween.Components;

public class U_SpSwitch : UGUIContainer, I_BattleUIBase {

	public TweenComponentGroup SpTweenGroup;
	int mIndex;

	Tank mRefTank { get { return MainGame.RefTank; } }

	protected override void Awake() {
		base.Awake();
		mIndex = 0;
	}
	public void Initial() {
		UGUISingleton<U_TankInput>.Instance.SpSwitchBtn.onClick.AddListener(SpSwitchBtn_Click);
    }

    public void Reset(int index)
    {
        mIndex = index;
    }

	void SpSwitchBtn_Click(){
		if (mRefTank == null)
			return;

		// Switching is refused while the special weapon is firing, and a localized message is
		// shown.
		if (mRefTank.SpFireBehaviour.Shoting) {
			if (MonoSingleton<U_BattleMsgManager>.Instance != null) {
				U_BattleMsgManager.AddMessage(Localization2.Localize("btl019"));
			}
			return;
		}
		SubWeaponInfo2[] weaponInfoes = mRefTank.SubWeapons;
		if (weaponInfoes != null && weaponInfoes.Length > 0) {
			// The index wraps: with 3 weapons, index 2 goes to 0.
			mIndex = (mIndex + 1) % weaponInfoes.Length;

            var param = new System.Collections.Generic.Dictionary<string, object>();
            param["id"] = weaponInfoes[mIndex].Id;
            // The chosen weapon id is sent as a JSON object with the key "id".
            mRefTank.MoveNetworkView.RPC("C2S_ChangeSubWeapon", RPCMode.Server, Ixvirex.Utility.ToJson(param));

			SpTweenGroup.Play();

			// The tutorial step counts only in the new player's battle (session status 2).
			if (Client.Instance.SessionStatusCode == 2) {
				if (BeginnerInstruction.Instance != null) {
					BeginnerInstruction.Instance.OnMissionComplete(BeginnerInstruction.MissionType.ChangeSP);
				}
			}
		}
	}
}
