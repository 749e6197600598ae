/*
 * Hosts the profile window, whose tabs switch between the state page (MyStateUI2) and the account
 * page (MyAccountUI2). Open creates the panel under the lobby's UITop if needed and hands a
 * PageType to UIPanelManager, which reaches OpenPopUI as args[0]. That value picks the tab,
 * whether the tab buttons show and which page loads. The window raises Lobby2Blocker while open
 * and lowers it on close.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 個人資料總覽畫面
    /// </summary>
    public class U_PersonalInfoUI : UGUISingleton<U_PersonalInfoUI>, IPopPanel
    {
        /// <summary>
        /// 使用的 Prefab 位置
        /// </summary>
        private const string PREFAB_PATH = "UGUIPrefab/UI/PersonalInfoUI";

        /// <summary>
        /// 關閉按鍵
        /// </summary>
        public Button CloseBtn;
        /// <summary>
        /// 切換分頁頁籤
        /// </summary>
        public UGUITab Tab;
        /// <summary>
        /// 帳號管理畫面
        /// </summary>
        public MyAccountUI2 AccountUI;
        /// <summary>
        /// 個人狀態畫面
        /// </summary>
        public MyStateUI2 MyStateUI;

        private PageType mPageType;

        #region IPopPanel
        public UIEnum.UI UID { get { return UIEnum.UI.PERSONALINFO; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
            // OtherState (2) opens tab 0, the state tab; Mystate (0) and Account (1) open the tab
            // with their own number. Tab buttons are hidden only for OtherState, and OpenMyInfoUI
            // shows them again for the own page.
            int tabIndex = ((int)args[0] == 2) ? 0 : (int)args[0];
            mPageType = (PageType)((int)args[0]);
            for (int i = 0; i < Tab.Tabs.Count; i++)
            {
                Utility.SetActive(Tab.Tabs[i], (mPageType != PageType.OtherState));
            }
            switch (mPageType)
            {
                // 我的狀態
                case PageType.Mystate:
                    MyStateUI.OpenMyInfoUI();
                    break;
                // 帳號管理
                case PageType.Account:
                    AccountUI.OnVisible(false);
                    break;
                case PageType.OtherState:
                    MyStateUI.OpenOtherInfoUI();
                    break;
            }
            Tab.Open(tabIndex, true);
            // The blocker stays up until ClosePopUI or the close button lowers it.
            Lobby2Blocker.SetBlocker(true);
            uGUITools.BringToFront(base.transform);
        }

        public void ClosePopUI()
        {
            IsVisible = false;
            Lobby2Blocker.SetBlocker(false);
        }

        #endregion

        /// <summary>
        /// 預設開啟方式
        /// </summary>
        public static void Open(PageType page)
        {
            // Instantiate Prefab if it was not created before
            if (U_PersonalInfoUI.Instance == null)
            {
                // Without a lobby UITop to parent to, the window is neither created nor opened.
                if (MonoSingleton<Lobby>.Instance != null && MonoSingleton<Lobby>.Instance.UITop != null)
                {
                    uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, Resources.Load(PREFAB_PATH) as GameObject);
                }
                else
                {
                    Debug.LogError("LobbyCanvas is Null Not Create");
                    return;
                }


                if (U_PersonalInfoUI.Instance == null)
                {
                    Debug.LogError("UGUIPrefab/UI/PersonalInfoUILoading Is Null");
                }
            }

            UIPanelManager.Open(U_PersonalInfoUI.Instance, true, page);
        }

        /// <summary>
        /// 開啟查看他人狀態
        /// </summary>
        public static void OpenOtherInfo()
        {
            // Requires an existing instance.
            UIPanelManager.OpenAfterRemoveAll(Instance, PageType.OtherState);
        }

        /// <summary>
        /// Shows or hides all tab buttons together; MyStateUI2.OpenMyInfoUI calls it with true.
        /// </summary>
        public void TabButtonVisble(bool isVisble)
        {
            for (int i = 0; i < Tab.Tabs.Count; i++)
            {
                Utility.SetActive(Tab.Tabs[i], isVisble);
            }
        }


        /// <summary>
        /// 頁籤種類
        /// </summary>
        public enum PageType
        {
            Mystate,
            Account,
            /// <summary>
            /// OtherState is 2, which OpenPopUI maps to tab 0.
            /// </summary>
            OtherState,
            // A loot-game opponent's profile, filled into SessionInfoUI and shown as another player's state.
            LootPlayerDetail = OtherState
        }


        protected override void Awake()
        {
            base.Awake();

            // Subscribed in Awake, so tab changes are handled from the first open.
            Tab.OnTabChanged += Tab_OnTabChanged;

            // Closing through this button lowers the blocker here as well as in ClosePopUI.
            CloseBtn.onClick.AddListener(() =>
                {
                    UIPanelManager.Close(this);

                    Lobby2Blocker.SetBlocker(false);
                });
        }

        /// <summary>
        /// Shows the tab's page: tab 0 the state (own or another player's), tab 1 the account.
        /// </summary>
        void Tab_OnTabChanged(UnityEngine.UI.UGUITabButton obj)
        {
            MyStateUI.OnVisible(obj.PageNum == 0);
            Utility.SetActive(AccountUI, obj.PageNum == 1);
            if (obj.PageNum == 1)
            {
                // The account page gets OnVisible(false) on each switch to tab 1, the same call
                // made when the window opens on PageType.Account.
                AccountUI.OnVisible(false);
            }
        }
    }
}
