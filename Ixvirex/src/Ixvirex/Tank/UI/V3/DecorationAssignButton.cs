/*
 * Buy/apply button for the selected decoration. It reacts to server unlock and set results only
 * for its own type. A buy asks TankInfoUI to purchase, and a normal click asks it to set the
 * decoration on the tank. A successful gold unlock is also reported to the tracker as a
 * transaction.
 */
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
	public class DecorationAssignButton : StoreItemAssignButton
	{
		/// <summary>
		/// Set by DecalPaint.Open on each tab change; event replies for the other type are ignored.
		/// </summary>
		DecorationType mDecorationType;

		protected override void Start()
		{
			base.Start();
			Client.Instance.OnOpenLockDecoration += Instance_OnOpenLockDecoration;
			Client.Instance.OnSetDecoration += Instance_OnSetDecoration;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Client.Instance.OnOpenLockDecoration -= Instance_OnOpenLockDecoration;
			Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
		}

		#region implement abstract functions
		protected override void BuyBtn_Click()
		{
			SoundMgr.ClickSound();
			TankInfoUI.Instance.BuyDecoration(mStoreItem.Id);
		}

		protected override void NormalBtn_Click()
		{
			SoundMgr.ClickSound();
			// Passes true, where selection previews in DecalPaint pass false.
			TankInfoUI.Instance.SetDecoration(mDecorationType, mStoreItem.Id, true);
		}
		#endregion implement abstract functions

		void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
		{
			if (decorationType != (int)mDecorationType)
			{
				return;
			}

			if (success == true && mStoreItem != null)
			{
                # region [增加金塗裝 & 徽章 玩家購買記錄]
                // itemId must be a key in DecalData, or the indexer throws. Only gold-priced items
                // are recorded.
                if (GameDataDownloader.DecalData[itemId].GetMoneyType() == emMoneyType.Gold)
                {
                    string actionID = string.Empty;
                    switch (decorationType)
                    {
                        case 5:
                            // The action id joins the account, a type label and the item id, then
                            // an underscore and the current UTC Unix time, so repeat purchases get
                            // distinct ids.
                            actionID = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[迷彩]" + itemId, System.DateTime.UtcNow.GetUnixTime());

                            // GoogleTracker
                            GoogleTracker.TransactionAction(actionID, "車庫", GameDataDownloader.DecalData[itemId].Price, "Gold", 0, 0);
                            GoogleTracker.TransactionItem(actionID, "[迷彩]編號_" + itemId + " " + itemId.Localize(), "SKU", "迷彩", System.Convert.ToDouble(GameDataDownloader.DecalData[itemId].Price), 1, "Gold");
                            break;
                        case 6:
                            actionID = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[徽章]" + itemId, System.DateTime.UtcNow.GetUnixTime());

                            // GoogleTracker
                            GoogleTracker.TransactionAction(actionID, "車庫", GameDataDownloader.DecalData[itemId].Price, "Gold", 0, 0);
                            GoogleTracker.TransactionItem(actionID, "[徽章]編號_" + itemId + " " + itemId.Localize(), "SKU", "徽章", System.Convert.ToDouble(GameDataDownloader.DecalData[itemId].Price), 1, "Gold");
                            break;
                   }
                }
                #endregion

				// Refreshes the button with its current in-use flag kept unchanged.
				Refresh(mStoreItem, mInUse);
			}
		}

		void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
		{
			if (decorationType != (int)mDecorationType)
			{
				return;
			}
			
			if (success == true && mStoreItem != null)
			{
				// The button counts as in use only if its item is the one just set.
				Refresh(mStoreItem, mStoreItem.Id == itemId);

				TankInfoUI.Instance.PreviewDecoration((DecorationType)decorationType, itemId);
			}
		}

		public void SetType(DecorationType type)
		{
			mDecorationType = type;
		}
	}
}
