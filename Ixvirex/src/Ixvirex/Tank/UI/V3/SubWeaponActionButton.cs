/*
 * Drives the action area under one sub-weapon entry. Depending on ownership, player level, money
 * and whether a strengthen timer is running, it shows a buy button, a level-unlock panel, an
 * upgrade button, a lock button or a finish-now button. SetButtonState is the entry point: it
 * hides everything and picks one branch, and the finish-now button appears later, once the server
 * answers a cost query. Each button's sprite name doubles as its state, so click handlers branch
 * on the sprite that the Set methods last assigned. Server replies arrive through Client events
 * subscribed in Awake, and most handlers rebuild the state by calling SetButtonState again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    public class SubWeaponActionButton : MonoBehaviour
    {
        private const emMoneyType UPGRADE_MONEY_TYPE = emMoneyType.TankCoin;
        private const emMoneyType FINISH_MONEY_TYPE = emMoneyType.Gold;

        private const string LV_TO_UPGRADE = "wpn005";

        private const string LV_TO_UNLOCK = "btn004";

        private const string EQUIP = "L裝備";
        private const string UNEQUIP = "drv023";

        [SerializeField]
        private Button m_BuyBtn;
        [SerializeField]
        private Text m_BuyBtnText;
        [SerializeField]
        private Image m_BuyBtnCoin;
        [SerializeField]
        private Image m_BuyBtnDiscountLine;
        [SerializeField]
        private Text m_BuyBtnDiscount;
        [SerializeField]
        private Text m_BuyBtnDiscountTimer;
        [SerializeField]
        private CountdownText m_DiscountCountdown;

        [SerializeField]
        private Button m_LockBtn;
        [SerializeField]
        private Text m_LockBtnText;

        [SerializeField]
        private Button m_UpgradeBtn;
        [SerializeField]
        private Text m_UpgradeBtnText;
        [SerializeField]
        private Text m_UpgradeBtnTitle;

        [SerializeField]
        private Button m_FinishBtn;
        [SerializeField]
        private Text m_FinishBtnText;
        [SerializeField]
        private Text m_FinishBtnTitle;

        [SerializeField]
        private RectTransform m_LevelUnlockPanel;
        [SerializeField]
        private Text m_LevelUnlockText;

        /// <summary>
        /// Weapon last passed to SetButtonState. It stays null until then, which is why the money
        /// handler checks it before refreshing.
        /// </summary>
        private ClientSubWeapon mWeaponData;

        /// <summary>
        /// True only when the upgrade button is visible and carries the default sprite.
        /// SetUpgradeButton assigns that sprite only when no strengthen is running and the cost
        /// fits the player's GMoney.
        /// </summary>
        public bool isUpgrade
        {
            get
            {
                return m_UpgradeBtn.IsActive() && m_UpgradeBtn.image.sprite.name == "Common-btn_default.png";
            }
        }

        private void Awake()
        {
            // Every instance listens to the same client-wide events, so the handlers below filter
            // by weapon id, component or panel state before acting. Each subscription here is
            // removed in OnDestroy, and the two lists must stay paired or a destroyed button would
            // keep receiving callbacks.
            Client.Instance.OnCountStrengthenCashSoon += Instance_OnCountStrengthenCashSoon;

            Client.Instance.OnOpenLockGun2 += Instance_OnOpenLockGun2;

            Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
            Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;

            Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;


            m_BuyBtn.onClick.AddListener(OnBuyBtnClick);

            m_LockBtn.onClick.AddListener(OnLockBtnClick);

            m_UpgradeBtn.onClick.AddListener(OnUpgradeBtnClick);

            m_FinishBtn.onClick.AddListener(OnFinishBtnClick);
        }

        private void OnDestroy()
        {
            Client.Instance.OnCountStrengthenCashSoon -= Instance_OnCountStrengthenCashSoon;

            Client.Instance.OnOpenLockGun2 -= Instance_OnOpenLockGun2;

            Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
            Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;

            Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;

            m_BuyBtn.onClick.RemoveListener(OnBuyBtnClick);

            m_LockBtn.onClick.RemoveListener(OnLockBtnClick);

            m_UpgradeBtn.onClick.RemoveListener(OnUpgradeBtnClick);

            m_FinishBtn.onClick.RemoveListener(OnFinishBtnClick);
        }

        /// <summary>
        /// Hides all four buttons and the unlock panel so that each SetButtonState call starts from
        /// a blank area.
        /// </summary>
        private void ResetButton()
        {
            Utility.SetActive(m_BuyBtn, false);
            Utility.SetActive(m_LockBtn, false);
            Utility.SetActive(m_UpgradeBtn, false);
            Utility.SetActive(m_FinishBtn, false);
            Utility.SetActive(m_LevelUnlockPanel, false);
        }

        public void SetButtonState(ClientSubWeapon weapon)
        {
            mWeaponData = weapon;

            ResetButton();

            if (!mWeaponData.Owned)//尚未購買
            {
                SetBuyButton();
            }
            else
            {
                // The session holds a single Gun2 strengthen record. When it belongs to this
                // weapon, the finish cost is requested from the server instead of a button being
                // drawn now, and the finish button is shown later in
                // Instance_OnCountStrengthenCashSoon.
                StrengthInfo info = Client.Instance.SessionInfo.Gun2StrengthInfo;
                if (info != null && info.Id == mWeaponData.Id)
                {
                    CheckStrengthInfo();
                }
                else
                {
                    // An owned weapon at max level with no running strengthen ends with every
                    // control hidden.
                    if (!mWeaponData.isMaxLevel)
                    {
                        SetUpgradeButton();
                    }
                }
            }
            // While the tutorial guide runs and the weapon shown is 40006, the buy button receives
            // a fixed tag.
            if (TeachManager.Guideing && mWeaponData.Id == "40006")
            {
                m_BuyBtn.tag = "BuySubWeapon40006";
            }
        }

        private void SetBuyButton()
        {
            // Below the unlock level only the level panel is shown, with UnlockVariable formatted
            // into the localized LV_TO_UNLOCK text, and the buy button stays hidden.
            if (mWeaponData.IsUnlock(Client.Instance.SessionInfo.Level, 1))
            {
                Utility.SetActive(m_BuyBtn, true);
                int price = mWeaponData.DiscountInfo != null ? mWeaponData.DiscountInfo.DiscountPrice : mWeaponData.Price;
                // The sprite chosen here is what OnBuyBtnClick reads: the buy sprite sends the
                // purchase request, while the warning sprite only shows the no-money alert.
                // Affordable is given both the Cash and the GMoney balances.
                if (mWeaponData.Affordable(Client.Instance.SessionInfo.Cash,Client.Instance.SessionInfo.GMoney))
                {
                    UGUISpriteTool.ChangerSprite(m_BuyBtn.image, "Common-btn_buy.png");
                    m_BuyBtnText.color = Color.white;
                    m_BuyBtnDiscount.color = Color.yellow;
                }
                else
                {
                    UGUISpriteTool.ChangerSprite(m_BuyBtn.image, "Common-btn_warning.png");
                    m_BuyBtnText.color = Color.red;
                    m_BuyBtnDiscount.color = Color.red;
                }
                m_BuyBtnText.text = mWeaponData.Price.ToString();
                m_BuyBtnCoin.enabled = true;
                // The coin icon follows the weapon's money type. TankCoin gets the T-coin icon,
                // and any other type gets the gold icon.
                UGUISpriteTool.ChangerSprite(m_BuyBtnCoin, mWeaponData.MoneyType == emMoneyType.TankCoin ? "lobby_Tcoin.png" : "lobby_goldcoin.png");
                m_BuyBtnCoin.SetNativeSize();
                // The strike line, discounted price and timer are toggled together, so a weapon
                // without DiscountInfo shows only the regular price.
                m_BuyBtnDiscountLine.enabled = mWeaponData.DiscountInfo != null;
                m_BuyBtnDiscount.enabled = mWeaponData.DiscountInfo != null;
                m_BuyBtnDiscountTimer.enabled = mWeaponData.DiscountInfo != null;
                if (mWeaponData.DiscountInfo != null)
                {
                    m_BuyBtnDiscount.text = mWeaponData.DiscountInfo.DiscountPrice.ToString();
                    m_DiscountCountdown.Countdown(mWeaponData.DiscountInfo.FinishTime, null);
                }
            }
            else
            {
                Utility.SetActive(m_LevelUnlockPanel, true);
                m_LevelUnlockText.text = string.Format(Localization2.Localize(LV_TO_UNLOCK), mWeaponData.UnlockVariable);
            }
        }

        private void SetUpgradeButton()
        {
            int lvToUpgrade;
            // PassUpgradeInterval tells whether the player's level allows the next upgrade. When
            // it does not, lvToUpgrade is shown on the lock button through the LV_TO_UPGRADE text.
            if (mWeaponData.PassUpgradeInterval(Client.Instance.SessionInfo.Level, out lvToUpgrade))
            {
                Utility.SetActive(m_UpgradeBtn, true);
                int upgradeCoin;
                // The cost comes from the GrowCost table at the weapon's current level. If no
                // entry is found, the button is shown but its text, sprite and colors stay as they
                // were.
                if (GameDataDownloader.GrowCostData.TryGetGrowAt(mWeaponData.GrowCost, mWeaponData.Level, out upgradeCoin))
                {
                    m_UpgradeBtnText.text = upgradeCoin.ToString();
                    // Any running Gun2 strengthen, even one on another weapon, greys out this
                    // button, because the session holds only one record. Clicking the disabled
                    // sprite opens the finish-upgrade dialog instead of sending a request.
                    if (Client.Instance.SessionInfo.Gun2StrengthInfo != null)//強化時間進行中
                    {
                        UGUISpriteTool.ChangerSprite(m_UpgradeBtn.image, "Common-btn_disabled.png");
                        m_UpgradeBtnText.color = Color.white;
                        m_UpgradeBtnTitle.color = Color.white;
                    }
                    else if (upgradeCoin > Client.Instance.SessionInfo.GMoney)
                    {
                        UGUISpriteTool.ChangerSprite(m_UpgradeBtn.image, "Common-btn_warning.png");
                        m_UpgradeBtnText.color = Color.red;
                        m_UpgradeBtnTitle.color = Color.red;
                    }
                    else
                    {
                        UGUISpriteTool.ChangerSprite(m_UpgradeBtn.image, "Common-btn_default.png");
                        m_UpgradeBtnText.color = Color.white;
                        m_UpgradeBtnTitle.color = Color.white;
                    }
                }
            }
            else
            {
                Utility.SetActive(m_LockBtn, true);
                m_LockBtnText.text = string.Format(Localization2.Localize(LV_TO_UPGRADE), lvToUpgrade);
            }
        }

        public void OnBuyBtnClick()
        {
            if (m_BuyBtn.image.sprite.name == "Common-btn_buy.png")
            {
                // Sends the raw socket command with the id in a JSON-style array; for example, id
                // 40006 gives open_lock_gun2 ["40006"]. The reply comes back through
                // Instance_OnOpenLockGun2.
                NetworkManager.Instance.WriteSocket("open_lock_gun2 [\"" + mWeaponData.Id + "\"]");
            }
            else if (m_BuyBtn.image.sprite.name == "Common-btn_warning.png")
            {
                LobbyAlertUI.NoMoneyMessage();
            }
        }

        public void OnUpgradeBtnClick()
        {
            if (m_UpgradeBtn.image.sprite.name == "Common-btn_default.png")
            {
                // For weapon 40006 this writes do_strengthen ["40006","<Gun2>","<TankCoin>"], with
                // both enum values sent as integers. The result arrives in
                // Instance_OnDoStrengthen.
                NetworkManager.Instance.WriteSocket(string.Format("do_strengthen [\"{0}\",\"{1}\",\"{2}\"]", mWeaponData.Id, (int)emTankComponent.Gun2, (int)UPGRADE_MONEY_TYPE));
            }
            else if (m_UpgradeBtn.image.sprite.name == "Common-btn_disabled.png")
            {
                FinishUpgradeDialog.AskSubWeapon();
            }
            else if (m_UpgradeBtn.image.sprite.name == "Common-btn_warning.png")
            {
                LobbyAlertUI.NoMoneyMessage();
            }
        }

        public void OnFinishBtnClick()
        {
            // Without a running strengthen record there is no id to finish, so the click is
            // ignored.
            if (Client.Instance.SessionInfo.Gun2StrengthInfo == null) return;

            if (m_FinishBtn.image.sprite.name == "Common-btn_use.png")
            {
                // Finishes using the id from the session's strengthen record rather than
                // mWeaponData. SetButtonState only leads to this button for the weapon that the
                // record matches.
                NetworkManager.Instance.WriteSocket(string.Format("finish_strengthen_by_cash [\"{0}\",\"{1}\"]", Client.Instance.SessionInfo.Gun2StrengthInfo.Id, (int)emTankComponent.Gun2));
            }
            else if (m_FinishBtn.image.sprite.name == "Common-btn_warning.png")
            {
                LobbyAlertUI.NoMoneyMessage();
            }
        }

        public void OnLockBtnClick()
        {
            return;
        }

        private void CheckStrengthInfo()
        {
            // Asks the server what finishing the running strengthen immediately would cost. The
            // answer arrives in Instance_OnCountStrengthenCashSoon together with the same id.
            NetworkManager.Instance.WriteSocket("count_strengthen_cash_soon [\"" + mWeaponData.Id + "\"]");
        }

        //強化立即完成
        private void Instance_OnCountStrengthenCashSoon(bool success, int gold, string errMsg, string itemId)
        {
            // All instances receive every cost reply, so only the one showing this weapon reacts.
            // A failed reply leaves the finish button hidden.
            if (itemId != mWeaponData.Id) return;

            if (success)
            {
                Utility.SetActive(m_FinishBtn, true);
                m_FinishBtnText.text = gold.ToString();
                // The finish cost is compared with Cash. The chosen sprite decides in
                // OnFinishBtnClick whether to send the finish request or show the no-money alert.
                if (gold > Client.Instance.SessionInfo.Cash)
                {
                    UGUISpriteTool.ChangerSprite(m_FinishBtn.image, "Common-btn_warning.png");
                    m_FinishBtnText.color = Color.red;
                    m_FinishBtnTitle.color = Color.red;
                }
                else
                {
                    UGUISpriteTool.ChangerSprite(m_FinishBtn.image, "Common-btn_use.png");
                    m_FinishBtnText.color = Color.white;
                    m_FinishBtnTitle.color = Color.white;
                }
            }
        }

        private void Instance_OnOpenLockGun2(bool success, string subWeaponId, string errMsg)
        {
            // Purchase replies are ignored while the sub-weapon list is closed, and that includes
            // the tutorial step check below.
            if (!SubWeaponUI.isOpen) return;

            if (subWeaponId == mWeaponData.Id)
            {
                if (success)
                {
                    // Rebuilding the state turns the bought weapon's area into an upgrade button,
                    // a lock button or an empty area.
                    SetButtonState(mWeaponData);
                }

                // Only gold purchases are reported as transactions. The id joins the account,
                // weapon id and Unix time with underscores; for example, account abc buying 40006
                // at time T gives abc_40006_T.
                if (success && mWeaponData.MoneyType == emMoneyType.Gold)
                {
                    string transaction_id = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_" + subWeaponId, Utility.GetUnixTime(DateTime.UtcNow));
                    GoogleTracker.TransactionAction(transaction_id
                                                     , "車庫"
                                                     , mWeaponData.Price
                                                     , "Gold"
                                                     , 0, 0);
                    GoogleTracker.TransactionItem(transaction_id
                                                 , "[副武器]編號_" + subWeaponId + " " + Localization2.Localize(subWeaponId)
                                                 , "SKU"
                                                 , "副武器"
                                                 , mWeaponData.Price
                                                 , 1
                                                 , "Gold");
                }
            }

            // Calls StepEndGoNext with 203 only when the guide is running and both the shown
            // weapon and the replied weapon are 40006.
            if (TeachManager.Guideing && success && mWeaponData.Id == "40006" && subWeaponId == "40006")
            {
                TeachManager.StepEndGoNext(203);
            }
        }

        private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg)
        {
            if (!SubWeaponUI.isOpen) return;

            // Only Gun2 strengthens concern this button. A success refreshes every open instance,
            // not just the matching one, because a new running strengthen turns the other upgrade
            // buttons to the disabled sprite. Only the matching weapon shows the message and logs
            // the upgrade.
            if (tankComponent == (int)emTankComponent.Gun2)
            {
                if (success)
                {
                    if (tankOrSubWeaponId == mWeaponData.Id)
                    {
                        LobbyAlertUI.AddMessage(Localization2.Localize("inf057"));

                        UpgradeHelper.LogSubWeaponUpgrade();
                    }
                    SetButtonState(mWeaponData);
                }
            }
        }

       
        private void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
        {
            // A strengthen that finished on its own is handled like a successful cash finish, with
            // no error and a cost of 0.
            Instance_OnFinishStrengthenByCash( true, tankOrSubId, part,  level, null,0);
        }

        //強化立即完成
        private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost)
        {
            // Unlike the other handlers, this one also runs while only the detail panel is open.
            if (tankComponent != (int)emTankComponent.Gun2) return;

            if (!SubWeaponUI.isOpen && !SubWeaponUI.isDetailOpen) return;

            // Cash finishes of this weapon are reported as transactions using the cost from the
            // reply. The id follows the purchase pattern of account, weapon id and time, with a
            // fixed marker placed before the weapon id.
            if (success && tankComponent == (int)emTankComponent.Gun2 && tankOrSubId == mWeaponData.Id)
            {
                string transaction_id = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_" + "[加速強化副武器]" + tankOrSubId, Utility.GetUnixTime(DateTime.UtcNow));
                GoogleTracker.TransactionAction(transaction_id
                                                 , "車庫"
                                                 , cost
                                                 , "Gold"
                                                 , 0, 0);
                GoogleTracker.TransactionItem(transaction_id
                                                 , "[加速強化副武器]副武器編號_" + tankOrSubId + " " + Localization2.Localize(tankOrSubId)
                                                 , "SKU"
                                                 , "加速強化副武器"
                                                 , cost
                                                 , 1
                                                 , "Gold");
            }

            if (success)
            {
                // The completion dialog is opened only if it is not already showing, and the
                // button state is rebuilt either way.
                if (!FinishUpgradeDialog.isOpen)
                {
                    FinishUpgradeDialog.SubWeaponUpgradeComplete(tankOrSubId, level);
                }
                SetButtonState(mWeaponData);
            }
        }

        //金錢更新
        private void Instance_OnUpdateMoney()
        {
            // A money change can flip any buy, upgrade or finish sprite between normal and
            // warning, so the state is rebuilt. The null check covers updates that arrive before
            // SetButtonState first runs.
            if (SubWeaponUI.isOpen && mWeaponData != null)
                SetButtonState(mWeaponData);
        }
    }
}
