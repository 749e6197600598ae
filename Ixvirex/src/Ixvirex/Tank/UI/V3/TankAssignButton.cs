/*
 * Garage buy and assign button for a tank. Buying confirms first and then sends open_lock_tank,
 * while a normal click sends set_tank_designate; both commands carry the stored item's Id. Server
 * replies arrive as Client events and refresh the button. A successful unlock logs a gold purchase
 * and keeps the previous in-use flag. A designation result either sets the in-use flag for the
 * matching id or shows the socket error.
 */
using Ixvirex.Networking;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class TankAssignButton : StoreItemAssignButton
    {
        protected override void Start()
        {
            base.Start();
            Client.Instance.OnOpenLockTank += this.Instance_OnOpenLockTank;
            Client.Instance.OnSetTankDesignate += this.Instance_OnSetTankDesignate;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnOpenLockTank -= this.Instance_OnOpenLockTank;
            Client.Instance.OnSetTankDesignate -= this.Instance_OnSetTankDesignate;
        }

        protected override void BuyBtn_Click()
        {
            SoundMgr.ClickSound();
            // Only the confirming choice has an action; the other choice passes null and does
            // nothing.
            CheckBoxUI.OpenUI(string.Empty, Localization2.GetLang("inf099"), null, () =>
            {
                // The command is a name followed by a bracketed, quoted id, for example
                // open_lock_tank ["T01"].
                NetworkManager.Instance.WriteSocket(string.Format("open_lock_tank [\"{0}\"]", mStoreItem.Id));
                
            }, Localization2.GetLang("btn002"), Localization2.GetLang("btn001"), TextAnchor.MiddleCenter);
        }

        protected override void NormalBtn_Click()
        {
            SoundMgr.ClickSound();
            NetworkManager.Instance.WriteSocket(string.Format("set_tank_designate [\"{0}\"]", mStoreItem.Id));
        }

        void Instance_OnOpenLockTank(bool success, string tankId, string errMsg)
        {
            // Any successful tank unlock refreshes this button, whatever the tank id, as long as
            // an item is stored.
            if (success)
            {
                if (mStoreItem != null)
                {
                    if (mStoreItem.MoneyType == emMoneyType.Gold)
                    {
                        string transaction = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_" + tankId, Utility.GetUnixTime(DateTime.UtcNow));
                        GoogleTracker.TransactionAction(transaction, "車庫", mStoreItem.Price, "Gold", 0f, 0f);
                        GoogleTracker.TransactionItem(transaction, "[坦克]編號_" + tankId + " " + Localization2.Localize(tankId), "SKU", "坦克", mStoreItem.Price, 1L, "Gold");
                    }
                    Refresh(mStoreItem, mInUse);
                }
            }
        }

        void Instance_OnSetTankDesignate(bool success, string tankId, string errMsg)
        {
            // An inactive button ignores designation results, including failures, so no error
            // alert comes from it.
            if(!gameObject.activeInHierarchy)
            {
                return;
            }

            if (success)
            {
                if (mStoreItem != null)
                {
                    // Marks the button in use only when the designated tank is this item.
                    Refresh(mStoreItem, mStoreItem.Id == tankId);
                }
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

    }
}
