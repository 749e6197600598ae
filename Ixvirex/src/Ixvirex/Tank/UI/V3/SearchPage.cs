/*
 * Runs the community tab that finds a player by nickname and then invites that player as a friend
 * or adds them to the blacklist. A search is checked locally and then sent as "search_player". A
 * non-empty reply becomes a FriendData kept in mSearchData and drawn in the result block. The
 * invite and blacklist buttons send requests carrying mSearchData.UID. A successful reply to
 * either resets the page. Button states are set in two passes: the search reply enables both, then
 * SetSearchData disables them for full lists or for players already listed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SearchPage : MonoBehaviour, ICommunityPage
    {
        [SerializeField]
        private CanvasGroup m_SelfPanel;
        [SerializeField]
        private CanvasGroup m_ResultContent;
        [SerializeField]
        private InputField m_InputField;
        [SerializeField]
        private Image m_Country;
        [SerializeField]
        private Image m_Rank;
        [SerializeField]
        private RawImage m_TankImage;
        [SerializeField]
        private Text m_Nickname;
        [SerializeField]
        private Text m_Tip;
        [SerializeField]
        private Text m_FriendFullTip;
        [SerializeField]
        private Text m_BlacklistFullTip;
        [SerializeField]
        private Text m_NoPlayerTip;
        [SerializeField]
        private Text m_TotalTip;
        [SerializeField]
        private Text m_Message;

        [SerializeField]
        private Button m_SearchBtn;
        [SerializeField]
        private Button m_InviteBtn;
        [SerializeField]
        private Button m_BlacklistBtn;

        [SerializeField]
        private RectTransform m_PlayerPanel;

        public CommunityUI.TabType PageType { get { return CommunityUI.TabType.Search; } }

        /// <summary>
        /// Null until a search finds someone, and cleared by ResetPage. Invite and blacklist clicks
        /// do nothing while it is null.
        /// </summary>
        private FriendData mSearchData;

        public void Open()
        {
            ResetPage();
            // The tip counts friends against the session's friend maximum, whatever was searched.
            SetTotalTip();
            ShowPage(true);
        }

        public void Close()
        {
            ShowPage(false);
        }

        void Awake()
        {
            m_SearchBtn.onClick.AddListener(OnSearchClick);
            m_InviteBtn.onClick.AddListener(OnInviteClick);
            m_BlacklistBtn.onClick.AddListener(OnBlacklistClick);

            Client.Instance.OnSearchPlayer += Instance_OnSearchPlayer;
            Client.Instance.OnInviteFriend += Instance_OnInviteFriend;
            Client.Instance.OnAddIgnore += Instance_OnAddIgnore;
        }

        void OnDestroy()
        {
            m_SearchBtn.onClick.RemoveListener(OnSearchClick);
            m_InviteBtn.onClick.RemoveListener(OnInviteClick);
            m_BlacklistBtn.onClick.RemoveListener(OnBlacklistClick);

            Client.Instance.OnSearchPlayer -= Instance_OnSearchPlayer;
            Client.Instance.OnInviteFriend -= Instance_OnInviteFriend;
            Client.Instance.OnAddIgnore -= Instance_OnAddIgnore;
        }

        void ShowPage(bool visible)
        {
            m_SelfPanel.alpha = (visible) ? 1 : 0;
            m_SelfPanel.interactable = (visible);
            m_SelfPanel.blocksRaycasts = (visible);
        }

        /// <summary>
        /// The result block has its own CanvasGroup, so it can be hidden while the page stays
        /// visible.
        /// </summary>
        void ShowResult(bool visible)
        {
            m_ResultContent.alpha = (visible) ? 1 : 0;
            m_ResultContent.interactable = (visible);
            m_ResultContent.blocksRaycasts = (visible);
        }

        void ResetPage()
        {
            mSearchData = null;

            ShowResult(false);
            m_InputField.text = string.Empty;
            m_NoPlayerTip.enabled = false;
            m_Tip.enabled = false;
        }

        void SetSearchData(FriendData data)
        {
            // LegionName "L1" with Nickname "P2" shows "[L1] P2".
            string nickname = (string.IsNullOrEmpty(data.LegionName)) ? data.Nickname : string.Format("[{0}] {1}", data.LegionName, data.Nickname);
            m_Nickname.text = nickname;
            m_Message.text = data.Message;
            // An empty country uses the sprite name "OT".
            UGUISpriteTool.ChangerSprite(m_Country, (string.IsNullOrEmpty(data.Country)) ? "OT" : data.Country);
            // The "00" format pads the level: 7 gives "lv_07", 12 gives "lv_12" and 123 gives
            // "lv_123".
            UGUISpriteTool.ChangerSprite(m_Rank, "lv_" + data.Level.ToString("00"));
            // Resizes the image to the newly assigned sprite.
            m_Rank.SetNativeSize();
            uGUITools.UGuiLoadingIcon(m_TankImage, data.EquipTank, new Vector2(120, 120), null);

            // Matches by UID against both cached lists, not by nickname.
            bool isFriend = CommunityData.FriendList.Exists((FriendData f) => { return f.UID == data.UID; });
            bool isBlacklist = CommunityData.BlacklistList.Exists((BlacklistData f) => { return f.UID == data.UID; });

            // These lines override the interactable states that Instance_OnSearchPlayer set just
            // before this call.
            m_FriendFullTip.enabled = CommunityData.isFriendFull;
            m_InviteBtn.interactable = (!CommunityData.isFriendFull);
            m_BlacklistFullTip.enabled = CommunityData.isBlacklistFull;
            m_BlacklistBtn.interactable = (!CommunityData.isBlacklistFull);

            m_Tip.enabled = (isFriend || isBlacklist);

            // A player already on either list gets both buttons disabled, whatever the full flags
            // say. The friend text wins when both lists match.
            if (isFriend || isBlacklist)
            {
                m_Tip.enabled = true;
                SetButtonStatus(false, false);

                if (isFriend)
                {
                    m_Tip.text = Localization2.Localize("F10016");
                }
                else if (isBlacklist)
                {
                    m_Tip.text = Localization2.Localize("F10013");
                }
            }
        }

        void SetButtonStatus(bool blacklist, bool invite)
        {
            m_BlacklistBtn.interactable = blacklist;
            m_InviteBtn.interactable = invite;
        }

        void SetTotalTip()
        {
            var allCount = CommunityData.FriendList.Count;
            var maxCount = Client.Instance.SessionInfo.MaxFriendNumber;
            // For example, 30 friends with a maximum of 30 shows a red "30/30".
            string frmt = (allCount >= maxCount) ? "<color=#ff0000>{0}</color>/{1}" : "{0}/{1}";
            m_TotalTip.text = string.Format(frmt, allCount, maxCount);
        }

        void OnSearchClick()
        {
            string searchText = m_InputField.text;
            // An empty search sends no request and shows a message.
            if (string.IsNullOrEmpty(searchText))
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10044"));
                return;
            }

            // Exact, case-sensitive string comparison with the session nickname.
            if (searchText == Client.Instance.SessionInfo.Nickname)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10039"));// 不能搜尋自己
                m_InputField.text = string.Empty;
                return;
            }

            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
            // The previous result is hidden while the new search is pending.
            ShowResult(false);
            Socket.WriteSocket(Socket.CombineString("search_player", searchText));
        }

        void OnInviteClick()
        {
            if (mSearchData == null)
                return;

            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
            Socket.WriteSocket(Socket.CombineString("invite_friend", mSearchData.UID));
        }

        void OnBlacklistClick()
        {
            if (mSearchData == null)
                return;

            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);

            var sendString = Socket.CombineString("add_ignore", mSearchData.UID);
            Socket.WriteSocket(sendString);
        }

        void Instance_OnSearchPlayer(System.Collections.Generic.Dictionary<string, object> obj)
        {
            ProcessUI.CloseUI();

            // An empty dictionary means no player was found.
            bool isFind = (obj.Count != 0);

            ShowResult(true);
            // Both buttons are enabled first. For a found player, SetSearchData may then disable
            // them.
            SetButtonStatus(isFind, isFind);

            Utility.SetActive(m_PlayerPanel, isFind);
            m_NoPlayerTip.enabled = !isFind;

            if (isFind)
            {
                mSearchData = new FriendData(obj);
                SetSearchData(mSearchData);
            }
        }

        void Instance_OnInviteFriend(int success, string errMsg)
        {
            ProcessUI.CloseUI();

            if (success == 1)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10026"));
                // ResetPage after success clears the input, the result and mSearchData.
                ResetPage();
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        void Instance_OnAddIgnore(int success, string errMsg)
        {
            ProcessUI.CloseUI();

            if (success == 1)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10013"));
                ResetPage();

                // The blacklist is requested again only while the community UI is open.
                if (CommunityUI.isOpen)
                    Socket.WriteSocket("ignore_list");
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
    }
}
