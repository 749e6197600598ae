/*
 * Runs the lobby leaderboard screen as a singleton. Initial either creates it from a Resources
 * prefab or reactivates it. RequestLeaderboardData then shows the select panel, slides in the
 * three board buttons and sends rank_button. The OnRankButton reply is parsed into three
 * LeaderboardData objects, one per LeaderboardBtn. A button click sends that board's command, and
 * the matching OnRank* reply goes through OnRankData, which updates the data, opens the content
 * panel and refreshes the Rank and Information tabs. Three PopPanel objects link visibility to
 * UIPanelManager: select, content, and an inner layer for the reward, hint and readme overlays.
 */
namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using Ixvirex.Networking;
    using Ixvirex.Tank.UI.Leaderboard;
    using System;
    using System.Collections.Generic;

    public class Leaderboard : MonoSingleton<Leaderboard>
    {
        /// <summary>
        /// Localization keys resolved through Localization2.GetLang; MATCH_IS_OVER, YOUR_GROUP_IS
        /// and LAST_UPDATE_TIME are read by LeaderboardBtn and Rank.
        /// </summary>
        public const string MATCH_IS_OVER = "rak015";

        public const string YOUR_GROUP_IS = "rak024";

        public const string DAYS = "inf051";

        public const string LAST_UPDATE_TIME = "rak025";

        /// <summary>
        /// Key for the text GetRankString returns when the rank is -1.
        /// </summary>
        const string OUT_OF_LEADERBOARD = "rak021";

        /// <summary>
        /// AccountPrefs key where LeaderboardBtn stores the last group id it showed the group hint
        /// for, so the hint appears once per group.
        /// </summary>
        public const string RECENT_GROUP_ID = "RECENT_GROUP_ID";

        /// <summary>
        /// Resources path of the prefab that Initial adds under the canvas when no instance exists
        /// yet.
        /// </summary>
        const string PREFAB = "Prefab/Lobby3/Leaderboard";

        Color32 COLOR = new Color32(127, 127, 127, 255);

        Color32 COLOR_SELECTED = Color.white;

        [SerializeField]
        Sprite TAB_BTN;
        [SerializeField]
        Sprite TAB_BTN_SELECTED;

        [SerializeField]
        RectTransform RectTrans;
        [SerializeField]
        CanvasGroup SelectLeaderboardGroup;
        [SerializeField]
        CanvasGroup LeaderboardGroup;

        [SerializeField]
        UGUITab Tab;
        [SerializeField]
        LeaderboardBtn HighScoreLeaderboardBtn;
        [SerializeField]
        LeaderboardBtn GroupLeaderboardBtn;
        [SerializeField]
        LeaderboardBtn GlobalLeaderboardBtn;
        /// <summary>
        /// RequestLeaderboardData resets these tweens and parks their targets far to the right;
        /// FadeInButtons then plays them in list order.
        /// </summary>
        [SerializeField]
        List<dfTweenVector2> BtnTweens;
        [SerializeField]
        Button BackBtn;
        [SerializeField]
        Information InformationTab;

        [SerializeField]
        public Rank RankTab;

        [SerializeField]
        public GameObject RewardPanel;
        [SerializeField]
        public Button RewardCloseBtn;

        [SerializeField]
        public GameObject HintPanel;
        [SerializeField]
        public Text HintLabel;
        [SerializeField]
        public Button HintCloseBtn;

        /// <summary>
        /// Panels handed to UIPanelManager; their open and close callbacks are built in Awake.
        /// </summary>
        public PopPanel SelectPopPanel;
        public PopPanel LeaderboardPopPanal;
        public PopPanel InnerPopPanel;

        /// <summary>
        /// Replaced wholesale by each OnRankButton reply, then updated in place by OnRankData when
        /// a single board's reply arrives.
        /// </summary>
        LeaderboardData mHighScoreData;
        LeaderboardData mGroupData;
        LeaderboardData mGlobalData;
        /// <summary>
        /// Kept so that a repeated request can stop a fade that is still running.
        /// </summary>
        Coroutine mFadeInCoroutine;

        /// <summary>
        /// LeaderboardBtn sets these flags just before it sends its board request. OnRankData reads
        /// them when the reply arrives to choose an overlay, and InnerPopPanel's close callback
        /// clears them.
        /// </summary>
        [NonSerialized]
        public bool ShowReward;

        [NonSerialized]
        public bool ShowHint;
        /// <summary>
        /// Already-formatted message shown in the hint panel when ShowHint is set.
        /// </summary>
        [NonSerialized]
        public string HintText = string.Empty;

        /// <summary>
        /// 初始化排行榜
        /// </summary>
        /// <param name="parent">Canvas</param>
        public static void Initial(RectTransform parent)
        {
            // Both branches must leave Instance non-null, because the lines after them dereference
            // it.
            if (MonoSingleton<Leaderboard>.Instance == null)
            {
                var prefab = Resources.Load<GameObject>(PREFAB);
                parent.AddPrefab(prefab);
            }
            else
            {
                MonoSingleton<Leaderboard>.Instance.gameObject.SetActive(true);
            }

            // The leaderboard is moved to the last sibling so it draws over the canvas's other
            // children. The request then starts, and the main menu's ranking notification is
            // cleared.
            MonoSingleton<Leaderboard>.Instance.RectTrans.SetAsLastSibling();
            MonoSingleton<Leaderboard>.Instance.RequestLeaderboardData();
            MonoSingleton<Lobby>.Instance.MainMenu.SetRankingNotification(false);
        }

        protected override void Awake()
        {
            base.Awake();

            // Opening the select panel also activates the root object before it shows the select
            // group; closing it only hides the group.
            SelectPopPanel = new PopPanel(UIEnum.UI.LEADERBOARD_SELECT, (isPush, args) => {
                RectTrans.gameObject.SetActive(true);
                SetCanvasGroupVisible(SelectLeaderboardGroup, true);
            }, () => {
                SetCanvasGroupVisible(SelectLeaderboardGroup, false);
            });

            // The content group is reparented under the lobby's UITop before it is shown, and
            // showing it hides the select group.
            LeaderboardPopPanal = new PopPanel(UIEnum.UI.LEADERBOARD_CONTENT, (isPush, args) => {
                MoveToUITop(LeaderboardGroup.transform);

                SetCanvasGroupVisible(SelectLeaderboardGroup, false);
                SetCanvasGroupVisible(LeaderboardGroup, true);
            }, () => {
                SetCanvasGroupVisible(LeaderboardGroup, false);
            });

            // The inner panel has no open action, because OnRankData activates the overlay itself
            // before opening it. On close, the content group is made visible again if a reward,
            // hint or readme overlay was up. Then both flags are reset and all three overlays are
            // hidden.
            InnerPopPanel = new PopPanel(UIEnum.UI.LEADERBOARD_INNER, (isPush, a) => {

            }, () => {

                if (ShowReward || ShowHint || InformationTab.LeagueReadmePanel.gameObject.activeInHierarchy)
                {
                    SetCanvasGroupVisible(LeaderboardGroup, true);
                }
                
                ShowReward = false;
                ShowHint = false;
                Utility.SetActive(InformationTab.LeagueReadmePanel, false);
                HintPanel.SetActive(false);
                RewardPanel.SetActive(false);
            });
        }

        void Start()
        {
            RewardCloseBtn.onClick.AddListener(RewardCloseBtn_Click);
            HintCloseBtn.onClick.AddListener(HintCloseBtn_Click);
            BackBtn.onClick.AddListener(() => {
                UIPanelManager.CloseLast();
            });
            // Page 0 shows the rank list and page 1 the information page; any other page hides
            // both.
            Tab.OnTabChanged += tabBtn =>
            {
                RankTab.Show(tabBtn.PageNum == 0);
                InformationTab.Show(tabBtn.PageNum == 1);
            };
            Client.Instance.OnRankButton += Instance_OnRankButton;
            Client.Instance.OnRankHighScore += Instance_OnRankHighScore;
            Client.Instance.OnRankGroups += Instance_OnRankGroups;
            Client.Instance.OnRankGlobal += Instance_OnRankGlobal;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The Client handlers are removed here. The content group, reward panel and hint panel
            // are destroyed explicitly, because MoveToUITop reparents them under UITop, outside
            // this object's hierarchy, so destroying this object would leave them behind.
            Client.Instance.OnRankButton -= Instance_OnRankButton;
            if (LeaderboardGroup)
                Destroy(LeaderboardGroup.gameObject);
            if (RewardPanel)
                Destroy(RewardPanel);
            if (HintPanel)
                Destroy(HintPanel);

            Client.Instance.OnRankHighScore -= Instance_OnRankHighScore;
            Client.Instance.OnRankGroups -= Instance_OnRankGroups;
            Client.Instance.OnRankGlobal -= Instance_OnRankGlobal;
        }

        /// <summary>
        /// On success, the dictionary is split into the three board datas and each button is
        /// refreshed. On failure nothing changes, and the buttons keep the loading state that
        /// WaitforRefresh gave them.
        /// </summary>
        void Instance_OnRankButton(bool success, Dictionary<string, object> dict, string errMsg)
        {
            if (success)
            {
                LeaderboardData.Parse(dict, out mHighScoreData, out mGroupData, out mGlobalData);

                HighScoreLeaderboardBtn.Refresh(mHighScoreData);
                GroupLeaderboardBtn.Refresh(mGroupData);
                GlobalLeaderboardBtn.Refresh(mGlobalData);
            }
        }

        /// <summary>
        /// All three board replies share OnRankData, each passing its own field by ref.
        /// </summary>
        void Instance_OnRankHighScore(int returnCode, Dictionary<string, object> data, string errMsg)
        {
            OnRankData(returnCode, ref mHighScoreData, data, errMsg);
        }

        void Instance_OnRankGroups(int returnCode, Dictionary<string, object> data, string errMsg)
        {
            OnRankData(returnCode, ref mGroupData, data, errMsg);
        }

        void Instance_OnRankGlobal(int returnCode, Dictionary<string, object> data, string errMsg)
        {
            OnRankData(returnCode, ref mGlobalData, data, errMsg);
        }

        /// <summary>
        /// Return code 1 means success: the data, if any, is merged into the board's existing
        /// object, the content panel is opened, and at most one overlay is shown, with reward
        /// taking precedence over hint. Code 2 looks errMsg up as a localization key and shows it
        /// in the hint panel. Any other code goes to LobbyAlert as a socket error.
        /// </summary>
        void OnRankData(int returnCode, ref LeaderboardData source, Dictionary<string, object> data, string errMsg)
        {
            if (returnCode == 1)
            {
                if (data != null)
                    source.Update(data);
                UIPanelManager.Open(LeaderboardPopPanal, true);

                if (ShowReward)
                {
                    RewardPanel.SetActive(true);
                    MoveToUITop(RewardPanel.transform);
                    UIPanelManager.Open(InnerPopPanel, false);
                }
                else if (ShowHint)
                {
                    HintLabel.text = HintText;
                    HintPanel.SetActive(true);
                    MoveToUITop(HintPanel.transform);
                    UIPanelManager.Open(InnerPopPanel, false);
                }

                // Both tabs get the new data before the tab control opens page 0, which Start's
                // OnTabChanged handler maps to the rank list.
                InformationTab.Refresh(source);
                RankTab.Refresh(source);
                Tab.Open(0, true);
            }
            else if (returnCode == 2)
            {
                HintLabel.text = Localization2.GetLang(errMsg);
                HintPanel.SetActive(true);
                MoveToUITop(HintPanel.transform);
                UIPanelManager.Open(InnerPopPanel, false);
            }
            else
            {
                LobbyAlert.AddSocketError(errMsg);
            }
        }

        /// <summary>
        /// Resets the screen to the select panel, puts the three buttons into their loading state
        /// and asks the server for the board summaries; the reply arrives in Instance_OnRankButton.
        /// </summary>
        public void RequestLeaderboardData()
        {
            UIPanelManager.OpenAfterRemoveAll(SelectPopPanel);
            BtnTweens.ForEach(t =>
            {
                // Each target is pushed 1e7 units to the right, keeping the button far off screen
                // until its tween plays.
                t.Reset();
                ((RectTransform)(object)t.Target.Component).anchoredPosition = Vector2.right * 1e7f;
            });

            // An earlier FadeInButtons run is stopped before the buttons play again.
            if (mFadeInCoroutine != null) StopCoroutine(mFadeInCoroutine);
            mFadeInCoroutine = StartCoroutine(FadeInButtons());

            HighScoreLeaderboardBtn.WaitforRefresh();
            GroupLeaderboardBtn.WaitforRefresh();
            GlobalLeaderboardBtn.WaitforRefresh();

            NetworkManager.Instance.WriteSocket("rank_button");
        }

        /// <summary>
        /// The reward overlay is opened as InnerPopPanel after the content panel, so closing the
        /// last panel runs InnerPopPanel's close callback.
        /// </summary>
        void RewardCloseBtn_Click()
        {
            UIPanelManager.CloseLast();
        }

        void HintCloseBtn_Click()
        {
            // Writing this state to the session makes the next LeaderboardBtn.Refresh stop showing
            // the reward marker, since the marker only appears while MilestoneReward equals the
            // pop-up state.
            Client.Instance.SessionInfo.MilestoneReward = (int)RewardState.HiddenPopUpUntilRankDown;
            UIPanelManager.CloseLast();
        }

        /// <summary>
        /// Starts the tweens 0.1 seconds apart; with three tweens, the last one starts 0.2 seconds
        /// after the first.
        /// </summary>
        IEnumerator FadeInButtons()
        {
            for (int i = 0; i < BtnTweens.Count; i++)
            {
                BtnTweens[i].Play();

                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// -1 means the player is not ranked and yields the localized out-of-board text. Any other
        /// value, including 0, is prefixed with '#', so 7 becomes "#7".
        /// </summary>
        public static string GetRankString(int rank)
        {
            if (rank == -1)
            {
                return Localization2.GetLang(OUT_OF_LEADERBOARD);
            }
            return "#" + rank;
        }

        public static void MoveToUITop(Transform trans)
        {
            // SetParent with one argument keeps the world position, so the moved element stays
            // where it was on screen.
            trans.SetParent(Lobby.Instance.UITop.gameObject.transform);
        }

        /// <summary>
        /// Hiding leaves the GameObject active and only zeroes alpha and stops raycasts, so hidden
        /// groups keep running their scripts; showing activates the object first.
        /// </summary>
        public static void SetCanvasGroupVisible(CanvasGroup canvasGroup, bool show)
        {
            if (show)
            {
                canvasGroup.gameObject.SetActive(true);
            }
            canvasGroup.alpha = show ? 1 : 0;
            canvasGroup.blocksRaycasts = show;
        }
    }
}
