/*
 * Cycles the local tank's selected sub-weapon when the switch button is clicked, asks the server
 * to change it and plays the switch tween. mIndex holds the current slot and can be set from
 * outside through Reset.
 */
using UnityEngine;
using Ixvirex;
using System.Collections.Generic;

public class SpSwitch : MonoBehaviour {
    public dfTweenGroup SpTweenGroup;
    private int mIndex;

    Tank mRefTank { get { return MainGame.RefTank; } }

    private void Awake() {
        mIndex = 0;
    }

    private void OnDestory() {
    }

    public void Reset(int index) {
        mIndex = index;
    }

    private void SpSwitchBtn_Click(dfControl control, dfMouseEventArgs mouseEvent) {
        if (mRefTank == null) {
            return;
        }

        // Switching is blocked while a special weapon is firing. A message is shown only if the
        // battle UI exists.
        if (mRefTank.SpFireBehaviour.Shoting) {
            if (MonoSingleton<BattleUIMsg>.Instance != null) {
                BattleUIMsg.AddMessage(dfGuiTools.GetLang("btl019"));
            }
            return;
        }

        SubWeaponInfo2[] wArray = mRefTank.SubWeapons;
        if (wArray != null && wArray.Length > 0) {
            // The index wraps, so with 3 weapons, slot 2 goes to slot 0.
            mIndex = (mIndex + 1) % wArray.Length;
            Dictionary<string, object> dicVal = new Dictionary<string, object>();
            dicVal["id"] = wArray[mIndex].Id;
            // Only the server is told. The local tank's weapons are not changed here.
            mRefTank.MoveNetworkView.RPC("C2S_ChangeSubWeapon", RPCMode.Server, Ixvirex.Utility.ToJson(dicVal));

            SpTweenGroup.Play();
            if (Client.Instance.SessionStatusCode == (int)TrainingMode.Tutorial && BeginnerInstruction.Instance != null) {
                BeginnerInstruction.Instance.OnMissionComplete(BeginnerInstruction.MissionType.ChangeSP);
            }
        }
    }
}
