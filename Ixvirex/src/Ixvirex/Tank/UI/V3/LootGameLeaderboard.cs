/*
 * Drives a loot-game leaderboard popup with five tabs: friend rank, world rank, and rank, range
 * and percent reward pages. Choosing a rank tab sends loot_rank; the OnGetLootGameRank reply
 * caches the parsed list under the requested rank type and then redraws. Reward tabs redraw
 * straight from the gift data that OpenPopUI requests through loot_gift while none is cached.
 * mPageType and mLootRankType remember the current tab, so a later server reply knows which page
 * and which list it fills. Reward pages also show a countdown to the next payout, and they request
 * the last score report until one has been received for today's date on this account.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using System.Collections.Generic;
    using UnityEngine.UI;
    using System;

    public class LootGameLeaderboard : UGUISingleton<LootGameLeaderboard>, IPopPanel
    {
        /// <summary>
        /// Values are cast from TabButton.page, so their order must match the page numbers set on
        /// the tab buttons.
        /// </summary>
        public enum PageType
        {
            FriendRank,
            WorldRank,
            RankReward,
            RangeReward,
            PercentReward,
        }

        const string PREFAB_PATH = "Prefab/Lobby3/LootGame/LootGameRank";

        /// <summary>
        /// Joined with the account name to form a per-account preference key that holds the date of
        /// the last received score report.
        /// </summary>
        const string GET_LOOTGAME_REWARD_TIME_KEY = "GetLootGameRewardTime";
        /// <summary>
        /// Localization keys for the reward-page time label. The rank and percent START keys label
        /// a running countdown, and their END keys are shown when no time remains.
        /// </summary>
        const string LOOTGAME_RANK_REWARD_TIME_START = "loot099";
        const string LOOTGAME_RANK_REWARD_TIME_END = "loot105";
        const string LOOTGAME_RANGE_REWARD_TIME_START = "loot100";
        const string LOOTGAME_RANGE_REWARD_TIME_END = "loot106";
        const string LOOTGAME_PERCENT_REWARD_TIME_START = "loot101";
        const string LOOTGAME_PERCENT_REWARD_TIME_END = "loot107";

        [SerializeField]
        Tab m_Tab;
        [SerializeField]
        TabButton m_FriendRankBtn;
        [SerializeField]
        TabButton m_WorldRankBtn;
        [SerializeField]
        TabButton m_RankRewardBtn;
        [SerializeField]
        TabButton m_RangeRewardBtn;
        [SerializeField]
        TabButton m_PercentRewardBtn;
        [SerializeField]
        LootGameRankPage m_RankPage;
        [SerializeField]
        LootGameRewardPage m_RewardPage;
        [SerializeField]
        Text m_LateUpdateTimeText;

        [SerializeField]
        RectTransform m_MyRankZone;
        [SerializeField]
        LootGameRankItem m_MyRankInfo;
        [SerializeField]
        RectTransform m_TitleZone;
        [SerializeField]
        CountdownText m_LateGetRewardTimeText;

        /// <summary>
        /// Seconds until the rank and percent rewards are paid, as sent with the gift data. Each is
        /// set to 0 when its countdown ends.
        /// </summary>
        int mRankRewardTime;
        int mPercentRewardTime;
        DateTime mGetRewardTime;
        //可能有世界跟好友二種
        Dictionary<LootRankType, List<LootGameRankItemData>> mRank;
        //天前排行詳細還有獎勵詳細
        LootGameGift mGift;
        //我在排行榜的狀態
        LootGameRankItemData mMyRankInfo;
        LootGameLeaderboard.PageType mPageType;
        string mLocalStr = string.Empty;
        /// <summary>
        /// Rank type of the latest loot_rank request. The rank reply carries no type, so it is
        /// stored under this value.
        /// </summary>
        LootRankType mLootRankType = LootRankType.Friend;

        /// <summary>
        /// Creates the panel from PREFAB_PATH under parent only when no instance exists yet, then
        /// activates it and opens it through UIPanelManager.
        /// </summary>
        public static void Initial(RectTransform parent, bool attack)
        {
            if (Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load(PREFAB_PATH) as GameObject);
            }
            if (Instance != null)
            {
                Instance.SetActive(true);
            }
            UIPanelManager.Open(Instance, true);
        }

        public RectTransform MyRankZone
        {
            get
            {
                return m_MyRankZone;
            }
        }

        /// <summary>
        /// Local date as yyyy_MM_dd text, so equal strings mean the same calendar day.
        /// </summary>
        string mGetToday
        {
            get
            {
                return DateTime.Today.ToString("yyyy_MM_dd");
            }
        }

        /// <summary>
        /// Reads through Instance, so a live panel must exist.
        /// </summary>
        public static LootGameLeaderboard.PageType NowPageType
        {
            get { return Instance.mPageType; }
        }

        #region Overwrite

        protected override void Awake()
        {
            base.Awake();
            Client.Instance.OnGetLootGameRank += Instance_OnGetLootGameRank;
            Client.Instance.OnGetLootGameGift += Instance_OnGetLootGameGift;
            Client.Instance.OnLootGameLastScore += Instance_OnGetTodayRewardData;

            m_Tab.OnTabCallback += OnTabChagnge;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnGetLootGameRank -= Instance_OnGetLootGameRank;
            Client.Instance.OnGetLootGameGift -= Instance_OnGetLootGameGift;
            Client.Instance.OnLootGameLastScore -= Instance_OnGetTodayRewardData;
        }

        /// <summary>
        /// Rank tabs only send a request, and their page is redrawn later in
        /// Instance_OnGetLootGameRank. Reward tabs redraw at once from the cached gift data.
        /// </summary>
        void OnTabChagnge(TabButton tabBtn)
        {

            mPageType = (LootGameLeaderboard.PageType)tabBtn.page;
            if (tabBtn == m_FriendRankBtn || tabBtn == m_WorldRankBtn)
            {
                mLootRankType = tabBtn == m_FriendRankBtn ? LootRankType.Friend : LootRankType.World;
                // The enum is sent as its integer value inside a quoted one-element array.
                Socket.WriteSocket(string.Format("loot_rank [\"{0}\"]", (int)mLootRankType));
            }
            else
            {
                Refresh(mPageType);
            }
        }

        /// <summary>
        /// stime and etime are offsets in seconds from now. Both ends are formatted as month/day
        /// hour:minute and passed to the finish report together with rank, range, percent and
        /// score. Storing today's date under the account key stops Refresh from requesting the
        /// report again on the same day.
        /// </summary>
        void Instance_OnGetTodayRewardData(bool success, int stime, int etime, int score, int rank, string range, int percent, string errMsg)
        {
            DateTime st = DateTime.Now.AddSeconds(stime);
            DateTime et = DateTime.Now.AddSeconds(etime);
            string time = String.Format("{0:MM}/{0:dd} {0:hh}:{0:mm} - {1:MM}/{1:dd} {1:hh}:{1:mm}", st, et);
            LootGameFinishReport.RankInitial(rank, range, percent, score, time);
            AccountPrefs.SetString(GET_LOOTGAME_REWARD_TIME_KEY + Client.Instance.SessionInfo.Account, mGetToday);
        }

        /// <summary>
        /// A returnCode of 0 shows the error. Any other code parses list and replaces the cached
        /// entry for mLootRankType. time is seconds until the next update: 0 hides the label, and
        /// for example 3600 shows the clock time one hour from now. The page is redrawn in both
        /// cases.
        /// </summary>
        void Instance_OnGetLootGameRank(int returnCode, List<object> list, int time, string errMsg)
        {
            if (returnCode == 0)
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
            else
            {
                if (mRank == null)
                {
                    mRank = new Dictionary<LootRankType, List<LootGameRankItemData>>();
                }
                if (mRank.ContainsKey(mLootRankType))
                {
                    mRank[mLootRankType] = LootGameRank.Parse(list);
                }
                else
                {
                    mRank.Add(mLootRankType, LootGameRank.Parse(list));
                }
                Utility.SetActive(m_LateUpdateTimeText, time != 0);
                if (time != 0)
                {
                    DateTime EndTime = DateTime.Now.AddSeconds(time);
                    m_LateUpdateTimeText.text = Localization2.Localize("rak025") + EndTime.ToString("MM/dd HH:mm");
                }
            }
            Refresh(mPageType);
        }

        /// <summary>
        /// Keeps the gift data and payout offsets, and shows each reward tab only when the gift has
        /// an entry of that type, so Refresh can index that entry for any visible reward tab.
        /// ForceUpdateCanvases rebuilds the layout after tab visibility changes.
        /// </summary>
        void Instance_OnGetLootGameGift(Dictionary<string, object> dic, int rankRewardTime, int percentRewardTime)
        {
            mGift = new LootGameGift(dic);

            mRankRewardTime = rankRewardTime;
            mPercentRewardTime = percentRewardTime;

            Utility.SetActive(m_RankRewardBtn, mGift.LootGameGiftInfo.ContainsKey(LootGameGiftType.Rank));
            Utility.SetActive(m_RangeRewardBtn, mGift.LootGameGiftInfo.ContainsKey(LootGameGiftType.Range));
            Utility.SetActive(m_PercentRewardBtn, mGift.LootGameGiftInfo.ContainsKey(LootGameGiftType.Percent));

            Canvas.ForceUpdateCanvases();
        }

        #endregion

        #region Arrangement

        /// <summary>
        /// Zones are toggled first by page kind. The own-rank row is hidden only on the friend tab,
        /// and reward pages swap the rank list, title and update-time label for the reward list and
        /// the payout countdown.
        /// </summary>
        void Refresh(LootGameLeaderboard.PageType page)
        {
            bool isGiftPage = page == PageType.RankReward || page == PageType.RangeReward || page == PageType.PercentReward;
            Utility.SetActive(m_MyRankZone, page != LootGameLeaderboard.PageType.FriendRank);
            Utility.SetActive(m_RankPage, !isGiftPage);
            m_RewardPage.SetActive(isGiftPage);
            Utility.SetActive(m_TitleZone, !isGiftPage);
            Utility.SetActive(m_LateUpdateTimeText, !isGiftPage);
            Utility.SetActive(m_LateGetRewardTimeText, isGiftPage);
            if (isGiftPage)
            {
                // Only the rank reward page uses mRankRewardTime; the other reward pages take
                // mPercentRewardTime.
                int time = page == LootGameLeaderboard.PageType.RankReward ? mRankRewardTime : mPercentRewardTime;
                mGetRewardTime = DateTime.Now.AddSeconds(time);
                // Sends the request when the stored date for this account differs from today,
                // which includes the case where nothing is stored yet.
                if (AccountPrefs.GetString(GET_LOOTGAME_REWARD_TIME_KEY + Client.Instance.SessionInfo.Account, string.Empty) != mGetToday)
                {
                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket("loot_last_score");
                }

                switch (page)
                {
                    case LootGameLeaderboard.PageType.RankReward:
                        mLocalStr = time > 0 ? LOOTGAME_RANK_REWARD_TIME_START : LOOTGAME_RANK_REWARD_TIME_END;
                        break;
                    case LootGameLeaderboard.PageType.RangeReward:
                        // The range page shows a fixed label with no countdown. Clearing mLocalStr
                        // makes it skip the block below.
                        mLocalStr = String.Empty;
                        m_LateGetRewardTimeText.StopCountdown();
                        m_LateGetRewardTimeText.Text = Localization2.GetLang(LOOTGAME_RANGE_REWARD_TIME_START);
                        break;
                    case LootGameLeaderboard.PageType.PercentReward:
                        mLocalStr = time > 0 ? LOOTGAME_PERCENT_REWARD_TIME_START : LOOTGAME_PERCENT_REWARD_TIME_END;
                        break;
                }
                // When time is above 0, a countdown to mGetRewardTime runs labelled with the START
                // key, and its end redraws the page, which then shows the END key. When time is 0
                // or less, the END key text is shown directly.
                if (!String.IsNullOrEmpty(mLocalStr))
                {
                    if (time > 0)
                    {
                        m_LateGetRewardTimeText.Countdown(mGetRewardTime, () =>
                            {
                                // The stored seconds are cleared first so the redraw shows the
                                // ended text.
                                if (page == LootGameLeaderboard.PageType.RankReward)
                                {
                                    mRankRewardTime = 0;
                                }
                                else
                                {
                                    mPercentRewardTime = 0;
                                }
                                Refresh(page);
                            }, mLocalStr);
                    }
                    else
                    {
                        m_LateGetRewardTimeText.Text = Localization2.GetLang(mLocalStr);
                    }
                }
            }
            switch (page)
            {
                case LootGameLeaderboard.PageType.FriendRank:
                case LootGameLeaderboard.PageType.WorldRank:
                    // mRank stays null until the first successful rank reply.
                    if (mRank != null)
                    {
                        m_RankPage.Refresh(mRank[mLootRankType]);
                    }
                    break;
                case LootGameLeaderboard.PageType.RankReward:
                    m_RewardPage.Refresh(mGift.LootGameGiftInfo[LootGameGiftType.Rank]);
                    break;
                case LootGameLeaderboard.PageType.RangeReward:
                    m_RewardPage.Refresh(mGift.LootGameGiftInfo[LootGameGiftType.Range]);
                    break;
                case LootGameLeaderboard.PageType.PercentReward:
                    m_RewardPage.Refresh(mGift.LootGameGiftInfo[LootGameGiftType.Percent]);
                    break;
                default:
                    Debug.LogError("開到不明頁面了!! " + page);
                    break;
            }

            // The own-rank row is refreshed on every page change.
            RefreshMyData();
        }

        /// <summary>
        /// Prefers the world list and looks for the entry whose Name equals the session nickname.
        /// If there is no such entry, or no world list at all, it builds the row from LootGameInfo.
        /// The row is hidden only when neither source yields data.
        /// </summary>
        void RefreshMyData()
        {
            if (mRank != null && mRank.ContainsKey(LootRankType.World))
            {
                mMyRankInfo = mRank[LootRankType.World].Find(i => i.Name == Client.Instance.SessionInfo.Nickname);
                if (mMyRankInfo == null && LootGame.Instance.LootGameInfo != null)
                {
                    mMyRankInfo = new LootGameRankItemData(LootGame.Instance.LootGameInfo);
                }
                if (mMyRankInfo == null)
                {
                    Utility.SetActive(m_MyRankInfo, false);
                }
                else
                {
                    Utility.SetActive(m_MyRankInfo, true);
                    m_MyRankInfo.OnScrollPanelItemVirtualize(mMyRankInfo);
                }
            }
            else if (LootGame.Instance.LootGameInfo != null)
            {
                mMyRankInfo = new LootGameRankItemData(LootGame.Instance.LootGameInfo);
                Utility.SetActive(m_MyRankInfo, true);
                m_MyRankInfo.OnScrollPanelItemVirtualize(mMyRankInfo);
            }
            else
            {
                Utility.SetActive(m_MyRankInfo, false);
            }
        }

        #endregion

        #region IPopPanel

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.LOOT_GAME_LEADERBOARD;
            }
        }

        /// <summary>
        /// Gift data is requested only while none is cached, and each open starts on tab 0.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            if (mGift == null)
            {
                Socket.WriteSocket("loot_gift");
            }
            this.ObjectEnable = true;
            m_Tab.Open(0, true);
        }

        /// <summary>
        /// Hides the panel, while the cached rank and gift data stay for the next open.
        /// </summary>
        public void ClosePopUI()
        {
            this.ObjectEnable = false;
        }

        #endregion

    }
}
