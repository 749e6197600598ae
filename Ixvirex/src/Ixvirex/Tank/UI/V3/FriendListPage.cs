/*
 * Shows the friend list with a per-row option menu offering profile, mail and delete actions for
 * the chosen friend. Open requests the list from the server. The OnFriendList reply, handled only
 * while this page is the current community tab, sorts CommunityData.FriendList and rebinds the
 * scroll tiles in OnPageReady. Clicking a row's option button stores that friend in mSelectFriend
 * and opens the shared option panel, whose buttons then act on the stored friend. A successful
 * delete reply rebuilds the page the same way a list reply does.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class FriendListPage : MonoBehaviour, ICommunityPage
    {
        [SerializeField] private CanvasGroup m_SelfPanel;

        [SerializeField] private UGUIClipHelpper m_Scroll;

        [SerializeField] private UGUI.Button m_FriendInfoBtn;
        [SerializeField] private UGUI.Button m_SendBtn;
        [SerializeField] private UGUI.Button m_DeleteBtn;

        [SerializeField] private UGUI.Text m_TotalTip;
        [SerializeField] private UGUI.Text m_NoFriendTip;

        [SerializeField] private CommunityOptionPanel m_OptionPanel;

        /// <summary>
        /// Set only by OnOptionClick and read by the three option buttons. While it is null those
        /// buttons do nothing.
        /// </summary>
        private FriendData mSelectFriend;
        private bool isOptionOpen = false;





        #region 顯示與操作
        public CommunityUI.TabType PageType { get { return CommunityUI.TabType.FriendList; } }
        public void Open()
        {
            m_NoFriendTip.enabled = false;
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null);
            Socket.WriteSocket("friend_list");
        }

        public void Close()
        {
            ShowPage(false);
        }
        #endregion

        #region Mono 相關
        private void Awake()
        {
            m_FriendInfoBtn.onClick.AddListener(OnFriendInfoClick);
            m_SendBtn.onClick.AddListener(OnSendClick);
            m_DeleteBtn.onClick.AddListener(OnDeleteClick);

            Client.Instance.OnFriendList += Instance_OnFriendList;
            Client.Instance.OnDeleteFriend += Instance_OnDeleteFriend;
        }
        private void OnDestroy()
        {
            m_FriendInfoBtn.onClick.RemoveListener(OnFriendInfoClick);
            m_SendBtn.onClick.RemoveListener(OnSendClick);
            m_DeleteBtn.onClick.RemoveListener(OnDeleteClick);

            Client.Instance.OnFriendList -= Instance_OnFriendList;
            Client.Instance.OnDeleteFriend -= Instance_OnDeleteFriend;
        }
        private void ShowPage(bool visible)
        {
            m_SelfPanel.alpha = visible ? 1 : 0;
            m_SelfPanel.interactable = visible;
            m_SelfPanel.blocksRaycasts = visible;
        }
        #endregion

        private void OnPageReady()
        {
            ProcessUI.CloseUI();
            // If either friend has a positive Status, the higher Status comes first. Only when
            // both are zero or less does the more recent LastPlay come first, e.g. LastPlay 2000
            // sorts above 1000.
            CommunityData.FriendList.Sort((a, b) =>
            {
                if (a.Status > 0 || b.Status > 0)
                    return -a.Status.CompareTo(b.Status);
                else
                    return -a.LastPlay.CompareTo(b.LastPlay);
            });

            m_Scroll.Virtualize(CommunityData.FriendList, true);

            for (int i = 0; i < m_Scroll.Cells.Count; i++)
            {
                FriendListitem itemBase = m_Scroll.Cells[i].GetComponent<FriendListitem>();
                if (itemBase != null)
                {
                    itemBase.OptionBtnCallback = OnOptionClick;
                    // Deselecting a row's option button tells the option panel that its target
                    // lost focus.
                    itemBase.OnDeselect = () =>
                    {
                        m_OptionPanel.OnTargetDeselect();
                    };
                }
            }

            // Open hides the empty-list tip, and it is shown again here only when the list has no
            // entries.
            m_NoFriendTip.enabled = CommunityData.FriendList.Count == 0;

            SetTotalTip();
            ShowPage(true);
        }

        private void SetTotalTip()
        {
            int friendCount = CommunityData.FriendList.Count;
            int maxFriend = Client.Instance.SessionInfo.MaxFriendNumber;
            string pattern = (friendCount >= maxFriend) ? "<color=#ff0000>{0}</color>/{1}" : "{0}/{1}";

            m_TotalTip.text = string.Format(pattern, friendCount, maxFriend);
        }

        #region 按鈕的行為回調
        private void OnOptionClick(FriendData friendData, RectTransform optionBtn)
        {
            // While the panel is open, any option click only closes it and returns. Clicking
            // another row's button therefore closes the menu instead of moving it, and a second
            // click opens it for that row.
            if (m_OptionPanel.isOpen)
            {
                m_OptionPanel.ClosePanel();
                return;
            }

            mSelectFriend = friendData;
            m_OptionPanel.OpenOptionPanel(optionBtn);
            isOptionOpen = true;
        }
        private void OnSendClick()
        {
            if (mSelectFriend == null)
                return;

            CommunityUI.Instance.OpenSendMail(SendMailUI.SendType.SendFriend, mSelectFriend.Nickname, string.Empty);
        }
        private void OnDeleteClick()
        {
            if (mSelectFriend == null)
                return;

            // The confirm callback reads mSelectFriend when it runs, not when the box opens, so it
            // deletes whichever friend is selected at confirmation time.
            CheckBoxUI.OpenUI( string.Empty, 
                               string.Format(Localization2.Localize("F10042"), mSelectFriend.Nickname), 
                               null, 
                               () => OnDeleteConfirm(mSelectFriend.UID),
                               Localization2.Localize("F10041"), 
                               Localization2.Localize("F10040"));
        }
        private void OnFriendInfoClick()
        {
            if (mSelectFriend == null)
                return;

            ProcessUI.OpenUI(Localization2.Localize("inf182"), null);
            // The profile request is keyed by nickname, whereas delete is keyed by UID.
            Socket.WriteSocket(string.Format("rank_player_info [\"{0}\"]", mSelectFriend.Nickname));
        }
        private void OnDeleteConfirm(string uid)
        {
            ProcessUI.CloseUI();
            Socket.WriteSocket(string.Format("delete_friend [\"{0}\"]", uid));
        }
        #endregion

        #region Socket 回報事件
        private void Instance_OnFriendList(List<object> obj)
        {
            // FriendRankPage handles the same OnFriendList event, so the current-tab check keeps
            // this page from rebuilding while that tab is the one open.
            if (CommunityUI.Instance.CurrentPage.PageType == this.PageType)
                OnPageReady();
        }
        private void Instance_OnDeleteFriend(int success, string uid, string errMsg)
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
