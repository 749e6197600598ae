/*
 * Shows the ranking list for one leaderboard entry in a virtualized scroll panel. The panel is
 * backed by placeholder RankData rows that are filled page by page from the server. Refresh
 * records the entry and marks the rows dirty when the event changes. Show rebuilds the
 * placeholders when dirty and binds them to the panel. UpdateItemIndex sends get_rank_list
 * requests as scrolling nears the end of what was requested, and the OnGetRankList handler writes
 * each returned row into the placeholder at its offset.
 */
using Ixvirex.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.Leaderboard
{
    public class Rank : MonoBehaviour
    {
        [AutoReference(Self = true)]
        public dfPanel Control;

        [AutoReference]
        public dfScrollPanel RankScrollPanel;
        [AutoReference]
        public RankScrollItem MyRankScrollItem;
        [AutoReference]
        public dfLabel LastUpdateLabel;

        private LeaderboardData mData;
        private List<RankData> mRankData;
        /// <summary>
        /// Number of placeholder rows: 100 until Refresh replaces it with the entry's
        /// RankListCount.
        /// </summary>
        private int mCurrentDataCount = 100;
        /// <summary>
        /// Page size for each get_rank_list request.
        /// </summary>
        private int mLoadDataCount = 25;
        private int mRequestedDataCount;
        private int mScrollItemIndex;
        private bool mDirty = true;
        private string mEventId;
        private DateTime mLastUpdate;

        public bool CanClick
        {
            get
            {
                // False without an entry, and for group entries whose League is 1.
                return mData != null && !(mData is GroupLeaderboardData && mData.League == 1);
            }
        }

        private void Awake()
        {
            mRankData = new List<RankData>();
        }

        private void Start()
        {
            Client.Instance.OnGetRankList += Instance_OnGetRankList;
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the client calling the handler on a destroyed component.
            Client.Instance.OnGetRankList -= Instance_OnGetRankList;
        }

        private void Instance_OnGetRankList(bool success, string eventId, int offset, object[] data, string errMsg)
        {
            if (!success) return;
            // Replies for another event, such as a late page for a previous entry, are dropped.
            if (eventId != mEventId || data == null) return;

            var count = data.Length;
            for (int i = 0; i < count; i++)
            {
                // Rows past the end of the placeholder list are discarded rather than added.
                if (offset >= mRankData.Count)
                    break;

                mRankData[offset].Update(data[i]);
                ++offset;
            }
        }

        public void Show(bool show)
        {
            Control.IsVisible = show;

            if (show)
            {
                RankScrollPanel.ResetVirtualScrollingData();

                // Rows are rebuilt only after Refresh marked them dirty, so reopening the same
                // event keeps loaded rows and request progress.
                if (mDirty)
                {
                    mDirty = false;

                    mRankData.Clear();

                    mRequestedDataCount = 0;
                    mScrollItemIndex = 0;
                    for (int i = 0; i < mCurrentDataCount; i++)
                    {
                        mRankData.Add(new RankData());
                    }
                }

                RankScrollPanel.Virtualize(mRankData);
            }
        }

        public void UpdateItemIndex(int index)
        {
            if (!Control.IsVisible) return;
            // Only the furthest index seen counts, so scrolling back up sends nothing.
            mScrollItemIndex = Mathf.Max(mScrollItemIndex, index);

            // Example with 25-row pages: after the first page (requested 25), index 20 returns
            // since 25 <= 25. Index 21 then requests rows 26 to 50 and raises the requested count
            // to 50.
            if (mScrollItemIndex + 5 <= mRequestedDataCount)
            {
                return;
            }

            // Requests stop once the requested count reaches the placeholder count; the last page
            // can reach past it, e.g. 30 rows still request 26 to 50.
            if (mRequestedDataCount >= mCurrentDataCount) return;

            NetworkManager.Instance.WriteSocket(string.Format("get_rank_list [\"{0}\",{1},{2}]", mEventId, mRequestedDataCount + 1, mRequestedDataCount + mLoadDataCount));
            mRequestedDataCount += mLoadDataCount;
        }

        public void Refresh(LeaderboardData data)
        {
            mData = data;
            // For the same event, a last-update shift of ten seconds or less keeps the cached
            // rows.
            if (mEventId != data.Id || Mathf.Abs((float)(mLastUpdate - data.LastUpdateTime).TotalSeconds) > 10f)
            {
                mEventId = data.Id;
                mLastUpdate = data.LastUpdateTime;
                mCurrentDataCount = data.RankListCount;
                mDirty = true;
            }

            // The player's own row is built from session info, with the session Level in its Rank
            // field; the next line sets the rank label from the entry's Rank.
            MyRankScrollItem.OnScrollPanelItemVirtualize(new RankData()
            {
                Flag = Client.Instance.SessionInfo.Country,
                Rank = Client.Instance.SessionInfo.Level,
                Name = Client.Instance.SessionInfo.Nickname,
                Score = data.Score,
                IsReady = true
            });
            MyRankScrollItem.RankLabel.Text = Leaderboard.GetRankString(data.Rank);

            // The score is hidden only for a high-score entry with Rank -1 and Score 0.
            MyRankScrollItem.ScoreLabel.IsVisible = !(data is HighScoreLeaderboardData && data.Rank == -1 && data.Score == 0);
            LastUpdateLabel.Text = Localization2.GetLang("rak025") + data.LastUpdateTime.ToString("M/d H:mm");
        }
    }
}
