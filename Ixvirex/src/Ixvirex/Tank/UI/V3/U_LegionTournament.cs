/*
 * Fills the legion tournament page from one socket reply: rank and position score tables, the
 * legion's total score and a list of daily scores. Items are instantiated from prefabs only when
 * no existing one fits, and they are reused on later replies, matched by Id for the tables and by
 * index for the days. The reply's countdown calls Refresh when it expires, so the page requests
 * new data on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionTournament : UGUISingleton<U_LegionTournament>
    {
        public List<U_TournamentRank> RankItemList;
        public List<U_TournamentRank> LevelItemList;
        public List<U_RankScoreItem> RankScoreItemList;

        public RectTransform RankItemPanel;
        public RectTransform LevelItemPanel;
        public RectTransform RankScorePanel;
        public GameObject RankItemPrefab;
        public GameObject RankScorePrefab;

        public CountdownText UpdateScoreTime;
        public Text MyLegionScore;

        protected override void Awake()
        {
            base.Awake();
            Client.Instance.OnLegionRankExplain += Instance_OnLegionRankExplain;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnLegionRankExplain -= Instance_OnLegionRankExplain;
        }

        public void Refresh()
        {
            NetworkManager.Instance.WriteSocket("legion_rank_explain_page [1]");
        }

        private void Instance_OnLegionRankExplain(object obj)
        {
            if ( U_Legion.PageType.Tournament != UGUISingleton<U_Legion>.Instance.CurrentPageType)
            {
                return;
            }
            var data = obj as Dictionary<string, object>;

            // level2score is a list of groups, each an array of string arrays. A row whose first
            // value parses as an int is a rank row [rank, value]; any other is a position row [id,
            // value, score]. For example, ["3", "x"] goes to RankItemList with Id "3".
            List<object> levelList = Utility.GetListValue(data, "level2score");

            foreach ( var gotocourse in levelList)
            {
                var levelScoreList = gotocourse as object[];
                foreach ( var levelScore in levelScoreList)
                {
                    int rank;
                    string[] arrayData = levelScore as string[];
                    U_TournamentRank item;

                    if (int.TryParse(arrayData[0].ToString(), out rank))
                    {
                        // The lookup compares Id with the rank's string form, so "03" parses to 3
                        // and matches Id "3".
                        item = RankItemList.Find(rk => rk.Id == rank.ToString());
                        if (null == item)
                        {
                            item = RankItemPanel.AddPrefab(RankItemPrefab).GetComponent<U_TournamentRank>();
                            RankItemList.Add(item);
                        }
                        item.Refresh(rank, arrayData[1].ToString());
                    }
                    else
                    {   // 公會職位無法TryParse (連隊長、後勤...)
                        item = LevelItemList.Find(rk => rk.Id == arrayData[0].ToString());

                        if (null == item)
                        {
                            // Position rows use the same RankItemPrefab but live under
                            // LevelItemPanel.
                            item = LevelItemPanel.AddPrefab(RankItemPrefab).GetComponent<U_TournamentRank>();
                            LevelItemList.Add(item);
                        }
                        if (int.TryParse(arrayData[2].ToString(), out rank))
                        {
                            item.Refresh(rank, arrayData[0].ToString(), arrayData[1].ToString());
                        }
                        else
                        {
                            // The item has already been created and kept; it just isn't refreshed.
                            Debug.LogError("TryParse Rank Score Is Error");
                        }
                    }
                }
            }

            // A missing left_time defaults to -1, which gives a target one second in the past.
            int nextUpdateTime = Utility.GetIntValue(data, "left_time", -1);
            UpdateScoreTime.Countdown(DateTime.Now.AddSeconds(nextUpdateTime), Refresh);

            int legionAllRankScore = Utility.GetIntValue(data, "legion_all_score");
            MyLegionScore.text = legionAllRankScore.ToString();

            List<object> dayScoreList = Utility.GetListValue(data, "legion_day_score");
            // Day items are filled by index; items beyond the new count keep their earlier values.
            for (int i = 0; i < dayScoreList.Count; i++)
            {
                Dictionary<string, object> score = dayScoreList[i] as Dictionary<string, object>;
                // start_time goes through Utility.GetDateTime and is shown in local time.
                DateTime dateTime = Utility.GetDateTime(Utility.GetIntValue(score, "start_time", -1)).ToLocalTime();
                int rankScore = Utility.GetIntValue(score, "score");

                U_RankScoreItem item;
                if (i >= RankScoreItemList.Count)
                {
                    item = RankScorePanel.AddPrefab(RankScorePrefab).GetComponent<U_RankScoreItem>();
                    RankScoreItemList.Add(item);
                }
                else
                {
                    item = RankScoreItemList[i];
                }
                item.Refresh(dateTime, rankScore);
            }
        }
    }
}
