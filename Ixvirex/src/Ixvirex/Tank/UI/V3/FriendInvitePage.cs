/*
 * Shows the pending friend invites and sends accept or reject requests for them. Open shows a busy
 * indicator and requests the invite list. The reply arrives through Client events subscribed in
 * Awake, and each list reply or successful accept or reject reply rebuilds the page from
 * CommunityData.InviteList in OnPageReady, which also closes the indicator. Failed replies close
 * the indicator and queue the server's error message instead. Closing only hides the CanvasGroup,
 * so the subscriptions stay active until OnDestroy.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;
    using UnityEngine;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class FriendInvitePage : MonoBehaviour, ICommunityPage
    {

        [SerializeField] private CanvasGroup m_SelfPanel;

        [SerializeField] private UGUIClipHelpper m_Scroll;

        [SerializeField] private UGUI.Text m_TotalTip;



        #region 分頁切換相關
        public CommunityUI.TabType PageType { get { return CommunityUI.TabType.FriendInvite; } }
        public void Open()
        {
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null);
            Socket.WriteSocket("invite_friend_list");
        }

        public void Close()
        {
            ShowPage(false);
        }
        #endregion

        #region Mono 相關
        private void Awake()
        {
            Client.Instance.OnInviteFriendList     += Instance_OnInviteFriendList;
            Client.Instance.OnAcceptInviteFriend   += Instance_OnAcceptInviteFriend;
            Client.Instance.OnRejectInviteFriend   += Instance_OnRejectInviteFriend;
        }
        private void OnDestroy()
        {
            Client.Instance.OnInviteFriendList     -= Instance_OnInviteFriendList;
            Client.Instance.OnAcceptInviteFriend   -= Instance_OnAcceptInviteFriend;
            Client.Instance.OnRejectInviteFriend   -= Instance_OnRejectInviteFriend;
        }
        private void ShowPage(bool visible)
        {
            // Alpha, interactable and blocksRaycasts are switched together so a hidden page
            // neither shows nor catches clicks.
            m_SelfPanel.alpha = visible ? 1 : 0;
            m_SelfPanel.interactable = visible;
            m_SelfPanel.blocksRaycasts = visible;
        }
        #endregion

        private void OnPageReady()
        {
            ProcessUI.CloseUI();
            // Tiles are reused, so the callbacks are assigned again to every cell after each
            // virtualize instead of only once.
            m_Scroll.Virtualize(CommunityData.InviteList, true);

            for (int i = 0; i < m_Scroll.Cells.Count; i++)
            {
                FriendInviteItem itemBase = m_Scroll.Cells[i].GetComponent<FriendInviteItem>();
                if (itemBase != null)
                {
                    itemBase.onAgreeClick  = OnAgreeClick;
                    itemBase.onRejectClick = OnRejectClick;
                }
            }

            SetTotalTip();
            ShowPage(true);
        }

        private void SetTotalTip()
        {
            // The counter shows the friend list size against the session's friend limit and turns
            // the count red once it reaches the limit. For example, 50 of 50 shows a red 50/50,
            // while 49 of 50 stays plain.
            int inviteCount = CommunityData.FriendList.Count;
            int maxFriend = Client.Instance.SessionInfo.MaxFriendNumber;
            string pattern = (inviteCount >= maxFriend) ? "<color=#ff0000>{0}</color>/{1}" : "{0}/{1}";

            m_TotalTip.text = string.Format(pattern, inviteCount, maxFriend);
        }

        private void OnAgreeClick(FriendInviteData inviteData)
        {
            if (inviteData == null)
                return;


            ProcessUI.OpenUI(Localization2.Localize("inf182"), null);
            // The UID is wrapped in a one-element string array, e.g. accept_invite_friend ["123"].
            // The busy indicator stays up until the accept event returns.
            Socket.WriteSocket(string.Format("accept_invite_friend [\"{0}\"]", inviteData.UID));
        }
        private void OnRejectClick(FriendInviteData inviteData)
        {
            if (inviteData == null)
                return;


            ProcessUI.OpenUI(Localization2.Localize("inf182"), null);
            Socket.WriteSocket(string.Format("reject_invite_friend [\"{0}\"]", inviteData.UID));
        }





        #region Socket 回報事件
        /// <summary>
        /// The list payload is ignored; OnPageReady reads CommunityData.InviteList directly.
        /// </summary>
        private void Instance_OnInviteFriendList(List<object> obj)
        {
            OnPageReady();
        }
        private void Instance_OnAcceptInviteFriend(int success, string uid, string errMsg)
        {
            if (success == 1)
                OnPageReady();
            else
            {
                ProcessUI.CloseUI();
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
        private void Instance_OnRejectInviteFriend(int success, string uid, string errMsg)
        {
            if (success == 1)
                OnPageReady();
            else
            {
                ProcessUI.CloseUI();
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
        #endregion
    }
}
