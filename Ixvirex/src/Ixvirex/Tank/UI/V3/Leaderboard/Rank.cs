/*
 * Rank list tab. It keeps a list of placeholder RankData entries sized to the board's
 * RankListCount, lets the scroll panel virtualize it, and fills entries in as get_rank_list
 * replies arrive. Refresh marks the list dirty when the event id or update time changes, and the
 * next Show rebuilds it. Scroll items report their index through UpdateItemIndex, which requests
 * blocks of 25 rows ahead of the deepest row seen. A fixed row shows the local player's own rank
 * and score.
 */
namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Ixvirex.Networking;
    using Ixvirex.Tank.UI.Leaderboard;
    using System;

    public class Rank : MonoBehaviour
    {
        /// <summary>
        /// Default list size, used until Refresh replaces it with the board's RankListCount.
        /// </summary>
        int mTotalDataCount = 100;

        int mDataCountPerRequest = 25;

        [SerializeField]
        UGUIClipHelpper RankScrollPanel;
        [SerializeField]
        RankScrollItem MyRankScrollItem;
        [SerializeField]
        Text LastUpdate;

        LeaderboardData mData;

        List<RankData> mRankData;

        int mRequestedDataCount = 0;

        int mScrollItemIndex = 0;

        string mEventId = null;

        DateTime mLastUpdate;

        /// <summary>
        /// When true, the next Show rebuilds the placeholder list and restarts paging; Refresh sets
        /// it.
        /// </summary>
        bool mDirty = true;

        public bool CanClick
        {
            get
            {
                // Rows can be clicked only once data is set, and never on a group board in league
                // 1.
                return mData != null && !(mData is GroupLeaderboardData && mData.League == 1);
            }
        }

        void Awake()
        {
            mRankData = new List<RankData>();
        }

        void Start()
        {
            Client.Instance.OnGetRankList += Instance_OnGetRankList;
        }

        void OnDestroy()
        {
            Client.Instance.OnGetRankList -= Instance_OnGetRankList;
        }

        /// <summary>
        /// Failed replies, replies for another event and empty payloads are ignored. Each item
        /// updates the entry at offset, counting up, and items past the end of the list are
        /// dropped.
        /// </summary>
        void Instance_OnGetRankList(bool success, string eventId, int offset, object[] data, string errMsg)
        {
            if (!success)
            {
                return;
            }

            if (eventId != mEventId)
            {
                return;
            }

            if (data == null)
            {
                return;
            }

            int len = data.Length;

            for (int i = 0; i < len; i++)
            {
                if (offset >= mRankData.Count)
                {
                    break;
                }
                
                mRankData[offset].Update(data[i]);
                offset++;
            }
        }

        /// <summary>
        /// A rebuild resets the paging counters and adds mTotalDataCount empty entries; Virtualize
        /// runs whether or not a rebuild happened.
        /// </summary>
        public void Show(bool show)
        {
            if (show)
            {
                if (mDirty)
                {
                    mDirty = false;
                    mRankData.Clear();
                    mRequestedDataCount = 0;
                    mScrollItemIndex = 0;

                    for (int i = 0; i < mTotalDataCount; i++)
                    {
                        mRankData.Add(new RankData());
                    }
                }

                RankScrollPanel.Virtualize(mRankData, true);
            }
        }

        public void UpdateItemIndex(int index)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Only the deepest index counts, so scrolling back up sends nothing.
            mScrollItemIndex = Mathf.Max(mScrollItemIndex, index);

            // With nothing requested yet, the first row asks for rows 1 to 25. Later, with 25
            // requested and a deepest index of 21, 4 rows remain, fewer than 5, so rows 26 to 50
            // are requested and the count becomes 50.
            if (mRequestedDataCount - mScrollItemIndex < 5 &&
                mRequestedDataCount < mTotalDataCount)
            {
                NetworkManager.Instance.WriteSocket(string.Format(
                        "get_rank_list [\"{0}\",{1},{2}]", mEventId, mRequestedDataCount + 1, mRequestedDataCount + mDataCountPerRequest));
                mRequestedDataCount += mDataCountPerRequest;
            }
        }

        public void Refresh(LeaderboardData data)
        {
            mData = data;

            // A rebuild is needed when the event changes or the update time moves by more than 10
            // seconds in either direction.
            if (mEventId != data.Id ||
                Mathf.Abs((float)(mLastUpdate - data.LastUpdateTime).TotalSeconds) > 10f)
            {
                mEventId = data.Id;
                mLastUpdate = data.LastUpdateTime;

                mTotalDataCount = data.RankListCount;
                mDirty = true;
            }

            // The player's own row is built from session info, with the session level placed in
            // the Rank field that RankScrollItem draws as the level icon. Its rank text is then
            // overwritten with the board rank.
            MyRankScrollItem.OnScrollPanelItemVirtualize(new RankData
                {
                    Flag = Client.Instance.SessionInfo.Country,
                    Rank = Client.Instance.SessionInfo.Level,
                    Name = Client.Instance.SessionInfo.Nickname,
                    Score = data.Score,
                    IsReady = true
                }
            );
            MyRankScrollItem.Rank.text = Leaderboard.GetRankString(data.Rank);
            // The score is hidden only on a high-score board where the player is unranked and has
            // a score of 0.
            Utility.SetActive(MyRankScrollItem.Score, 
                            !(data is HighScoreLeaderboardData && 
                            data.Rank == -1 &&
                            data.Score == 0));

            LastUpdate.text = Localization2.GetLang(Leaderboard.LAST_UPDATE_TIME) + data.LastUpdateTime.ToString("M/d H:mm");
        }
    }
}
