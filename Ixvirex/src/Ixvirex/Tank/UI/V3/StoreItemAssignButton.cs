/*
 * Action area for one store item that switches between in-use, equip, buy, locked and not-for-sale
 * states. Refresh stores the item and the in-use flag, then picks the visible controls from
 * ownership, unlock level and affordability, and fills in price, currency icon and discount
 * countdown for the buy or lock button. A client money-update event re-runs Refresh with the
 * stored item while the root is active, so affordability follows the player's balance. Subclasses
 * supply the equip and buy actions.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{

    public abstract class StoreItemAssignButton : MonoBehaviour
    {

        private const string GOLD_COIN_SPRITE = "lobby_goldcoin";
        private const string TANK_COIN_SPRITE = "lobby_Tcoin";

        public GameObject RootGameObject;
        public UGUISpriteScriptable Atlas;
        public Button NormalBtn;
        public Button InUseBtn;
        public Button LockBtn;
        public Text LockLabel;
        public Image LockMoneyIcon;
        public Image LockCostLineThrough;
        public Text LockDiscountCostLabel;
        public CountdownText LockDiscountCountdown;
        public Button BuyBtn;
        public Text BuyCostLabel;
        public Image BuyMoneyIcon;
        public Image BuyCostLineThrough;
        public Text BuyDiscountCostLabel;
        public CountdownText BuyDiscountCountdown;
        public Text NotForSellLabel;

        /// <summary>
        /// Last item passed to Refresh; it is null until the first Refresh, which is why the money
        /// handler checks it.
        /// </summary>
        protected StoreItem mStoreItem;
        protected bool mInUse;

        protected StoreItemAssignButton() { }

        protected virtual void Start()
        {
            NormalBtn.onClick.AddListener(NormalBtn_Click);
            BuyBtn.onClick.AddListener(BuyBtn_Click);
            LockBtn.onClick.AddListener(LockBtn_Click);
            Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
        }

        protected virtual void OnDestroy()
        {
            Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
        }

        private void Instance_OnUpdateMoney()
        {
            // Skipped while hidden or before the first Refresh; the short Refresh overload reads
            // the current session level and balances.
            if (RootGameObject.activeInHierarchy && mStoreItem != null)
            {
                Refresh(mStoreItem, mInUse);
            }
        }

        protected abstract void NormalBtn_Click();
        protected abstract void BuyBtn_Click();
        protected virtual void LockBtn_Click()
        {
            SoundMgr.ClickSound();
            // Only an item whose level requirement is met but whose price is not affordable shows
            // the no-money alert; clicking a level-locked item only plays the sound.
            if (mStoreItem.IsUnlock(Client.Instance.SessionInfo.Level, 1) &&
                !mStoreItem.Affordable(Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney))
            {
                LobbyAlertUI.NoMoneyMessage();
            }
        }

        public void Refresh(StoreItem storeItem, bool inUse)
        {
            // Takes level, cash and gMoney from the session, and chart is always 1 here.
            Refresh(storeItem, inUse, Client.Instance.SessionInfo.Level, 1, Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney);
        }

        public void Refresh(StoreItem storeItem, bool inUse, int level, int chart, int cash, int gMoney)
        {
            RootGameObject.SetActive(true);

            this.mStoreItem = storeItem;
            this.mInUse = inUse;

            // An owned item shows exactly one of InUseBtn or NormalBtn; an unowned item shows
            // neither.
            Utility.SetActive(InUseBtn, storeItem.Owned && inUse);
            Utility.SetActive(NormalBtn, storeItem.Owned && !inUse);

            bool levelEnough = storeItem.IsUnlock(level, chart);
            bool moneyEnough = storeItem.Affordable(cash, gMoney);
            // For an unowned item exactly one of the two is true: lock when either the level or
            // the money check fails, buy when both pass. For example, level met but cash short
            // gives the lock button with the price shown.
            bool showLockBtn = !storeItem.Owned && (!levelEnough || !moneyEnough);
            bool showNormalBtn = !storeItem.Owned && levelEnough && moneyEnough;

            Utility.SetActive(LockBtn, showLockBtn);
            Utility.SetActive(BuyBtn, showNormalBtn);

            // An unowned item with Store equal to 2 overrides everything above: all buttons are
            // hidden, a localized text keyed by the item id is shown, and the early return skips
            // price filling.
            if (storeItem.Store == 2 && !storeItem.Owned)
            {
                Utility.SetActive(NotForSellLabel, true);
                NotForSellLabel.text = dfGuiTools.GetLang(storeItem.Id + "i2");
                Utility.SetActive(InUseBtn, false);
                Utility.SetActive(NormalBtn, false);
                Utility.SetActive(LockBtn, false);
                Utility.SetActive(BuyBtn, false);
                return;
            }
            Utility.SetActive(NotForSellLabel, false);
            // Fills the buy button with the list price and currency icon. With a discount, it also
            // shows the line-through, the discount price and a countdown to FinishTime.
            if (showNormalBtn || BuyBtn.gameObject.activeInHierarchy)
            {
                BuyCostLabel.text = storeItem.Price.ToString("N0");
                BuyMoneyIcon.sprite = Atlas.GetSpritePNG(storeItem.MoneyType == emMoneyType.Gold ? GOLD_COIN_SPRITE : TANK_COIN_SPRITE);
                if (storeItem.DiscountInfo != null)
                {
                    Utility.SetActive(BuyCostLineThrough, true);
                    BuyDiscountCostLabel.text = storeItem.DiscountInfo.DiscountPrice.ToString("N0");
                    BuyDiscountCountdown.Countdown(storeItem.DiscountInfo.FinishTime);
                }
                else
                {
                    Utility.SetActive(BuyCostLineThrough, false);
                }
            }
            if (showLockBtn)
            {
                // The level reason comes first: an item short on both level and money shows the
                // level requirement, not the price.
                if (!levelEnough)
                {
                    Utility.SetActive(LockCostLineThrough, false);
                    switch (storeItem.UnlockType)
                    {
                        case emUnlockType.Level:
                            // For a level unlock, the label puts UnlockVariable into a localized
                            // template and hides the currency icon.
                            LockLabel.text = string.Format(dfGuiTools.GetLang("btn004"), storeItem.UnlockVariable);
                            Utility.SetActive(LockMoneyIcon, false);
                            break;
                        case emUnlockType.Chart:
                            break;
                        default:
                            break;
                    }
                }
                else if (!moneyEnough)
                {
                    LockLabel.text = storeItem.Price.ToString("N0");
                    Utility.SetActive(LockMoneyIcon, true);
                    LockMoneyIcon.sprite = Atlas.GetSpritePNG(storeItem.MoneyType == emMoneyType.Gold ? GOLD_COIN_SPRITE : TANK_COIN_SPRITE);
                    if (storeItem.DiscountInfo != null)
                    {
                        Utility.SetActive(LockCostLineThrough, true);
                        LockDiscountCostLabel.text = storeItem.DiscountInfo.DiscountPrice.ToString("N0");
                        LockDiscountCountdown.Countdown(storeItem.DiscountInfo.FinishTime);
                    }
                    else
                    {
                        Utility.SetActive(LockCostLineThrough, false);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a currency to its sprite name; any type other than Gold, including TankCoin, gives
        /// the tank coin sprite.
        /// </summary>
        public static string GetMoneyTypeSprite(emMoneyType t)
        {
            switch (t)
            {
                case emMoneyType.Gold:
                    return GOLD_COIN_SPRITE;
                case emMoneyType.TankCoin:
                    return TANK_COIN_SPRITE;
                default:
                    return TANK_COIN_SPRITE;
            }
        }
    }
}
