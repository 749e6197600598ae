/*
 * Adapts the assign button to paints and decals. Buy and use clicks go to the TankInfoUI of the
 * parent Lobby2, and server results for unlocking or setting a decoration refresh the button.
 * SetType must be called with the open tab's type, because both result handlers ignore every other
 * type. A successful unlock paid in Gold, for type values 5 or 6, is also reported as a
 * transaction.
 */
using UnityEngine;
using Ixvirex;

public class DecorationAssignButton : AssignButton
{
    private DecorationType mDecorationType;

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

    protected override void BuyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        // The purchase goes through the parent lobby's TankInfoUI using the shown item's id.
        GetComponentInParent<Lobby2>().TankInfoUI.BuyDecoration(mStoreItem.Id);
    }

    protected override void NormalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        // Passes true here, while DecalPaint2's preview passes false.
        GetComponentInParent<Lobby2>().TankInfoUI.SetDecoration(mDecorationType, mStoreItem.Id, true);
    }

    private void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
    {
        if (decorationType != (int)mDecorationType)
            return;

        if (success && mStoreItem != null)
        {
            // Only Gold purchases are reported; with any other money type the button is only
            // refreshed.
            if (GameDataDownloader.DecalData[itemId].GetMoneyType() == emMoneyType.Gold)
            {
                string tradeNo = string.Empty;
                switch (decorationType)
                {
                    case 5:
                        // The trade number joins the account, a category tag, the item id and the
                        // current Unix time, so repeat purchases get different numbers. Type
                        // values other than 5 and 6 are not reported.
                        tradeNo = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[迷彩]" + itemId, Utility.GetUnixTime(System.DateTime.UtcNow));
                        GoogleTracker.TransactionAction(tradeNo, "車庫", GameDataDownloader.DecalData[itemId].Price, "Gold", 0, 0);
                        GoogleTracker.TransactionItem(tradeNo, "[迷彩]編號_" + itemId + " " + Localization2.Localize(itemId), "SKU", "迷彩", System.Convert.ToDouble(GameDataDownloader.DecalData[itemId].Price), 1, "Gold");
                        break;
                    case 6:
                        tradeNo = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[徽章]" + itemId, Utility.GetUnixTime(System.DateTime.UtcNow));
                        GoogleTracker.TransactionAction(tradeNo, "車庫", GameDataDownloader.DecalData[itemId].Price, "Gold", 0, 0);
                        GoogleTracker.TransactionItem(tradeNo, "[徽章]編號_" + itemId + " " + Localization2.Localize(itemId), "SKU", "徽章", System.Convert.ToDouble(GameDataDownloader.DecalData[itemId].Price), 1, "Gold");
                        break;
                }
            }

            // Keeps the stored in-use state, since an unlock changes ownership and leaves the
            // in-use state as it was.
            Refresh(mStoreItem, mInUse);
        }
    }

    private void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
    {
        if (decorationType != (int)mDecorationType)
            return;

        if (success && mStoreItem != null)
        {
            // The button counts as in use only when the item just set is the one it shows.
            Refresh(mStoreItem, mStoreItem.Id == itemId);
        }
    }

    public void SetType(DecorationType type)
    {
        mDecorationType = type;
    }
}
