/*
 * Runs the lobby mission window, a singleton pop panel with tabs for activities, achievements and
 * day missions. Open creates the prefab under Lobby's UITop when no instance exists, then passes
 * it and the page to UIPanelManager.OpenAfterRemoveAll. OpenPopUI selects that tab. Each tab
 * change sends a socket request for that tab's data. The replies arrive as Client events, and
 * these rebuild the matching list from Client's cached collections if that panel is active.
 * Claiming a reward shows U_RewardUI with a refresh callback, and tutorial steps 301 to 303 are
 * advanced along the way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.V3
{
    public class U_Mission : UGUISingleton<U_Mission>, IPopPanel
    {
        /// <summary>
        /// The values match tab PageNum by cast: 0 activity, 1 achievement, 2 random mission, 3
        /// one-day mission, which takes the default branch with no request.
        /// </summary>
        public enum MissionPageType
        {
            Activite,
            Achievement,
            RandomMission,
            OneDayMission
        }

        private const string PREFAB_PATH = "UGUIPrefab/UI/Mission";
        public Canvas Content;
        public UGUIClipHelpper AchievemnetPanel;
        public UGUIClipHelpper AcitityPanel;
        public UGUIClipHelpper MissionPanel;
        public U_MissionOneDay OneMission;
        public Image AchievemnetNotification;
        public Image AcitityNotification;
        public Image MissionNotification;
        public UGUITab TabGroup;
        /// <summary>
        /// 判斷是否在新手教學中
        /// </summary>
        public bool IsNewBie
        {
            get {
                return TeachManager.Guideing;
            }
        }
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.MISSION; }
        }
        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
            // args[0] must be a boxed int page index. An empty array or a non-int value makes this
            // cast throw.
            TabGroup.Open((int)args[0], true);
            TeachManager.StepEndGoNext(301);
        }
        public void ClosePopUI()
        {
            Lobby.GetExclamationPrompt();
            IsVisible = false;
        }

        public static void Open(int page)
        {
            // After AddPrefab, Instance is checked again because it is only non-null if the prefab
            // created the singleton. If it did not, the error is logged and OpenAfterRemoveAll is
            // still reached with null.
            if (Instance == null)
            {
                if (Lobby.Instance.UITop != null)
                {
                    uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load(PREFAB_PATH) as GameObject);
                
                }
                else
                {
                    Debug.LogError("LobbyCanvas is Null Not Create");
                    return;
                }
                if (Instance == null)
                {
                    Debug.LogError(PREFAB_PATH + "Loading Is Null");
                }
            }

            UIPanelManager.OpenAfterRemoveAll(Instance, page);
        }
        protected override void Awake()
        {
            base.Awake();
            // Every subscription here has a matching removal in OnDestroy, so a new handler needs
            // both.
            TabGroup.OnTabChanged += TabGroup_OnTabChanged;
           
            Client.Instance.OnActivityInfo += Instance_OnActivityInfo;
            Client.Instance.OnAchievement += Instance_OnAchievement;
            Client.Instance.OnEveryDayMission += Instance_OnEveryDayMission;
            Client.Instance.OnGiveUpMission += Instance_OnGiveUpMission;
            Client.Instance.OnBuyMission += Instance_OnBuyMission;
            Client.Instance.OnFinishAchievement += Instance_OnFinishAchievement;
            Client.Instance.OnReceiveActivityReward += Instance_OnReceiveActivityReward;
            Client.Instance.OnCompleteMission += Instance_OnDayMissionAcceptReward;
            Client.Instance.OnExclamationPrompt += OnExclamation;
            // The teach-end handler is hooked only if the tutorial is running at Awake. OnDestroy
            // removes it only if Guideing is still true at that point.
            if (TeachManager.Guideing)
            {
                TeachManager.Instance.OnTeachEnd += Instance_OnTeachEnd;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TabGroup.OnTabChanged -= TabGroup_OnTabChanged;
           
            Client.Instance.OnActivityInfo -= Instance_OnActivityInfo;
            Client.Instance.OnAchievement -= Instance_OnAchievement;
            Client.Instance.OnEveryDayMission -= Instance_OnEveryDayMission;
            Client.Instance.OnGiveUpMission -= Instance_OnGiveUpMission;
            Client.Instance.OnBuyMission -= Instance_OnBuyMission;
            Client.Instance.OnFinishAchievement -= Instance_OnFinishAchievement;
            Client.Instance.OnReceiveActivityReward -= Instance_OnReceiveActivityReward;
            Client.Instance.OnCompleteMission -= Instance_OnDayMissionAcceptReward;
            Client.Instance.OnExclamationPrompt -= OnExclamation;
            // Drops the mission lists cached on Client when the window goes away.
            Client.Instance.ActivityMission = null;
            Client.Instance.AchievementMission = null;
            Client.Instance.RandomMission = null;
            if (TeachManager.Guideing)
            {
                TeachManager.Instance.OnTeachEnd -= Instance_OnTeachEnd;
            }
        }

        void TabGroup_OnTabChanged(UGUITabButton btn)
        {
            // Halts scrolling on all three lists before the content switches.
            AchievemnetPanel.StopMovement();
            AcitityPanel.StopMovement();
            MissionPanel.StopMovement();
            // The one-day mission view is shown only on page 2, the random mission tab, so it
            // appears next to that list.
            OneMission.IsVisible = btn.PageNum == 2;
            switch ((MissionPageType)btn.PageNum)
            {
                case MissionPageType.Activite:
                    RefreshActivity();
                    break;
                case MissionPageType.Achievement:
                    RefreshAchievenment();
                    break;
                case MissionPageType.RandomMission:
                    RefreshDayMission();
                    break;
                default:
                    break;
            }
            // Tab dragging stays off during the tutorial. Instance_OnTeachEnd turns it back on.
            TabGroup.draggable = !IsNewBie;
            // Re-reads the three notification flags from SessionInfo. The empty array is ignored.
            OnExclamation(new string[0]);

        }

        void Instance_OnAchievement()
        {
            // The list is rebuilt only while its panel is active. Opening the tab sends a fresh
            // request anyway.
            if (AchievemnetPanel.IsActive())
            {
                AchievemnetPanel.Virtualize(Client.Instance.AchievementMission, true);
            }
            // Vertical scrolling of the achievement list is locked while the tutorial runs.
            if (IsNewBie)
            {
                AchievemnetPanel.vertical = false;
            }
            else
            {
                AchievemnetPanel.vertical = true;
            }
            // Advances the tutorial once achievement data has arrived.
            TeachManager.StepEndGoNext(302);
        }

        void Instance_OnActivityInfo()
        {
           
            if (AcitityPanel.IsActive())
            {
                AcitityPanel.Virtualize(Client.Instance.ActivityMission, true);
            }
        }

        /// <summary>
        /// The int argument is unused. The one-day view refreshes from Client.OneDayMission only
        /// while it is visible.
        /// </summary>
        void Instance_OnEveryDayMission(int obj)
        {
            if (MissionPanel.IsActive())
            {
                MissionPanel.Virtualize(Client.Instance.RandomMission, true);
            }
            if(OneMission.IsVisible)
            {
                OneMission.Refresh(Client.Instance.OneDayMission);
            }
        }

        void Instance_OnFinishAchievement()
        {
            // RefreshAchievenment is handed to the reward popup as its callback, so the
            // achievement list is re-requested through it.
            U_RewardUI.Open(new UnityAction(RefreshAchievenment), string.Empty, null);
            TeachManager.StepEndGoNext(303);
        }

        /// <summary>
        /// Giving up or buying a mission both only re-request the day mission list. The string
        /// argument is ignored.
        /// </summary>
        void Instance_OnGiveUpMission(string obj)
        {
            RefreshDayMission();
        }

        void Instance_OnBuyMission(string obj)
        {
            RefreshDayMission();
        }

        void Instance_OnDayMissionAcceptReward(string obj)
        {
            U_RewardUI.Open(new UnityAction(RefreshDayMission), string.Empty, null);
        }

        void Instance_OnReceiveActivityReward(int arg1, string arg2)
        {
            U_RewardUI.Open(new UnityAction(RefreshActivity), string.Empty, null);
        }

        void RefreshActivity()
        {
            // The reply comes back as Client.OnActivityInfo, which rebuilds the list. The two
            // Refresh methods below follow the same request-then-event pattern.
            NetworkManager.Instance.WriteSocket("get_activity_info");
            Lobby.GetExclamationPrompt();
        }

        void RefreshDayMission()
        {
            NetworkManager.Instance.WriteSocket("get_day_mission_info");
            Lobby.GetExclamationPrompt();
        }

        void RefreshAchievenment()
        {
            NetworkManager.Instance.WriteSocket("get_achievement_info");
            Lobby.GetExclamationPrompt();
        }
        
        void OnExclamation(string[] exclamationPrompts)
        {
            // Each badge is enabled straight from its SessionInfo flag, so a badge hides as soon
            // as its flag turns false.
            AcitityNotification.enabled = Client.Instance.SessionInfo.ActivityNotification;
            AchievemnetNotification.enabled = Client.Instance.SessionInfo.AchievementNotification;
            MissionNotification.enabled = Client.Instance.SessionInfo.RandomMissionNotification;
        }
        
        /// <summary>
        /// Undoes both tutorial locks set in TabGroup_OnTabChanged and Instance_OnAchievement.
        /// </summary>
        void Instance_OnTeachEnd()
        {
            TabGroup.draggable = true;
            AchievemnetPanel.vertical = true;
        }
    }
}
