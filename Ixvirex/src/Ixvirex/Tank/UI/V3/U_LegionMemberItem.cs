/*
 * Draws one row of the legion member list inside a virtualized scroll panel. The scroll helper
 * calls OnScrollPanelItemVirtualize with the row's LegionMemberData, and Refresh fills the texts,
 * flag and level sprite. Refresh also shows the manage button only on the Legion tab, for a leader
 * or for the player's own row. Pressing it stops the scroll and asks the detail panel to open
 * member management anchored at the button.
 */
using Ixvirex;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionMemberItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        public RectTransform Container;
        public Text Position;
        public Text Name;
        public Text Score;
        public Text InactiveDays;
        public Image Flag;
        public Image Rank;
        public Button ManageBtn;

        LegionMemberData mData;

        U_LegionDetailUI mDetailUI;

        #region IUGUIVirtualScrollingTile

        /// <summary>
        /// Index of the backing item in the member list; the detail panel treats -1 as unbound.
        /// </summary>
        public int VirtualScrollItemIndex { get; set; }

        #endregion

        #region Unity Event

        void Start()
        {
            ManageBtn.onClick.AddListener(ManageBtn_Click);
        }

        #endregion

        #region Button Event

        void ManageBtn_Click()
        {
            SoundMgr.ClickSound();
            // Scrolling is stopped before the management panel opens at this button's rect.
            U_Legion.Instance.DetailUI.ScrollPanel.StopMovement();
            U_Legion.Instance.DetailUI.ManageMember(ManageBtn.image.rectTransform, mData);
        }

        #endregion

        #region Scroll Interface

        /// <summary>
        /// 這個函式是定時重複被呼叫的，所以Setup的時候不要new物件，否則GC會穩定增加，eventlistener註冊等一次性的函數請不要放到這個函數
        /// </summary>
        /// <param name="backingListItem"></param>
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // A non-LegionMemberData item becomes null through as, and Refresh then throws on its
            // first member access.
            Refresh(backingListItem as LegionMemberData);
        }

        #endregion

        public void Refresh(LegionMemberData legionMember)
        {
            mData = legionMember;
            Position.text = mData.GetPositionString();
            Name.text = mData.Name;
            Score.text = mData.Score.ToString();
            InactiveDays.text = string.Format(dfGuiTools.GetLang("inf096"),mData.InactiveDays);
            Flag.ChangerSprite(mData.Flag);
            // Level is zero-padded to two digits, e.g. 7 gives "lv_07".
            string rankSpriteName = "lv_" + mData.Level.ToString("00");
            // A row whose image has no sprite yet gets "lv_40.png"; otherwise it gets the level
            // sprite.
            Rank.ChangerSprite(Rank.sprite == null ? "lv_40.png" : (rankSpriteName + ".png"));

            if (mDetailUI == null)
            {
                // The parent detail panel is looked up once and cached for IsLeader checks.
                mDetailUI = GetComponentInParent<U_LegionDetailUI>();
            }
            if (ManageBtn != null)
            {
                if (U_Legion.Instance.Tabstrip.NowOpenPage == 0)
                {
                    Utility.SetActive(ManageBtn, mDetailUI.IsLeader || mData.Account == Client.Instance.SessionInfo.Account);
                }
                else
                {
                    Utility.SetActive(ManageBtn, false);
                }
            }
        }

        #region DeSelected
        public void OnDeselect()
        {
            U_MemberManagement.Instance.OnDeselect();
        }
        #endregion
    }
}
