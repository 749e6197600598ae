/*
 * Drives the legion ranking page. Refresh sends two socket requests, and the Client events they
 * trigger fill the ranking list, the player's own legion row and a yesterday-versus-today
 * comparison. Both handlers act only while U_Legion is on its Rank page. The comparison reply
 * stores ranks, levels and scores in fields, starts the GuildRankChange display and locks the
 * panel manager. When that display reports completion, ShowReward unlocks it and, if a reward id
 * came with the reply, opens a CheckBoxUI dialog with GoEquip as its callback.
 */
using Ixvirex.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionRankManager : UGUISingleton<U_LegionRankManager>
    {
        private const string NOT_IN_RANK = "rak021";

        public UGUIClipHelpper ClipHelpper;
        public U_LegionRankItem MyLegionInfo;
        public U_LegionRankChanger GuildRankChange;
        public Text UpdateTimeText;

        List<LegionData> mRankInfoList;

        /// <summary>
        /// Raw strings from the latest show-message reply; ShowReward reads TodayRank and
        /// TodayLevel again after the change display finishes.
        /// </summary>
        private string TodayLevel;
        private string TodayRank;
        private string TodayScore;

        private string YesterdayLevel;
        private string YesterdayRank;
        private string YesterdayScore;

        private string mRewardID;

        protected override void Awake()
        {
            base.Awake();
            mRankInfoList = new List<LegionData>();
            Client.Instance.OnLegionRankContent += Instance_OnLegionRankContent;
            Client.Instance.OnLegionRankShowMessage += Instance_OnLegionRankShowMessage;
            GuildRankChange.OnShowComplete += ShowReward;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnLegionRankContent -= Instance_OnLegionRankContent;
            Client.Instance.OnLegionRankShowMessage -= Instance_OnLegionRankShowMessage;

            if (null != GuildRankChange)
            {
                GuildRankChange.OnShowComplete -= ShowReward;
            }
        }

        public void Refresh()
        {
            // Replies come back through Instance_OnLegionRankShowMessage and
            // Instance_OnLegionRankContent; only the first content page is requested.
            NetworkManager.Instance.WriteSocket("legion_rank_show_message");
            NetworkManager.Instance.WriteSocket("legion_rank_content_page [1]");
        }

        private void Instance_OnLegionRankShowMessage(object obj)
        {
            if( U_Legion.PageType.Rank != UGUISingleton<U_Legion>.Instance.CurrentPageType)
            {
                return;
            }
            var data = obj as Dictionary<string, object>;

            mRewardID = Utility.GetStringValue(data, "decal", string.Empty);
            List<object> contentList = Utility.GetListValue(data, "rank");

            int count = 0;
            if ( null != contentList )
            {
                // Entries are positional: entry 0 holds yesterday and today ranks, entry 1 holds
                // levels and entry 2 holds scores, and any later entries are ignored. Level pairs
                // may be short and then give empty strings, but rank and score pairs are read as
                // two elements.
                foreach (var content in contentList)
                {
                    string[] arrayData = content as string[];

                    if (0 == count)
                    {
                        YesterdayRank = arrayData[0];
                        TodayRank = arrayData[1];
                    }
                    else if (1 == count)
                    {
                        YesterdayLevel = (arrayData.Length > 0) ? arrayData[0] : string.Empty;
                        TodayLevel = (arrayData.Length > 1) ? arrayData[1] : string.Empty;
                    }
                    else if (2 == count)
                    {
                        YesterdayScore = arrayData[0];
                        TodayScore = arrayData[1];
                    }
                    count++;
                }
            }

            int rank;
            bool result = int.TryParse(TodayRank, out rank);
            // An unparsable or zero rank displays as empty; "5" becomes "5th".
            string todayRank = (result && 0 != rank) ? rank.DisplayWithSuffix() : string.Empty;

            result = int.TryParse(YesterdayRank, out rank);
            string yesterdayRank = (result  && 0 != rank) ? rank.DisplayWithSuffix() : string.Empty;

            GuildRankChange.Initial(yesterdayRank, YesterdayLevel, YesterdayScore, todayRank, TodayLevel, TodayScore);

            // Locks the UI until GuildRankChange raises OnShowComplete, which calls ShowReward to
            // unlock it.
            ShowRankChange();
        }

        private void Instance_OnLegionRankContent(object obj)
        {
            if (U_Legion.PageType.Rank != UGUISingleton<U_Legion>.Instance.CurrentPageType )
            {
                return;
            }

            var data = obj as Dictionary<string, object>;

            int lastUpdateTime = Utility.GetIntValue(data, "last_update_time");
            // The value is added to the current local time as seconds, so 3600 shows a time one
            // hour from now.
            DateTime updateTime = DateTime.Now.AddSeconds(lastUpdateTime);
            UpdateTimeText.text = Localization2.Localize("rak025") + updateTime.ToString("MM/dd HH:mm");


            List<object> rankList = Utility.GetListValue(data, "rank");
            // A fresh list is built for each reply; entries that aren't dictionaries are skipped,
            // and the list replaces what the clip helper was showing.
            mRankInfoList = new List<LegionData>();
            foreach (var rankData in rankList)
            {
                var rankInfoData = rankData as Dictionary<string, object>;
                if (null == rankInfoData)
                {
                    continue;
                }
                mRankInfoList.Add(
                    new LegionData()
                    {
                        Name = Utility.GetStringValue(rankInfoData, "name"),
                        Score = Utility.GetIntValue(rankInfoData, "score"),
                        Level = Utility.GetStringValue(rankInfoData, "lv"),
                        Rank = Utility.GetIntValue(rankInfoData, "rank")
                    });
            }
            ClipHelpper.Virtualize(mRankInfoList, true);

            var myDataInfo = Utility.GetDictionaryValue( data, "self_data");
            // self_data may be absent, in which case MyLegionInfo keeps its previous contents.
            if ( null != myDataInfo )
            {
                MyLegionInfo.Refresh(
                    new LegionData()
                    {
                        Name = Utility.GetStringValue(myDataInfo, "name"),
                        Score = Utility.GetIntValue(myDataInfo, "score"),
                        Level = Utility.GetStringValue(myDataInfo, "lv"),
                        Rank = Utility.GetIntValue(myDataInfo, "rank")
                    });
            }
        }

        private void ShowRankChange()
        {
            UIPanelManager.Lock();
            GuildRankChange.ShowRank();
        }

        private void ShowReward()
        {
            UIPanelManager.UnLock();
            if ( false == string.IsNullOrEmpty(mRewardID) &&
                mRewardID != "0")
            {
                int rank;
                bool result = int.TryParse(TodayRank, out rank);
                // A numeric TodayRank shows as an ordinal, so "2" gives "2nd"; otherwise
                // TodayLevel followed by localized text is used.
                string rankStr = result ? rank.DisplayWithSuffix() : TodayLevel + Localization2.Localize("lgn064");

                string rewardStr = string.Format(Localization2.Localize("lgn053"), rankStr, Localization2.Localize(mRewardID));

                CheckBoxUI.OpenUI(string.Empty, rewardStr, null, GoEquip, null, Localization2.Localize("btn096"),TextAnchor.UpperLeft);
            }
        }

        /// <summary>
        /// Callback passed to the reward dialog; opens the decal achievement link.
        /// </summary>
        private void GoEquip()
        {
            AchievementLink.OpenLink(AchievementLink.Link.Decal);
        }
    }
}
