/*
 * Fills one tile of a virtualized scrolling list with a sub-weapon's stats, icon, stars, discount,
 * equip mark and upgrade state, and keeps the tile current as the client reports unlocks and
 * strengthening. The scroller calls OnScrollPanelItemVirtualize with the backing item. That method
 * resets the discount and upgrade panels, stores the item in weaponData and runs the display
 * helpers in order. Client event handlers are subscribed in Awake and removed in OnDestroy. They
 * compare the reported id with weaponData.Id and refresh the numbers, the upgrade timer panel and
 * the upgrade hint icon. They read weaponData, which only the virtualize call sets.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SubWeaponItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField] private Text m_Title;
        [SerializeField] private Text m_Damage;
        [SerializeField] private Text m_Reload;
        [SerializeField] private Text m_Amount;

        [SerializeField] private Text m_DamagePlus;
        [SerializeField] private Text m_ReloadPlus;
        [SerializeField] private Text m_AmountPlus;
        
        
        [SerializeField] private Text m_Description;

        [SerializeField] private GameObject m_DamagePlusImage;
        [SerializeField] private GameObject m_ReloadPlusImage;
        [SerializeField] private GameObject m_AmountPlusImage;

        [SerializeField] private RawImage m_WeaponIcon;
        [SerializeField] private GameObject m_DiscountPanel;

        [SerializeField] private CanvasGroup m_UpgradeIcon;

        [SerializeField] private Text m_DiscountText;

        [SerializeField] private Image m_EquipImage;
        [SerializeField] private GameObject m_UpgradePanel;
        [SerializeField] private CountdownText m_UpgradeTimer;

        [SerializeField] private SubWeaponActionButton m_ActionButton;


        [SerializeField] private RectTransform m_WeaponIconPanel;
        [SerializeField] private RectTransform m_StarPanel;
        [SerializeField] private Image[] m_StarList;
        [SerializeField] private Button m_IconBtn;

        /// <summary>
        /// The entry this tile currently shows; set only in OnScrollPanelItemVirtualize and read by
        /// every refresh helper and event handler below.
        /// </summary>
        public ClientSubWeapon weaponData;

        /// <summary>
        /// Index assigned by the virtual scroller; the methods of this class do not read it.
        /// </summary>
        public int VirtualScrollItemIndex { get; set; }
        
        /// <summary>
        /// Client subscriptions last for the tile's lifetime; each is removed in OnDestroy, so a
        /// destroyed tile no longer receives callbacks.
        /// </summary>
        void Awake()
        {
            m_IconBtn.onClick.AddListener(OnIconClick);

            Client.Instance.OnOpenLockGun2 += Instance_OnOpenLockGun2;
            Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
            Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
        }

        private void OnDestroy()
        {
            m_IconBtn.onClick.RemoveListener(OnIconClick);

            Client.Instance.OnOpenLockGun2 -= Instance_OnOpenLockGun2;

            Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
            Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
        }

        /// <summary>
        /// A recycled tile may still show panels from its previous item, so they are hidden first;
        /// SetDiscount, CheckStrengthInfo and SetUpgradeIcon turn them back on when the new item
        /// needs them.
        /// </summary>
        private void ResetItem()
        {
            m_DiscountPanel.SetActive(false);
            m_UpgradePanel.SetActive(false);

            m_UpgradeIcon.alpha = 0;
        }

        /// <summary>
        /// Items that are not ClientSubWeapon are ignored and leave the tile showing whatever it
        /// had before.
        /// </summary>
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // Any exception while filling the tile is swallowed, so a failure part way leaves the
            // tile partly updated.
            try
            {
                var subWeaponData = backingListItem as ClientSubWeapon;

                if (subWeaponData != null)
                {
                    ResetItem();

                    weaponData = subWeaponData;
                    
                    m_Title.text = Localization2.Localize(weaponData.Id);
                    // The format prints a literal slash and space before at most two decimals,
                    // e.g. 12.5 shows as "/ 12.5" and 12 as "/ 12".
                    m_Damage.text = weaponData.Power.ToString("/ 0.##");
                    m_Reload.text = weaponData.Reload.ToString("/ 0.##s");
                    m_Amount.text = weaponData.Amount.ToString("/ 0.##");

                    // The plus image and value appear only when the upgraded figure differs, e.g.
                    // Power 10 with PowerUpgraded 12 shows "12"; equal values hide the image and
                    // leave the old plus text untouched.
                    m_DamagePlusImage.SetActive(weaponData.PowerUpgraded != weaponData.Power);
                    if (weaponData.PowerUpgraded != weaponData.Power)
                    {
                        m_DamagePlus.text = weaponData.PowerUpgraded.ToString("0.##");
                    }
                    m_ReloadPlusImage.SetActive(weaponData.ReloadUpgraded != weaponData.Reload);
                    if (weaponData.ReloadUpgraded != weaponData.Reload)
                    {
                        m_ReloadPlus.text = weaponData.ReloadUpgraded.ToString("0.##s");
                    }
                    m_AmountPlusImage.SetActive(weaponData.AmountUpgraded != weaponData.Amount);
                    if (weaponData.AmountUpgraded != weaponData.Amount)
                    {
                        m_AmountPlus.text = weaponData.AmountUpgraded.ToString("0.##");
                    }
                    
                    
                    // The description key is the weapon id with "1" appended.
                    m_Description.text = Localization2.Localize(weaponData.Id + "1");

                    // The equip mark shows when the session's RecentGun2Id collection contains
                    // this weapon's id.
                    m_EquipImage.enabled = Client.Instance.SessionInfo.RecentGun2Id.Contains(weaponData.Id);

                    uGUITools.SetStar(m_StarPanel, weaponData.Level);
                    

                    LoadWeaponIcon(weaponData.Id);

                    m_ActionButton.SetButtonState(weaponData);

                    SetDiscount();

                    CheckStrengthInfo();
                    
                    // Runs after CheckStrengthInfo and SetDiscount; it decides the hint icon from
                    // ownership, level, cost and any strengthening in progress.
                    SetUpgradeIcon(true);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null or empty id hides the icon and loads nothing; otherwise the icon loads at
        /// 160x160. The load reads weaponData.Id, which is the same value the caller passes.
        /// </summary>
        private void LoadWeaponIcon(string Id)
        {
            m_WeaponIcon.enabled = !string.IsNullOrEmpty(Id);

            if (!string.IsNullOrEmpty(Id))
            {
                uGUITools.UGuiLoadingIcon(m_WeaponIcon, weaponData.Id, new Vector2(160, 160));
            }

        }

        /// <summary>
        /// Only weapons not yet owned that carry DiscountInfo show the panel; otherwise it stays
        /// hidden from ResetItem.
        /// </summary>
        private void SetDiscount()
        {
            if (weaponData.Owned)
                return;

            if (weaponData.DiscountInfo == null)
                return;

            m_DiscountPanel.SetActive(true);
            m_DiscountText.text = weaponData.DiscountInfo.DiscountOffText;
        }

        /// <summary>
        /// The session holds one Gun2StrengthInfo; only the tile whose weapon matches it shows the
        /// upgrade panel and counts down to its FinishTime.
        /// </summary>
        private void CheckStrengthInfo()
        {
            if (Client.Instance.SessionInfo.Gun2StrengthInfo == null)
                return;

            if (Client.Instance.SessionInfo.Gun2StrengthInfo.Id != weaponData.Id)
                return;

            m_UpgradePanel.SetActive(true);
            m_UpgradeTimer.Countdown(Client.Instance.SessionInfo.Gun2StrengthInfo.FinishTime, null);
        }

        /// <summary>
        /// Detail opening goes through the SubWeaponUI singleton, so the list panel must exist.
        /// </summary>
        private void OnIconClick()
        {
            SubWeaponUI.Instance.OpenWeaponDetail(weaponData);
        }

        /// <summary>
        /// Alpha becomes 1 only when show is true, the weapon is owned and below max level,
        /// PassUpgradeInterval passes for the player's level, a grow cost exists for the current
        /// level, no strengthening runs and the cost is within GMoney. Every other path sets alpha
        /// 0. E.g. cost 500 with GMoney 400 hides the icon; GMoney 500 shows it.
        /// </summary>
        private void SetUpgradeIcon(bool show = true)
        {
            if (!show || !weaponData.Owned || weaponData.isMaxLevel)
            {
                m_UpgradeIcon.alpha = 0;
                return;
            }

            int needUsePoint;
            if (weaponData.PassUpgradeInterval(Client.Instance.SessionInfo.Level, out needUsePoint))
            {
                m_UpgradeIcon.alpha = 0;
                int cost;
                if (GameDataDownloader.GrowCostData.TryGetGrowAt(weaponData.GrowCost, weaponData.Level, out cost))
                {
                    if (Client.Instance.SessionInfo.Gun2StrengthInfo != null) //強化中
                    {
                        m_UpgradeIcon.alpha = 0;
                    }
                    else if (cost > Client.Instance.SessionInfo.GMoney) //G幣不足
                    {
                        m_UpgradeIcon.alpha = 0;
                    }
                    else
                    {
                        m_UpgradeIcon.alpha = 1;
                    }
                }
            }
            else
            {
                m_UpgradeIcon.alpha = 0;
            }
        }

        /// <summary>
        /// Repaints stars and stat lines after a level change using the same formats as
        /// OnScrollPanelItemVirtualize, so any format change must be made in both places.
        /// </summary>
        private void RefreshNumbers()
        {
            uGUITools.SetStar(m_StarPanel, weaponData.Level);
            m_Damage.text = weaponData.Power.ToString("/ 0.##");
            m_Reload.text = weaponData.Reload.ToString("/ 0.##s");
            m_Amount.text = weaponData.Amount.ToString("/ 0.##");

            m_DamagePlusImage.SetActive(weaponData.PowerUpgraded != weaponData.Power);
            if (weaponData.PowerUpgraded != weaponData.Power)
            {
                m_DamagePlus.text = weaponData.PowerUpgraded.ToString("0.##");
            }
            m_ReloadPlusImage.SetActive(weaponData.ReloadUpgraded != weaponData.Reload);
            if (weaponData.ReloadUpgraded != weaponData.Reload)
            {
                m_ReloadPlus.text = weaponData.ReloadUpgraded.ToString("0.##s");
            }
            m_AmountPlusImage.SetActive(weaponData.AmountUpgraded != weaponData.Amount);
            if (weaponData.AmountUpgraded != weaponData.Amount)
            {
                m_AmountPlus.text = weaponData.AmountUpgraded.ToString("0.##");
            }
        }

        /// <summary>
        /// Every tile receives this event; only a successful unlock of this tile's weapon refreshes
        /// it.
        /// </summary>
        private void Instance_OnOpenLockGun2(bool success, string subWeaponId, string errMsg)
        {
            if (subWeaponId == weaponData.Id && success)
            {
                RefreshNumbers();
                SetUpgradeIcon(true);
            }
        }

        #region Strengthen

        /// <summary>
        /// Ignored while the list panel is closed. A success for this weapon shows the timer panel.
        /// Then every tile hides its hint icon whatever the result, because SetUpgradeIcon(false)
        /// always sets alpha 0.
        /// </summary>
        private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg)
        {
            if (!SubWeaponUI.isOpen)
                return;

            if (success && tankOrSubWeaponId == weaponData.Id)
            {
                CheckStrengthInfo();
            }

            SetUpgradeIcon(false);
        }

        private void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
        {
            StrengthenFinish(tankOrSubId);
        }

        /// <summary>
        /// A failed cash completion changes nothing on the tile.
        /// </summary>
        private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost)
        {
            if (!success)
                return;

            StrengthenFinish(tankOrSubId);
        }

        /// <summary>
        /// Runs while either the list or the detail panel is open. Only the matching tile hides its
        /// timer. Every tile re-evaluates its hint icon and numbers, because SetUpgradeIcon reads
        /// session state that all tiles share.
        /// </summary>
        private void StrengthenFinish(string subWeaponId)
        {
            if (!SubWeaponUI.isOpen && !SubWeaponUI.isDetailOpen)
                return;

            if (subWeaponId == weaponData.Id)
            {
                m_UpgradePanel.SetActive(false);
                m_UpgradeTimer.IsEnable = false;
            }

            SetUpgradeIcon();
            RefreshNumbers();
        }


        #endregion
        
    }
}
