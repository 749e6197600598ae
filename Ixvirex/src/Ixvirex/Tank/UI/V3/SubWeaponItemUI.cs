/*
 * Shows one slot in a sub weapon picker and derives that slot's state. Refresh is the entry point:
 * it takes the weapon, or null for an empty slot, the id that has focus and the list of equipped
 * weapon ids, then sets the frame, marks, lock, icon, attack label and State. Clicks on the slot
 * go through Item_Click, and both buttons end in SubWeaponSelectorUI.ShowInfo. When the equipped
 * list holds three ids, slots not in it are masked, and clicking them shows a message instead.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class SubWeaponItemUI : MonoBehaviour
    {
        /// <summary>
        /// Slot state set by Refresh: equipped, owned but not equipped, or, for unowned weapons,
        /// not for sale, buyable or not yet buyable.
        /// </summary>
        public enum SubweaponState
        {
            NoEquip,
            Equip,
            CanBuy,
            NotBuy,
            NotSale
        }

        public SubweaponState State { get; set; }

        [SerializeField]
        private Sprite m_Sprite_FrameInUse;
        [SerializeField]
        private Sprite m_Sprite_FrameSelected;
        [SerializeField]
        private Sprite m_Sprite_FrameDefault;

        [SerializeField]
        private Image m_EquipMark;
        [SerializeField]
        private Button m_InfoBtn;
        [SerializeField]
        private Button m_FrameBtn;
        [SerializeField]
        private Image m_Frame;
        [SerializeField]
        private RawImage m_MainTexture;
        [SerializeField]
        private Image m_LockSprite;
        [SerializeField]
        private Text m_AtkLabel;
        [SerializeField]
        private Text m_UnOwnLabel;
        [SerializeField]
        private GameObject m_MaskImage;

        private string mId;

        public string Id
        {
            get { return this.mId; }
        }

        private ClientSubWeapon mSubWeapon;
        private bool mIsEquip = false;
        private bool mIsSelect = false;

        /// <summary>
        /// Id whose icon was last loaded, so Refresh reloads the texture only when the id changes.
        /// </summary>
        private string mPrevId = string.Empty;

        /// <summary>
        /// The same list instance the caller passes to Refresh; its count is read for the
        /// three-item limit.
        /// </summary>
        private List<string> mRecentGunList = new List<string>();

        private void Awake()
        {
            this.m_InfoBtn.onClick.AddListener(InfoBtn_Click);
            // Clicks on the frame always play the click sound.
            this.m_FrameBtn.onClick.AddListener(() => Item_Click(true));       
        }

        private void InfoBtn_Click()
        {
            SubWeaponSelectorUI.Instance.ShowInfo(this.mSubWeapon);
        }

        /// <summary>
        /// An empty slot does nothing beyond the sound, and a slot outside a full equipped list
        /// shows a message without opening the info.
        /// </summary>
        public void Item_Click(bool playsfx = true)
        {
            if (playsfx)
            {
                SoundMgr.ClickSound();
            }

            if (string.IsNullOrEmpty(this.mId))
            {
                return;
            }

            if (mRecentGunList.Count == 3 && !this.mIsEquip)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("inf154"));
                return;
            }

            SubWeaponSelectorUI.Instance.ShowInfo(this.mSubWeapon);
        }

        public void Refresh(ClientSubWeapon subWeapon, string nowFocusId, List<string> recentGun)
        {
            this.mSubWeapon = subWeapon;
            this.mId = subWeapon == null ? string.Empty : subWeapon.Id; 

            // The GameObject is renamed to the weapon id, or to an empty string for an empty slot.
            this.name = this.mId;

            this.mRecentGunList = recentGun;
            // An empty slot is never treated as equipped.
            this.mIsEquip = subWeapon != null && this.mRecentGunList.Contains(subWeapon.Id) ? true : false;

            SetTeachTag();

            // Focus takes precedence over the equipped state for the frame sprite.
            if (nowFocusId == this.mId)
            {
                this.m_Frame.sprite = m_Sprite_FrameSelected;
            }
            else
            {
                this.m_Frame.sprite = this.mIsEquip ? m_Sprite_FrameInUse : m_Sprite_FrameDefault;
            }
            Utility.SetActive(this.m_EquipMark, this.mIsEquip && subWeapon != null);

            this.m_MaskImage.SetActive(mRecentGunList.Count == 3 && !this.mIsEquip);

            Utility.SetActive(this.m_InfoBtn, false);
            // The lock shows for a weapon that is not unlocked at the player's current session
            // level.
            Utility.SetActive(this.m_LockSprite, subWeapon != null && !subWeapon.IsUnlock(Client.Instance.SessionInfo.Level, 1));

            this.m_AtkLabel.enabled = subWeapon == null ? false : true;
            this.m_MainTexture.enabled = string.IsNullOrEmpty(this.mId) ? false : true;
            Utility.SetActive(this.m_MainTexture, string.IsNullOrEmpty(this.mId) ? false : true);
            if (this.m_MainTexture.enabled)
            {
                // Skips reloading the icon when the same weapon is refreshed again.
                if (this.mId != this.mPrevId)
                {
                    uGUITools.UGuiLoadingIcon(this.m_MainTexture, this.mId, new Vector2(118f, 118f));
                    this.mPrevId = this.mId;
                }
                // Alpha is 0.7 when the lock image is not enabled and 1 when it is.
                this.m_MainTexture.color = new Color(1f, 1f, 1f, !this.m_LockSprite.enabled ? 0.7f : 1f);
            }
            if (this.m_AtkLabel.enabled)
            {
                // Power is formatted with no decimal places.
                this.m_AtkLabel.text = "ATK/ " + subWeapon.Power.ToString("0");
            }

            Utility.SetActive(this.m_UnOwnLabel, false);
            // An empty slot that is not equipped leaves State at its previous value. For unowned
            // weapons Store is checked first, so a Store value of 2 gives NotSale even when
            // unlocked; only CanBuy shows the unowned label.
            if (this.mIsEquip)
            {
                this.State = SubweaponState.Equip;
            }
            else if (subWeapon != null && !this.mIsEquip && subWeapon.Owned)
            {
                this.State = SubweaponState.NoEquip;
            }
            else if (subWeapon != null && !this.mIsEquip && !subWeapon.Owned)
            {
                if (subWeapon.Store == 2)
                {
                    this.State = SubweaponState.NotSale;
                }
                else if (subWeapon.IsUnlock(Client.Instance.SessionInfo.Level, 1))
                {
                    this.State = SubweaponState.CanBuy;
                    Utility.SetActive(this.m_UnOwnLabel, true);
                }
                else
                {
                    this.State = SubweaponState.NotBuy;
                }
            }
        }

        private void SetTeachTag()
        {
            // Tags are set only during guidance and only for the two listed ids; any other id
            // keeps its current tag.
            if (!TeachManager.Guideing || this.mSubWeapon == null)
                return;

            if (this.mSubWeapon.Id == "40001")
            {
                this.tag = "SubWeapon_40001";
            }
            else if (this.mSubWeapon.Id == "40006")
            {
                this.tag = "SubWeapon_40006";
            }
        }
    }
}
