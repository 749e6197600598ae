/*
 * Ranks the player against friends by best score and shows the player's own row in a fixed header.
 * Open either requests a fresh friend list when CommunityData flags it for refresh or builds right
 * away from the cached list. Both paths end in OnPageReady, which adds the player's own entry
 * built from session data, sorts by score, numbers the entries and binds the scroll. SetSelfRank
 * then finds the player's entry by nickname to fill the header, and FriendRankData is the plain
 * per-row record the tiles read.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;
    using UnityEngine;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class FriendRankPage : MonoBehaviour, ICommunityPage
    {
        [SerializeField] private CanvasGroup m_SelfPanel;
        [SerializeField] private UGUIClipHelpper m_Scroll;
        [SerializeField] private UGUI.Text m_Index;
        [SerializeField] private UGUI.Text m_Nickname;
        [SerializeField] private UGUI.Text m_Score;
        [SerializeField] private UGUI.Text m_UpdateTime;
        [SerializeField] private UGUI.Image m_Country;
        [SerializeField] private UGUI.Image m_Rank;

        /// <summary>
        /// Cleared and refilled on every OnPageReady, then handed to the scroll, so the scroll
        /// always works from this one list.
        /// </summary>
        private List<FriendRankData> mFriendRankDataList = new List<FriendRankData>();



        #region 分頁切換相關
        public CommunityUI.TabType PageType { get { return CommunityUI.TabType.FriendRank; } }
        public void Open()
        {
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null);

            // OnPageReady closes the busy indicator opened above, on either branch.
            if (CommunityData.isFriendNeedRefresh)
                Socket.WriteSocket("friend_list");
            else
                OnPageReady();
        }

        public void Close()
        {
            ShowPage(false);
        }
        #endregion

        #region Mono 相關
        private void Awake()
        {
            Client.Instance.OnFriendList += Instance_OnFriendList;
        }
        private void OnDestroy()
        {
            Client.Instance.OnFriendList -= Instance_OnFriendList;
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

            mFriendRankDataList.Clear();
            // Sorting and the added self entry affect only this new list, not
            // CommunityData.FriendList.
            List<FriendData> friendInfoList = new List<FriendData>();
            Utility.AddRangeList(friendInfoList, CommunityData.FriendList);
            friendInfoList.Add(GetSelfData());

            if (friendInfoList.Count > 1)
            {
                // The highest BestScore comes first. Ties have no fixed order, because List.Sort
                // is unstable.
                friendInfoList.Sort((a, b) =>
                {
                    return -a.BestScore.CompareTo(b.BestScore);
                });
            }

            for (int i = 0; i < friendInfoList.Count; i++)
            {
                // Ranks run from 1 to n with no shared places. Scores 500, self 400 and 300 give
                // the player #2, and two equal scores still get different numbers.
                FriendRankData rankData = new FriendRankData(i + 1,
                                                         friendInfoList[i].Nickname,
                                                         friendInfoList[i].Country,
                                                         friendInfoList[i].Level,
                                                         friendInfoList[i].LegionName,
                                                         friendInfoList[i].BestScore);
                mFriendRankDataList.Add(rankData);
            }

            m_Scroll.Virtualize(mFriendRankDataList, true);

            SetSelfRank();
            SetUpdateTime();
            ShowPage(true);
        }

        private void SetSelfRank()
        {
            FriendRankData rankData = mFriendRankDataList.Find((FriendRankData f) =>
            {
                // Matching is by nickname, so the first entry carrying the player's name is used.
                return f.Nickname == Client.Instance.SessionInfo.Nickname;
            });

            if (rankData != null)
            {
                string nickName;
                if (string.IsNullOrEmpty(rankData.LegionName))
                    nickName = rankData.Nickname;
                else
                    nickName = string.Format("[{0}] {1}", rankData.LegionName, rankData.Nickname);


                m_Index.text = "#" + rankData.Index;
                m_Nickname.text = nickName;
                m_Score.text = rankData.Score.ToString();

                UGUISpriteTool.ChangerSprite(m_Country, rankData.Country);
                UGUISpriteTool.ChangerSprite(m_Rank, "lv_" + rankData.Level.ToString("00"));
                m_Rank.SetNativeSize();
            }
        }

        private void SetUpdateTime()
        {
            // Only month, day, hour and minute are shown; the year is dropped.
            string updateTime = string.Format("{0:MM/dd HH:mm}", CommunityData.FriendRankUpdateTime);
            m_UpdateTime.text = updateTime;
        }

        private FriendData GetSelfData()
        {
            string nickname = Client.Instance.SessionInfo.Nickname;
            string country = Client.Instance.SessionInfo.Country;
            string legion = Client.Instance.SessionInfo.LegionTag;
            int level = Client.Instance.SessionInfo.Level;

            if (!string.IsNullOrEmpty(legion))
            {
                // A tag written as "[ABC]" becomes "ABC", because rows and the header add their
                // own brackets. A tag without both brackets is kept as it is.
                if (legion[0].Equals('[') && legion[legion.Length - 1].Equals(']'))
                    legion = legion.Substring(1, legion.Length - 2);
            }

            int destoryScore = Client.Instance.SessionInfo.DestoryTopScore;
            int meleeScore = Client.Instance.SessionInfo.MeleeyTopScore;
            // The best score is the larger of the two top scores, e.g. 1200 and 900 give 1200.
            int bestScore = destoryScore > meleeScore ? destoryScore : meleeScore;

            // The empty strings and zeros fill fields the ranking never reads. The ranking uses
            // only the nickname, country, legion, level and score.
            FriendData friendInfo = new FriendData(string.Empty, nickname,
                                                              country, legion,
                                                              string.Empty, string.Empty,
                                                              0, 0, level, bestScore);
            return friendInfo;
        }



        #region Socket 回報事件
        private void Instance_OnFriendList(List<object> obj)
        {
            // Both this page and FriendListPage handle OnFriendList, and the tab check keeps only
            // the current one rebuilding.
            if (CommunityUI.Instance.CurrentPage.PageType == this.PageType)
                OnPageReady();
        }
        #endregion
    }

    /// <summary>
    /// Plain row record; Index is the 1-based rank assigned in OnPageReady.
    /// </summary>
    public class FriendRankData
    {
        public string Nickname;
        public string Country;
        public string LegionName;
        public int Index;
        public int Level;
        public int Score;

        public FriendRankData(int index, string name, string country, int level, string legion, int score)
        {
            Nickname = name;
            Country = country;
            Level = level;
            LegionName = legion;
            Index = index;
            Score = score;
        }
    }
}
