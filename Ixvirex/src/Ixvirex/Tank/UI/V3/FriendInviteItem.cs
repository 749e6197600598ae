/*
 * Fills one row of the friend-invite scroll list from a FriendInviteData entry and reports the
 * row's accept and reject clicks upward. The scroll helper calls OnScrollPanelItemVirtualize
 * whenever a tile is bound to a list entry. The owning page assigns the two public callbacks after
 * virtualizing, so a click passes whatever invite the tile currently holds.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System;
    using UnityEngine;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class FriendInviteItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField] private UGUI.Text m_Nickname;
        [SerializeField] private UGUI.Text m_Message;
        [SerializeField] private UGUI.Image m_Country;
        [SerializeField] private UGUI.Image m_Rank;
        [SerializeField] private UGUI.Button m_AgreeBtn;
        [SerializeField] private UGUI.Button m_RejectBtn;

        /// <summary>
        /// Holds the entry last bound to this tile. It becomes null when the bound object is not a
        /// FriendInviteData, and clicks still pass it on.
        /// </summary>
        private FriendInviteData mInviteData = null;

        public Action<FriendInviteData> onAgreeClick = null;
        public Action<FriendInviteData> onRejectClick = null;



        #region IUGUIVirtualScrollingTile
        public int VirtualScrollItemIndex { get; set; }
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            mInviteData = backingListItem as FriendInviteData;


            // An entry of another type leaves the texts and images from the previous binding in
            // place.
            if (mInviteData == null)
                return;


            string nickName;
            if (string.IsNullOrEmpty(mInviteData.LegionName))
                nickName = mInviteData.Nickname;
            else
                nickName = string.Format("[{0}] {1}", mInviteData.LegionName, mInviteData.Nickname);

            m_Nickname.text = nickName;
            m_Message.text = mInviteData.Message;

            UGUISpriteTool.ChangerSprite(m_Country, mInviteData.Country);
            // The level is padded to two digits, so level 7 asks for sprite "lv_07" and level 12
            // for "lv_12"; SetNativeSize then sizes the image to that sprite.
            UGUISpriteTool.ChangerSprite(m_Rank, "lv_" + mInviteData.Level.ToString("00"));
            m_Rank.SetNativeSize();
        }
        #endregion



        private void Awake()
        {
            m_AgreeBtn.onClick.AddListener(OnAgreeClick);
            m_RejectBtn.onClick.AddListener(OnRejectClick);
        }
        private void OnDestroy()
        {
            m_AgreeBtn.onClick.RemoveListener(OnAgreeClick);
            m_RejectBtn.onClick.RemoveListener(OnRejectClick);
        }
        private void OnAgreeClick()
        {
            if (onAgreeClick != null)
                onAgreeClick(mInviteData);
        }
        private void OnRejectClick()
        {
            if (onRejectClick != null)
                onRejectClick(mInviteData);
        }
    }
}
