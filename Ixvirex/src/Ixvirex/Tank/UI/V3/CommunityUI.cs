/*
 * Hosts the tabbed community window and switches between its six pages. On first use OpenUI loads
 * and instantiates the prefab, whose Awake registers the instance, and then hands it to the
 * pop-panel manager. A push open shows the canvas, refreshes the notification dots and opens the
 * first tab. Each tab click closes the previous page and opens the page for the tab's index.
 * SetNotify keeps the invite and mailbox dots in line with the session flags, including on every
 * exclamation prompt event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class CommunityUI : MonoBehaviour, IPopPanel
    {
        /// <summary>
        /// Members follow tab index order: button.page 0 selects FriendList and 5 selects
        /// Blacklist, so reordering them changes which page each tab opens.
        /// </summary>
        public enum TabType
        {
            FriendList,
            FriendRank,
            FriendInvite,
            Mailbox,
            Search,
            Blacklist
        }


        //--Component--//
        [SerializeField]
        private Canvas m_Canvas = null;
        [SerializeField]
        private GraphicRaycaster m_Graphic = null;
        [SerializeField]
        private FriendListPage m_FriendList = null;
        [SerializeField]
        private FriendRankPage m_FriendRank = null;
        [SerializeField]
        private FriendInvitePage m_FriendInvite = null;
        [SerializeField]
        private MailboxPage m_Mailbox = null;
        [SerializeField]
        private SearchPage m_Search = null;
        [SerializeField]
        private BlacklistPage m_Blacklist = null;
        [SerializeField]
        private Image m_InviteNotify = null;
        [SerializeField]
        private Image m_MailboxNotify = null;
        [SerializeField]
        private global::Tab m_Tab = null;

        //--Function--//
        private static CommunityUI mInstance = null;
        /// <summary>
        /// The page most recently opened by a tab click; BlacklistPage compares its PageType to
        /// ignore replies that arrive after a tab switch.
        /// </summary>
        public ICommunityPage CurrentPage;

        public static CommunityUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        public static bool isOpen
        {
            get
            {
                // Visibility is tracked by the canvas's enabled flag, since ShowUI toggles the
                // canvas and raycaster rather than the game object.
                return Instance != null ? Instance.m_Canvas.enabled : false;
            }
        }

        void Awake()
        {
            mInstance = this;
            // The pages read the lists that CommunityData caches from the replies.
            CommunityData.EnsureInstance();
            m_Tab.OnTabCallback += OnTabClick;
            Client.Instance.OnExclamationPrompt += Instance_OnExclamationPrompt;
        }

        void OnDestroy()
        {
            mInstance = null;
            m_Tab.OnTabCallback -= OnTabClick;
            Client.Instance.OnExclamationPrompt -= Instance_OnExclamationPrompt;
        }

        static void CreateInstance()
        {
            GameObject loadObj = UnityEngine.Resources.Load("Prefab/Lobby3/Community/CommunityUI", typeof(UnityEngine.GameObject)) as GameObject;
            if (loadObj == null)
            {
                DebugHelper.LogError("The CommunityUI prefab is not exist !!!");
                return;
            }

            // Without the lobby's top layer nothing is created, and OpenUI then finds no instance
            // and opens nothing.
            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if (parent != null)
            {
                GameObject obj = uGUITools.AddPrefab(parent, loadObj);
                if (obj == null)
                    DebugHelper.LogError("CommunityUI create game object error !!!");
            }
        }

        #region IPopPanel 成员

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.COMMUNITY;
            }
        }

        #endregion

        //--Function--//
        public static void OpenUI()
        {
            if (Instance == null)
                CreateInstance();
            // Checked again because CreateInstance can return without creating anything, for
            // example when the prefab cannot be loaded.
            if (Instance != null)
                UIPanelManager.Open(Instance, true);
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
            // Only a push open resets to the first tab; any other open keeps the page that was
            // already showing.
            if (isPush)
            {
                SetNotify();
                m_Tab.Open(0, true);
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        void OnTabClick(TabButton button)
        {
            if (CurrentPage != null)
                CurrentPage.Close();

            // A page value outside the enum matches no case, so CurrentPage keeps the previous
            // page and that page is opened again.
            TabType type = (TabType)button.page;
            switch (type)
            {
                case TabType.FriendList:
                    CurrentPage = m_FriendList;
                    break;
                case TabType.FriendRank:
                    CurrentPage = m_FriendRank;
                    break;
                case TabType.FriendInvite:
                    CurrentPage = m_FriendInvite;
                    break;
                case TabType.Mailbox:
                    CurrentPage = m_Mailbox;
                    break;
                case TabType.Search:
                    CurrentPage = m_Search;
                    break;
                case TabType.Blacklist:
                    CurrentPage = m_Blacklist;
                    break;
            }

            CurrentPage.Open();
            SetNotify();
        }

        public void SetNotify()
        {
            if (isOpen && CurrentPage != null)
            {
                bool hasInviteNotifi = Client.Instance.SessionInfo.FriendInviteNotification;
                bool hasMailboxNotifi = Client.Instance.SessionInfo.MailboxNotification;

                // On the invite tab the dot can only be switched off, so a new invite that arrives
                // while that tab is shown does not light the tab's own dot. On any other tab the
                // dot mirrors the flag, and the mailbox dot below follows the same rule.
                if (CurrentPage.PageType == TabType.FriendInvite)
                {
                    if (!hasInviteNotifi)
                        m_InviteNotify.enabled = hasInviteNotifi;
                }
                else
                    m_InviteNotify.enabled = hasInviteNotifi;

                if (CurrentPage.PageType == TabType.Mailbox)
                {
                    if (!hasMailboxNotifi)
                        m_MailboxNotify.enabled = hasMailboxNotifi;
                }
                else
                    m_MailboxNotify.enabled = Client.Instance.SessionInfo.MailboxNotification;
            }
            else
            {
                // When the window is closed or no page has been opened yet, both dots simply
                // mirror the session flags.
                m_InviteNotify.enabled = Client.Instance.SessionInfo.FriendInviteNotification;
                m_MailboxNotify.enabled = Client.Instance.SessionInfo.MailboxNotification;
            }
        }

        public void OpenSendMail(SendMailUI.SendType type, string receiver = "", string title = "")
        {
            SendMailUI.OpenUI(type, receiver, title);
        }

        private void Instance_OnExclamationPrompt(string[] exclamationPrompts)
        {
            SetNotify();
        }
    }
}
