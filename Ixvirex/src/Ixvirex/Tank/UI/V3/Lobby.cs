/*
 * Sets up the lobby scene and relays server replies to lobby panels. Awake attaches handlers to
 * Client.Instance events. Start sends socket requests for rewards, unlock levels, prompts and
 * owned tanks, and either opens the login announcement or runs OnLobbyInitialAfterShowAnnounce.
 * That method queues checks with WaitingProcessManager; each check settles its process type by
 * opening a UI or calling OnCloseUI, some at once and some only when the matching server reply
 * reaches a handler here. OnDestroy detaches the handlers, and Lobby2Blocker shows or hides a
 * blocking GameObject through a static call.
 */
using Ixvirex.Networking;
using System;
using System.Reflection.Emit;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public class Lobby : MonoSingleton<Lobby>
    {
        #region Lightmap
        /// <summary>
        /// Both lightmaps are handed to LobbySceneAnimator.Initial in Start.
        /// </summary>
        [SerializeField] private SceneLightMapData LobbyLightmap;
        [SerializeField] private SceneLightMapData GarageLightmap;
        #endregion

        /// <summary>
        /// Animator trigger IDs for "startTrigger" and "endTrigger", computed once in Awake.
        /// </summary>
        private int mFadeInHash;
        private int mFadeOutHash;

        public RectTransform UIRoot;
        public RectTransform UISys;
        public RectTransform UITop;
        public RectTransform UITutorial;
        /// <summary>
        /// Compared by exact string match against each entry of an exclamation prompt reply to
        /// decide whether the reward notify mark is lit.
        /// </summary>
        private const string REWARD = "gift_box";
        /// <summary>
        /// Static, so it lives beyond any one Lobby instance; OnLobbyInitialAfterShowAnnounce
        /// consumes it once and resets it to false.
        /// </summary>
        public static bool isTacticsBuyTank=false;

        [SerializeField] private Canvas m_UICanvas;
        [SerializeField] private Job m_Job;
        [SerializeField] private Info m_Info;
        [SerializeField] private Sidebar m_Sidebar;
        [SerializeField] private MainMenu m_MainMenu;

        public Job Job { get { return m_Job; } }
        public Info Info { get { return m_Info; } }
        public Sidebar SideBar { get { return m_Sidebar; } }
        public MainMenu MainMenu { get { return m_MainMenu; } }

        /// <summary>
        /// Within this class it is set only in OnLobbyInitialAfterShowAnnounce, to 1, right before
        /// the garage button click. NonSerialized keeps it out of saved inspector data.
        /// </summary>
        [NonSerialized]
        public int ActionWhenOpenGarage;
        [NonSerialized]
        public int ActionWhenOpenPrepareBattle;

        /// <summary>
        /// base.Awake runs first so the singleton is in place. Unity calls Awake before Start, so
        /// every reply handler is attached before Start sends the requests those handlers answer.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            LobbyData.EnsureInstance();
            mFadeInHash = Animator.StringToHash("startTrigger");
            mFadeOutHash = Animator.StringToHash("endTrigger");

            GoogleTracker.LogScreen("大廳場景");

            Client.Instance.OnLobbyAnnounce += Instance_OnLobbyAnnounce;
            Client.Instance.OnCheckUsualQuestionare += Instance_OnCheckUsualQuestionare;
            Client.Instance.OnUsualQuestionareWebsite += Instance_OnUsualQuestionareWebsite;
            Client.Instance.OnCmdLockLv += Instance_OnCmdLockLv;
            Client.Instance.OnExclamationPrompt += Instance_OnExclamationPrompt;
            Client.Instance.OnNewbieGiftpack += Instance_OnNewbieGiftpack;
            Client.Instance.OnNewbiePettyGiftpack += Instance_OnNewbiePettyGiftpack;
            Client.Instance.OnCoinGiftpack += Instance_OnCoinGiftpack;
            Client.Instance.OnTeachStep += Instance_OnTeachStep;
            Client.Instance.OnNewRoleLvGiftInfo += Instance_OnNewRoleLvGiftInfo;
            Client.Instance.OnNewRoleLoginRewardInfo += Instance_OnNewRoleLoginRewardInfo;
        }

        /// <summary>
        /// The login and level reward requests go out before the announcement decision. Replies
        /// arrive later through the handlers attached in Awake.
        /// </summary>
        void Start()
        {
            CheckNewUserLoginReward();
            CheckNewbieLevelReward();

            LobbySceneAnimator.Initial(LobbyLightmap, GarageLightmap);

            // After a login the announcement UI opens first. Otherwise the post-announcement setup
            // runs at once.
            if (NewAnnounceUI.FromLogin)
            {
                NewAnnounceUI.OpenUI();
            }
            else
            {
                OnLobbyInitialAfterShowAnnounce();
            }
            PlayMusic();
            GetUnlockLevelFromServer();
            MapDownloader.Initial();
            // Attached here rather than in Awake, but OnDestroy removes it along with the others.
            Client.Instance.OnRankPlayerInfo += OpenPlayerStatUI;

            // Only when the session status code is 3 does the client send new_role, with nickname
            // and country formatted as a two-element quoted array.
            if (Client.Instance.SessionStatusCode == 3)
            {
                NetworkManager.Instance.WriteSocket(string.Format("new_role [\"{0}\",\"{1}\"]", Client.Instance.SessionInfo.Nickname, Client.Instance.SessionInfo.Country));
            }

            GetExclamationPrompt();

            NetworkManager.Instance.WriteSocket("get_tank_own_info");
        }

        /// <summary>
        /// Every handler attached in Awake and Start is removed here. Otherwise Client.Instance
        /// would keep calling into this destroyed component and its panels.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Client.Instance.OnRankPlayerInfo -= OpenPlayerStatUI;
            Client.Instance.OnLobbyAnnounce -= Instance_OnLobbyAnnounce;
            Client.Instance.OnCheckUsualQuestionare -= Instance_OnCheckUsualQuestionare;
            Client.Instance.OnUsualQuestionareWebsite -= Instance_OnUsualQuestionareWebsite;
            Client.Instance.OnCmdLockLv -= Instance_OnCmdLockLv;
            Client.Instance.OnExclamationPrompt -= Instance_OnExclamationPrompt;
            Client.Instance.OnNewbieGiftpack -= Instance_OnNewbieGiftpack;
            Client.Instance.OnNewbiePettyGiftpack -= Instance_OnNewbiePettyGiftpack;
            Client.Instance.OnCoinGiftpack -= Instance_OnCoinGiftpack;
            Client.Instance.OnTeachStep -= Instance_OnTeachStep;
            Client.Instance.OnNewRoleLvGiftInfo -= Instance_OnNewRoleLvGiftInfo;
            Client.Instance.OnNewRoleLoginRewardInfo -= Instance_OnNewRoleLoginRewardInfo;
            IapDatabase.RemoveData();

            // PrivilegeControls may be null, so it is cleared only when present.
            if (dfInputManager.PrivilegeControls != null)
            {
                dfInputManager.PrivilegeControls.Clear();
            }
        }

        /// <summary>
        /// Resets the scene to its root view, removes all open panels before opening SingleModeUI,
        /// then queues the startup checks.
        /// </summary>
        public void OnLobbyInitialAfterShowAnnounce()
        {
            MonoSingleton<LobbySceneAnimator>.Instance.RootScene();
            
            UIPanelManager.OpenAfterRemoveAll(MonoSingleton<SingleModeUI>.Instance);
            CheckGiftpackInfo();

            // Six process types are queued with their callbacks. Each callback must finish its own
            // type by opening a UI or calling OnCloseUI, either directly or from the server reply
            // handler.
            MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.NewbieGame, CheckReconnectTurorial);
            MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.TeachManager, RequestTeachStep);
            MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.Announce, CheckNewVersion);
            MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.Questionnaire, CheckQuestionnaire);
            MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.Coupon, CheckCoupon);
            MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.ContentUnlock, CheckContentUnlock);
        
            // The flag is consumed once: the garage opens with action 1 and the flag is cleared,
            // so re-entering the lobby does not repeat it.
            if (isTacticsBuyTank)
            {
                ActionWhenOpenGarage = 1;
                MainMenu.GaragaBtn_Click();
                isTacticsBuyTank = false;
            }
        }

        private void OpenPlayerStatUI()
        {
            U_PersonalInfoUI.Open(U_PersonalInfoUI.PageType.OtherState);
        }

        public void LobbyCanvas(bool show)
        {
            m_UICanvas.enabled = show;
        }

        private static void PlayMusic()
        {
            SoundMgr.PlayMusic("lobby_OGG", true);
        }

        private void Instance_OnExclamationPrompt(string[] exclamationPrompts)
        {
            // The notify mark is on only if some prompt equals REWARD exactly. For example,
            // ["gift_box"] turns it on, and an empty array turns it off.
            m_Info.SetRewardNotify(Array.Exists(exclamationPrompts, (m) => { return m == REWARD; }));
        }

        public static void GetExclamationPrompt()
        {
            NetworkManager.Instance.WriteSocket("exclamation_prompt");
        }

        /// <summary>
        /// The Coupon step either opens the coupon UI or closes immediately when there is nothing
        /// to show.
        /// </summary>
        private void CheckCoupon()
        {
            if (CouponUGUI.ShowCoupon)
            {
                CouponUGUI.Open(true);
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Coupon);
            }
        }

        private void CheckContentUnlock()
        {
            // Same pattern for the ContentUnlock step: open the UI if the check says so, otherwise
            // close the step.
            if(ContentUnlockUI.CheckShowContentUnlock())
            {
                ContentUnlockUI.OpenUI();
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.ContentUnlock);
            }
        }

        private void CheckReconnectTurorial()
        {
            // Status code 2 opens a confirm box with the inf107 text. One callback closes the
            // NewbieGame step and the other auto-joins game -99. Any other status closes the step
            // straight away.
            if (Client.Instance.SessionStatusCode == 2)
            {
                CheckBoxUI.OpenUI(string.Empty, dfGuiTools.GetLang("inf107"),
                    () =>
                    {
                        MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.NewbieGame);
                    },
                    () =>
                    {
                        Client.Instance.AutoJoinGame(-99);
                    },
                    string.Empty, string.Empty, TextAnchor.MiddleCenter);
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.NewbieGame);
            }
        }

        public void CheckNewVersion()
        {
            // The reply arrives in Instance_OnLobbyAnnounce, which opens the announcement or
            // closes the Announce step.
            NetworkManager.Instance.WriteSocket("lobby_announce_new");
        }

        private void RequestTeachStep()
        {
            // The reply arrives in Instance_OnTeachStep, which either starts a lesson or closes
            // the TeachManager step.
            TeachManager.RequestTeachStep();
        }

        private void GetUnlockLevelFromServer()
        {
            // The reply is handled by Instance_OnCmdLockLv.
            NetworkManager.Instance.WriteSocket("cmd_lock_lv");
        }

        private void CheckGiftpackInfo()
        {
            int tempLv;
            // giftpack_info is requested only when BeginnerFirstStoreReward is unlocked. The out
            // level is discarded.
            if(CheckUIUnlock.CheckUnlock(AchievementLink.Link.BeginnerFirstStoreReward, out tempLv, false))
            {
                NetworkManager.Instance.WriteSocket("giftpack_info");
            }
        }

        public void CheckQuestionnaire()
        {
            // A stored 0 (the default) asks the server. Any other value closes the Questionnaire
            // step without a request. The reply handler writes 1 once the survey is filled in or
            // shown.
            int checking = AccountPrefs.GetInt("isShowCheckQuestionare", 0);
            if (checking == 0)
            {
                NetworkManager.Instance.WriteSocket("check_usual_questionare");
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Questionnaire);
            }
        }

        public void GetQuestionnaire()
        {
            NetworkManager.Instance.WriteSocket("usual_questionare_website");
        }

        private void CheckNewbieLevelReward()
        {
            NetworkManager.Instance.WriteSocket("new_role_lv_gift_info");
        }

        public void CheckNewUserLoginReward()
        {
            NetworkManager.Instance.WriteSocket("new_role_login_gift_info");
        }

        #region Server Request

        void Instance_OnCheckUsualQuestionare(bool isFillIn, int playCount, string url)
        {
            if (isFillIn)//若已填寫
            {
                AccountPrefs.SetInt("isShowCheckQuestionare", 1);
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Questionnaire);
                return;
            }

            // For example, playCount 8 gives index 7 and opens the survey, while playCount 7 gives
            // index 6 and only closes the step.
            int playCountIndex = playCount - 1;//playCount = 1 相當於 playCountIndex = 0

            if (playCountIndex >= 7) //若滿7場且未填寫
            {
                QuestionnaireUI.OpenUI(url);
                // After the survey has been shown once, the stored flag stops CheckQuestionnaire
                // from asking again.
                AccountPrefs.SetInt("isShowCheckQuestionare", 1);
            }
            else//若未達門檻且未填寫
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Questionnaire);
            }
        }

        void Instance_OnUsualQuestionareWebsite(string url)
        {
            QuestionnaireUI.OpenUI(url);
        }

        void Instance_OnLobbyAnnounce()
        {
            if (Client.Instance.LobbyAnnounce != null)
            {
                AnnounceUI.OpenUI(Client.Instance.LobbyAnnounce);
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Announce);
            }
        }

        /// <summary>
        /// The unlock table is loaded first. SingleModeUI re-checks its lock state only if it
        /// currently exists.
        /// </summary>
        void Instance_OnCmdLockLv(Dictionary<string, object> dict)
        {
            CheckUIUnlock.Initial(dict);
            if (MonoSingleton<SingleModeUI>.Instance != null)
            {
                MonoSingleton<SingleModeUI>.Instance.CheckUILockState();
            }
        }

        void Instance_OnNewbieGiftpack(bool isShow, bool isPettyVisible)
        {
            // The flag is stored in every case. The button is shown and the event is logged only
            // when the petty giftpack is not visible.
            m_Info.IsShowNewbieGiftpackBtn = isShow;
            if(!isPettyVisible)
            {
                m_Info.ShowNewbieGiftpackBtn(isShow);
                string msg = string.Format("是否顯示新手首儲禮包 : Level : {0}, Show : {1}",Client.Instance.SessionInfo.Level, isShow ? 1 : 0);
                GoogleTracker.NewBieGiftpackEvent("是否顯示新手首儲禮包 : Level : {0}, Show : {1}", msg);
            }
        }

        void Instance_OnNewbiePettyGiftpack(bool isShow)
        {
            // The flag stored here is read back in Instance_OnCoinGiftpack. A true value triggers
            // the coin_giftpack request that leads there.
            m_Info.IsShowPettyGiftpackBtn = isShow;
            if (isShow)
            {
                NetworkManager.Instance.WriteSocket("coin_giftpack");
            }
        }

        void Instance_OnCoinGiftpack(int remainTime, string bannerUrl)
        {
            DateTime now = DateTime.Now;
            // The second DateTime.Now is read after now, so the test in practice holds only for a
            // positive remainTime.
            if (now.AddSeconds(remainTime) > DateTime.Now)
            {
                m_Info.ShowPettyGiftpackBtn(m_Info.IsShowPettyGiftpackBtn);
                m_Info.SetPettyGiftpackTime(remainTime);

                bool isFirstShow = AccountPrefs.GetInt("PettyGiftpackFirstShow", 1) == 1;

                // 1800 seconds is 30 minutes. For example, remainTime 1200 counts as soon to
                // expire, so the popup is queued when the tip setting is on, even after the first
                // showing.
                bool isSoonExpire = remainTime < 1800;
                bool isTipEnabled = AccountPrefs.GetInt("PettyGiftpackExpireTip", 1) == 1;
                if (isFirstShow || (isSoonExpire && isTipEnabled))
                {
                    MonoSingleton<WaitingProcessManager>.Instance.AddWaitingUI(WaitingProcessManager.ProcessType.PettyGiftpack, () =>
                    {
                        NewbiePettyGiftUI.OpenUI(isSoonExpire);
                        // The first-show flag is cleared only when the queued popup actually
                        // opens. Later popups then come only from the expiry tip.
                        AccountPrefs.SetInt("PettyGiftpackFirstShow", 0);
                    });
                }
            }
        }

        void Instance_OnTeachStep(int index)
        {
            // 確認教學進度
            if (index < 0)
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.TeachManager);
                return;
            }
            else if (index > 5)
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.TeachManager);
                return;
            }
            SessionInfo myInfo = Client.Instance.SessionInfo;

            // At level 2 or below, lessons 0 to 3 run. Below level 2, index 0 becomes 1, so lesson
            // 0 runs only at level 2 with the level reward notify set. Otherwise the unchanged
            // index runs.
            if (myInfo.Level <= 2 && index <= 3)
            {
                if (myInfo.Level == 2 && index == 0 && NewbieLevelRewardUI.isShowNotify)
                {
                    TeachManager.StartTeach(index);
                }
                else if (myInfo.Level < 2 && index == 0)
                {
                    TeachManager.StartTeach(++index);
                }
                else
                {
                    TeachManager.StartTeach(index);
                }
            }
            //三等教學 與新手教學完成
            else if (myInfo.Level >= 3 && index >= 4 && index <= 5)
            {
                MonoSingleton<SingleModeUI>.Instance.GotoTargetMode(SingleModeUI.GameMode.ExperienceMode, false, false);
                if (NewUserBonusUI.DayState == 2)
                {
                    TeachManager.StartTeach(index);
                }
                else
                {
                    TeachManager.StartTeach(++index);
                }
            }
            else
            {
                // Other pairs close the step. For example, level 2 with index 4, or level 3 with
                // index 2.
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.TeachManager);
            }
        }

        private void Instance_OnNewRoleLvGiftInfo(Dictionary<string, object>[] objsList)
        {
            // The button is made visible whatever the list holds.
            NewbieLevelRewardUI.SetLevelReward(objsList);
            m_Info.SetLevelRewardVisible(true);
        }

        private void Instance_OnNewRoleLoginRewardInfo(Dictionary<string, object> objsList)
        {
            // Old reward data is cleared first, so an empty reply leaves nothing stale and hides
            // the button.
            NewUserBonusUI.RewardData.Clear();
            if (objsList.Count > 0)
            {
                NewUserBonusUI.SetReward(objsList);
                // A flag value of 2 passes 0 to AlarmPush. Any other value, or a missing flag
                // (default 0), passes 1.
                if (Utility.GetIntValue(NewUserBonusUI.RewardData, "flag", 0) == 2)
                {
                    NewUserBonusUI.AlarmPush(0);
                }
                else
                {
                    NewUserBonusUI.AlarmPush(1);
                }
                m_Info.ShowNewUserBonusBtn(true);
                // The bonus UI is refreshed only if it already exists.
                if (MonoSingleton<NewUserBonusUI>.Instance != null)
                {
                    MonoSingleton<NewUserBonusUI>.Instance.RefreshUI();
                }
            }
            else
            {
                Info.ShowNewUserBonusBtn(false);
            }
        }
        #endregion

        #region debug
        /// <summary>
        /// Inspector context menu entries that toggle the lobby canvas.
        /// </summary>
        [ContextMenu("show")]
        void _Show()
        {
            LobbyCanvas(true);
        }
        [ContextMenu("hide")]
        void _Hide()
        {
            LobbyCanvas(false);
        }
        #endregion
        /// <summary>
        /// Public image file names for currency icons and button styles.
        /// </summary>
        public const string COIN = "lobby_Tcoin.png";
        public const string GOLD = "lobby_goldcoin.png";

        public const string BLUE_BTN = "Common-btn_default.png";
        public const string YELLOW_BTN = "Common-btn_buy.png";
        public const string ORANGE_BTN = "Common-btn_use.png";
        public const string RED_BTN = "Common-btn_warning.png";
        public const string GRAY_BTN = "Common-btn_disabled.png";
    }

    /// <summary>
    /// Needs a Lobby2 component on the same object and holds the blocker GameObject that SetBlocker
    /// toggles.
    /// </summary>
    [RequireComponent(typeof(global::Lobby2))]
    [NullCheckable]
    public class Lobby2Blocker : MonoSingleton<Lobby2Blocker>
    {
        [SerializeField] private GameObject Blocker;

        /// <summary>
        /// Does nothing when no Lobby2Blocker instance exists. Otherwise it activates or
        /// deactivates the blocker to match the argument.
        /// </summary>
        public static void SetBlocker(bool block)
        {
            if (MonoSingleton<Lobby2Blocker>.Instance != null)
            {
                MonoSingleton<Lobby2Blocker>.Instance.Blocker.SetActive(block);
            }
        }
    }
}
