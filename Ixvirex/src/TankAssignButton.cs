/*
 * Specializes AssignButton for tanks. The buy button asks the server, after confirmation, to
 * unlock mStoreItem, and the normal button asks to make it the designated tank. Server replies
 * arrive through Client events subscribed in Start and removed in OnDestroy, after the base
 * class's own setup and teardown. A successful unlock reports gold purchases to the tracker and
 * refreshes the button with its current in-use state.
 */
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.Tank;
using System;

public class TankAssignButton : AssignButton
{
    protected override void Start()
    {
        base.Start();
        Client.Instance.OnOpenLockTank += Client_OnOpenLockTank;
        Client.Instance.OnSetTankDesignate += Client_OnSetTankDesignate;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnOpenLockTank -= Client_OnOpenLockTank;
        Client.Instance.OnSetTankDesignate -= Client_OnSetTankDesignate;
    }

    protected override void BuyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        // The request is sent only if the player confirms, since the cancel action is null.
        CheckBoxUI.OpenCheckBox(string.Empty, dfGuiTools.GetLang("inf099"), () =>
        {
            NetworkManager.Instance.WriteSocket(string.Format("open_lock_tank [\"{0}\"]", mStoreItem.Id));
        }, null);
    }

    protected override void NormalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        NetworkManager.Instance.WriteSocket(string.Format("set_tank_designate [\"{0}\"]", mStoreItem.Id));
    }

    void Client_OnOpenLockTank(bool success, string tankId, string errMsg)
    {
        if (success)
        {
            if (mStoreItem != null)
            {
                if (mStoreItem.MoneyType == emMoneyType.Gold)
                {
                    // The transaction id combines account, tank id and current Unix time.
                    var transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_" + tankId, Utility.GetUnixTime(DateTime.UtcNow));

                    GoogleTracker.TransactionAction(transactionId, "車庫", mStoreItem.Price, "Gold", 0, 0);
                    GoogleTracker.TransactionItem(transactionId, "[坦克]編號_" + tankId + " " + Localization2.Localize(tankId), "SKU", "坦克", mStoreItem.Price, 1, "Gold");
                }

                // Refresh re-reads mStoreItem while keeping the unchanged in-use flag.
                Refresh(mStoreItem, mInUse);
            }
        }
    }

    /// <summary>
    /// Hidden buttons ignore the reply, errors included. On success the button counts as in use
    /// only if it holds the designated tank, and failures go to LobbyAlert.
    /// </summary>
    void Client_OnSetTankDesignate(bool success, string tankId, string errMsg)
    {
        if (!Control.IsVisible)
        {
            return;
        }

        if (success)
        {
            if (mStoreItem != null)
            {
                Refresh(mStoreItem, mStoreItem.Id == tankId);
            }
        }
        else
        {
            LobbyAlert.AddSocketError(errMsg);
        }
    }

}
