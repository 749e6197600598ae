/*
 * Shows a lobby leaderboard screen through one shared instance. Initial adds the prefab if needed,
 * stretches it over its parent, registers it for back handling and sends a "rank_button" socket
 * request. Client events deliver the replies. The button summary fills three LeaderboardData
 * holders and the three selector buttons. Each per-board reply refreshes the Information and Rank
 * tabs and swaps the selector panel for the board panel. Close undoes one layer of open UI per
 * call and hides the screen only when nothing else is open, while RankScrollItem draws RankData
 * rows in a virtual list, spinning a loader until each row is ready.
 */
using Ixvirex.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace Ixvirex.Tank.UI.Leaderboard
{
    [NullCheckable]
    public class Leaderboard : MonoSingleton<Leaderboard>, IPopBackClickHandler
    {
        public const String
            YOUR_GROUP_IS = "rak024",
            MATCH_IS_OVER = "rak015",
            DAYS = "inf051",
            LAST_UPDATE_TIME = "rak025";
        /// <summary>
        /// Localization key that GetRankString shows when the rank is -1.
        /// </summary>
        const String
            OUT_OF_LEADERBOARD = "rak021";

        public const String RECENT_GROUP_ID = "RECENT_GROUP_ID";
        /// <summary>
        /// Grey text for the unselected tab button; COLOR_SELECTED (white) marks the active one in
        /// the two tab handlers.
        /// </summary>
        Color32 COLOR = new Color32(127, 127, 127, 255);
        Color32 COLOR_SELECTED = Color.white;
        /// <summary>
        /// Initial loads PREFAB from Resources; the two sprite names are swapped between the tab
        /// buttons to mark which tab is active.
        /// </summary>
        const string 
            PREFAB = "Prefab/Lobby/Leaderboard", 
            TAB_BTN = "btn_rectangle", TAB_BTN_SELECTED = "btn_rectangle_selected";

        [AutoReference(Self = true)]
        public dfPanel Control;
        [AutoReference]
        public dfPanel SelectLeaderboardPanel;
        [AutoReference]
        public LeaderboardBtn HighScoreLeaderboardBtn;
        [AutoReference]
        public LeaderboardBtn GroupLeaderboardBtn;
        [AutoReference]
        public LeaderboardBtn GlobalLeaderboardBtn;
        /// <summary>
        /// FadeInButtons plays these tweens one after another; RequestLeaderboardData resets them
        /// and hides their targets before each fade-in.
        /// </summary>
        public List<dfTweenVector3> BtnTweens;
        [AutoReference]
        public dfPanel LeaderboardPanel;
        [AutoReference]
        public dfButton InformationBtn;
        [AutoReference]
        public dfButton RankBtn;
        [AutoReference]
        public Information InformationTab;
        [AutoReference]
        public Rank RankTab;

        [AutoReference]
        public dfPanel LeaderboardRewardPanel;
        [AutoReference]
        public dfButton LeaderboardRewardCloseBtn;

        [AutoReference]
        public dfPanel LeaderboardHintPanel;
        [AutoReference]
        public dfLabel LeaderboardHintLabel;
        [AutoReference]
        public dfButton LeaderboardHintCloseBtn;

        /// <summary>
        /// LeaderboardData.Parse fills these when the rank_button reply arrives; each is later
        /// passed by ref to OnRankData, so the matching field is the one updated.
        /// </summary>
        LeaderboardData mHighScoreData, mGroupData, mGlobalData;
        /// <summary>
        /// Kept so that a repeated RequestLeaderboardData stops the previous fade-in before
        /// starting a new one.
        /// </summary>
        Coroutine mFadeInCoroutine;

        /// <summary>
        /// Adds the prefab only on first use, then on every call sizes the control to its parent at
        /// the origin, shows it, brings it to front, requests fresh data and registers it with
        /// PopManager2. Instance is read straight after AddPrefab, so the prefab must set it. The
        /// returned Close delegate lets the caller close the screen in the same layered way as the
        /// back button.
        /// </summary>
        public static Func<Boolean> Initial(dfControl parent)
        {
            if (MonoSingleton<Leaderboard>.Instance == null)
                parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
            MonoSingleton<Leaderboard>.Instance.Control.Size = MonoSingleton<Leaderboard>.Instance.Control.Parent.Size;
            MonoSingleton<Leaderboard>.Instance.Control.RelativePosition = Vector3.zero;
            MonoSingleton<Leaderboard>.Instance.Control.IsVisible = true;
            MonoSingleton<Leaderboard>.Instance.Control.BringToFront();
            MonoSingleton<Leaderboard>.Instance.RequestLeaderboardData();
            PopManager2.Register(MonoSingleton<Leaderboard>.Instance.Control, MonoSingleton<Leaderboard>.Instance);
            return MonoSingleton<Leaderboard>.Instance.Close;
        }

        /// <summary>
        /// Paired with OnDestroy, which removes these same four handlers so the Client events stop
        /// calling a destroyed screen.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Client.Instance.OnRankButton += Instance_OnRankButton;
            Client.Instance.OnRankHighScore += Instance_OnRankHighScore;
            Client.Instance.OnRankGroups += Instance_OnRankGroups;
            Client.Instance.OnRankGlobal += Instance_OnRankGlobal;
        }

        void Start()
        {
            LeaderboardHintCloseBtn.Click += LeaderboardHintCloseBtn_Click;
            LeaderboardRewardCloseBtn.Click += LeaderboardRewardCloseBtn_Click;
            InformationBtn.Click += InformationBtn_Click;
            RankBtn.Click += RankBtn_Click;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnRankButton -= Instance_OnRankButton;
            Client.Instance.OnRankHighScore -= Instance_OnRankHighScore;
            Client.Instance.OnRankGroups -= Instance_OnRankGroups;
            Client.Instance.OnRankGlobal -= Instance_OnRankGlobal;
        }

        /// <summary>
        /// On success one reply fills all three holders and refreshes each selector button. On
        /// failure nothing changes, so the group and global buttons stay as WaitforRefresh left
        /// them.
        /// </summary>
        void Instance_OnRankButton(Boolean success, Dictionary<String, Object> dict, String errMsg)
        {
            if (success)
            {
                LeaderboardData.Parse(dict, out mHighScoreData, out mGroupData, out mGlobalData);

                HighScoreLeaderboardBtn.Refresh(mHighScoreData);
                GroupLeaderboardBtn.Refresh(mGroupData);
                GlobalLeaderboardBtn.Refresh(mGlobalData);
            }
        }

        void Instance_OnRankHighScore(Int32 returnCode, Dictionary<String, Object> data, String errMsg)
        {
            OnRankData(returnCode, ref mHighScoreData, data, errMsg);
        }

        void Instance_OnRankGroups(Int32 returnCode, Dictionary<String, Object> data, String errMsg)
        {
            OnRankData(returnCode, ref mGroupData, data, errMsg);
        }

        void Instance_OnRankGlobal(Int32 returnCode, Dictionary<String, Object> data, String errMsg)
        {
            OnRankData(returnCode, ref mGlobalData, data, errMsg);
        }

        /// <summary>
        /// Shared by the three per-board handlers, with source being the matching holder. Code 1
        /// merges any non-null data into it, shows the board panel in place of the selector and
        /// opens the Information tab by calling its handler with null, which skips the click sound.
        /// Code 2 shows the localized errMsg in the hint panel. Any other code goes to LobbyAlert
        /// as a socket error.
        /// </summary>
        private void OnRankData(Int32 returnCode, ref LeaderboardData source, Dictionary<String, Object> data, String errMsg)
        {
            if (returnCode == 1)//success
            {
                if (data != null)
                {
                    source.Update(data);
                }
                SelectLeaderboardPanel.IsVisible = false;
                LeaderboardPanel.IsVisible = true;
                InformationTab.Refresh(source);
                RankTab.Refresh(source);
                InformationBtn_Click(null, null);
            }
            else if (returnCode == 2)//wait
            {
                LeaderboardHintLabel.Text = Localization2.GetLang(errMsg);
                LeaderboardHintPanel.IsVisible = true;
            }
            else
                LobbyAlert.AddSocketError(errMsg);
        }

        /// <summary>
        /// Returns the screen to the selector panel, hides and resets every button tween, then lets
        /// FadeInButtons reveal them. The group and global buttons are set waiting before the
        /// rank_button request is written; the reply comes back through Instance_OnRankButton.
        /// </summary>
        private void RequestLeaderboardData()
        {
            LeaderboardPanel.IsVisible = false;
            SelectLeaderboardPanel.IsVisible = true;
            BtnTweens.ForEach((t) =>
            {
                t.Reset();
                t.Target.Component.IsVisible = false;
            });
            if (mFadeInCoroutine != null) StopCoroutine(mFadeInCoroutine);
            mFadeInCoroutine = StartCoroutine(FadeInButtons());
            GroupLeaderboardBtn.WaitforRefresh();
            GlobalLeaderboardBtn.WaitforRefresh();
            NetworkManager.Instance.WriteSocket("rank_button");
        }

        void LeaderboardHintCloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            SoundMgr.ClickSound();
            LeaderboardHintPanel.IsVisible = false;
        }

        /// <summary>
        /// Only this button updates MilestoneReward and hides the FrontPage hint; closing the
        /// reward panel through Close just hides the panel.
        /// </summary>
        void LeaderboardRewardCloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            SoundMgr.ClickSound();
            Client.Instance.SessionInfo.MilestoneReward = 2;
            MonoSingleton<FrontPage>.Instance.LeaderboardHint.IsVisible = false;
            LeaderboardRewardPanel.IsVisible = false;
        }

        /// <summary>
        /// A null control means a call from code (OnRankData) rather than a click, so no sound
        /// plays. RankBtn_Click mirrors this: the active tab's button gets the selected sprite and
        /// white text, the other gets the plain sprite and grey text.
        /// </summary>
        void InformationBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (control != null)
                SoundMgr.ClickSound();
            RankTab.Show(false);
            RankBtn.BackgroundSprite = TAB_BTN;
            RankBtn.TextColor = COLOR;
            InformationTab.Show(true);
            InformationBtn.BackgroundSprite = TAB_BTN_SELECTED;
            InformationBtn.TextColor = COLOR_SELECTED;
        }

        void RankBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (control != null)
                SoundMgr.ClickSound();
            InformationTab.Show(false);
            InformationBtn.BackgroundSprite = TAB_BTN;
            InformationBtn.TextColor = COLOR;
            RankTab.Show(true);
            RankBtn.BackgroundSprite = TAB_BTN_SELECTED;
            RankBtn.TextColor = COLOR_SELECTED;
        }
        /// <summary>
        /// Reveals and plays each tween 0.1 seconds apart; with four tweens the last starts 0.3
        /// seconds after the first.
        /// </summary>
        IEnumerator FadeInButtons()
        {
            for (int i = 0; i < BtnTweens.Count; i++)
            {
                BtnTweens[i].Target.Component.IsVisible = true;
                BtnTweens[i].Play();
                yield return new WaitForSeconds(0.1F);
            }
        }

        #region Implement IPopBackClickHandler

        public Boolean OnBackClick() { return Close(); }

        /// <summary>
        /// Closes one layer per call in this order: ItemDetail, reward panel, hint panel, league
        /// readme, then the board panel back to the selector. Each of these returns false, so the
        /// screen stays open. Only when the selector is already showing does it hide the control,
        /// unregister from PopManager2 and return true. For ItemDetail the result is inverted, so a
        /// true from ItemDetail.Close gives false here.
        /// </summary>
        Boolean Close()
        {
            if (MonoSingleton<ItemDetail>.Instance != null && MonoSingleton<ItemDetail>.Instance.ThisPanel.IsVisible)
            {
                return !MonoSingleton<ItemDetail>.Instance.Close();
            }
            if (LeaderboardRewardPanel.IsVisible)
            {
                LeaderboardRewardPanel.IsVisible = false;
                return false;
            }
            if (LeaderboardHintPanel.IsVisible)
            {
                LeaderboardHintPanel.IsVisible = false;
                return false;
            }
            if (InformationTab.LeagueReadmePanel.IsVisible)
            {
                InformationTab.LeagueReadmePanel.IsVisible = false;
                return false;
            }
            if (!SelectLeaderboardPanel.IsVisible)
            {
                SelectLeaderboardPanel.IsVisible = true;
                LeaderboardPanel.IsVisible = false;
                return false;
            }

            MonoSingleton<Leaderboard>.Instance.Control.IsVisible = false;
            PopManager2.Remove(this);
            return true;
        }
        #endregion

        /// <summary>
        /// -1 gets localized out-of-board text; any other value becomes "#n", so RankScrollItem's
        /// index 4 (shown as 5) gives "#5".
        /// </summary>
        public static String GetRankString(Int32 rank)
        {
            if (rank == -1)
                return Localization2.GetLang(OUT_OF_LEADERBOARD);
            else
                return "#" + rank.ToString();
        }
    }

    /// <summary>
    /// One leaderboard row; IsReady stays false until Update receives a usable array, and
    /// RankScrollItem waits on that flag.
    /// </summary>
    public class RankData
    {
        public bool IsReady;
        public string Flag;
        public string Tag;
        public string Name;
        public int Rank;
        public int Score;
        public RankData()
        {
            IsReady = false;
        }

        /// <summary>
        /// Reads entries by position: flag, rank, name, score, and a tag at index 4 if present,
        /// otherwise Tag is null. Anything that is not an array of at least four entries is ignored
        /// and leaves IsReady unchanged.
        /// </summary>
        public void Update(object obj)
        {
            object[] data = obj as object[];
            if (data != null && data.Length > 3)
            {
                Flag = Utility.ConvertToString(data[0], "OT");
                Rank = Utility.ConvertToInt32(data[1], 1);
                Name = Utility.ConvertToString(data[2], string.Empty);
                Score = Utility.ConvertToInt32(data[3], 0);
                Tag = data.Length > 4 ? Utility.ConvertToString(data[4], null) : null ;
                IsReady = true;
            }
        }
    }

    /// <summary>
    /// One tile of a virtual scrolling list, bound to a RankData through
    /// OnScrollPanelItemVirtualize.
    /// </summary>
    public class RankScrollItem : MonoBehaviour, IDFVirtualScrollingTile
    {
        [AutoReference(Self = true)]
        public dfPanel Control;
        [AutoReference]
        public dfLabel RankLabel;
        [AutoReference]
        public dfLabel NickNameLabel;
        [AutoReference]
        public dfLabel ScoreLabel;
        [AutoReference]
        public dfSprite RankSprite;
        [AutoReference]
        public dfSprite FlagSprite;
        [AutoReference]
        public dfSprite LoadingSprite;

        public int VirtualScrollItemIndex { get; set; }
        /// <summary>
        /// mGetRank guards the one-time lookup of mRank and also Control_Click, so clicks before
        /// the first bind do nothing.
        /// </summary>
        bool mGetRank;
        Rank mRank;

        public dfPanel GetDfPanel()
        {
            return Control;
        }

        void Start()
        {
            Control.Click += Control_Click;
        }

        /// <summary>
        /// Clicking any row except the player's own sends the row's name in a rank_player_info
        /// message; Rank.CanClick can block this.
        /// </summary>
        void Control_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (mGetRank && mRank.CanClick && mData != null && mData.Name != Client.Instance.SessionInfo.InfoUI.Nickname)
            {
                SoundMgr.ClickSound();
                string msg = string.Format("rank_player_info [\"{0}\"]", mData.Name);
                NetworkManager.Instance.WriteSocket(msg);
            }
            
        }

        /// <summary>
        /// StopAllCoroutines cancels a wait left from the previous binding, so a stale row cannot
        /// overwrite this one. The label uses the list position, not RankData.Rank, so index 0
        /// shows "#1". Rows that are not ready show the loader and fill in once IsReady turns true.
        /// </summary>
        public void OnScrollPanelItemVirtualize(System.Object backingListItem)
        {
            StopAllCoroutines();
            RankLabel.Text = Leaderboard.GetRankString(VirtualScrollItemIndex + 1);
            mData = (RankData)backingListItem;
            if (mData.IsReady)
            {
                UpdateData();
            }
            else
            {
                StartCoroutine(CoDelayUpdateData());
            }

            if (!mGetRank)
            {
                mGetRank = true;
                mRank = GetComponentInParent<Rank>();
            }
            mRank.UpdateItemIndex(VirtualScrollItemIndex);
        }

        /// <summary>
        /// Spins the loader at 200 degrees per second while it is visible.
        /// </summary>
        void Update()
        {
            if (LoadingSprite.IsVisible)
            {
                LoadingSprite.transform.Rotate(-Vector3.forward * 200 * Time.deltaTime, Space.Self);
            }
        }

        private RankData mData;
        /// <summary>
        /// RankData.Rank selects a two-digit sprite, so rank 7 gives "lv_07"; a tag, if present, is
        /// prefixed as "[Tag] Name".
        /// </summary>
        void UpdateData()
        {
            FlagTools.SetFlag(FlagSprite,mData.Flag);
            RankSprite.SpriteName = "lv_" + mData.Rank.ToString("00");
            if (string.IsNullOrEmpty(mData.Tag))
            {
                NickNameLabel.Text = mData.Name;
            }
            else
            {
                NickNameLabel.Text = string.Format("[{0}] {1}", mData.Tag, mData.Name);
            }
            ScoreLabel.Text = mData.Score.ToString();
            Loading(false);
        }

        /// <summary>
        /// Polls once per frame until the row is ready; the next bind cancels it through
        /// StopAllCoroutines.
        /// </summary>
        IEnumerator CoDelayUpdateData()
        {
            Loading(true);
            while (!mData.IsReady)
            {
                yield return 0;
            }
            UpdateData();
        }

        /// <summary>
        /// The loader and the row's contents are never visible together.
        /// </summary>
        void Loading(bool b)
        {
            LoadingSprite.IsVisible = b;
            FlagSprite.IsVisible = !b;
            RankSprite.IsVisible = !b;
            NickNameLabel.IsVisible = !b;
            ScoreLabel.IsVisible = !b;
        }
    }
}
