/*
 * Fills a leaderboard's information view from one LeaderboardData: its title, league, score, rank,
 * remaining time, rules text and up to three group rewards. Grouped data (GroupLeaderboardData)
 * also shows the league label, the readme button and the milestone panel. That panel has a
 * progress bar and three milestones, all measured against the third milestone condition. The
 * static helpers look gifts up in the downloaded inbox data and return an empty string or false
 * for unknown IDs.
 */
using System;
using Ixvirex.Tank.UI.Leaderboard;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    public class Information : MonoBehaviour
    {
        [AutoReference]
        public Button LeagueReadmeBtn;

        [SerializeField]
        public RectTransform LeagueReadmePanel;

        [SerializeField]
        public Text LeaderboardLabel;

        [SerializeField]
        public Text LeagueLabel;

        [SerializeField]
        public Group Group1;

        [SerializeField]
        public Group Group2;

        [SerializeField]
        public Group Group3;

        [SerializeField]
        public Text ScoreLabel;

        [SerializeField]
        public Text RankLabel;

        [SerializeField]
        public CountdownText TimeRemainedLabel;

        [SerializeField]
        public Image MilestoneProgressBarFore;

        [SerializeField]
        public Image MilestoneProgressBarBack;

        [SerializeField]
        public RectTransform MilestonePanel;

        [SerializeField]
        public Milestone Milestone1;

        [SerializeField]
        public Milestone Milestone2;

        [SerializeField]
        public Milestone Milestone3;

        [SerializeField]
        public Text AchieveCountLabel;

        [SerializeField]
        public Text LeagueRules;

        private void Start()
        {
            // The readme opens through UIPanelManager as the leaderboard's inner pop panel before
            // the readme content is made visible.
            LeagueReadmeBtn.onClick.AddListener(() =>
            {
                UIPanelManager.Open(MonoSingleton<Leaderboard>.Instance.InnerPopPanel);
                LeagueReadmePanel.SetActive(true);
            });
        }

        public void Show(bool show)
        {
            // Resets the readme to hidden.
            LeagueReadmePanel.SetActive(false);
        }

        public void Refresh(LeaderboardData data)
        {
            LeaderboardLabel.text = Localization2.GetLang(data.GetNameKey());
            bool isGrouped = data is GroupLeaderboardData;
            LeagueLabel.SetActive(isGrouped);
            LeagueReadmeBtn.SetActive(isGrouped);
            MilestonePanel.SetActive(isGrouped);

            IGroup group = data.GetGroupData();
            if (isGrouped)
            {
                // For grouped data GetGroupData must return a RankEventElement, or this cast
                // throws.
                var rankInfo = (RankEventElement)group;
                LeagueLabel.text =
                    ((GroupLeaderboardData)data).GetLeague(Localization2.GetLang);

                int conditionValue = rankInfo.MilestoneCondition3;
                // Example: a milestone value of 30 against a third condition of 60 gives 0.5, so
                // the fore bar's sizeDelta becomes half the back bar's; a condition of 0 yields
                // infinity or NaN from the float division instead of an exception.
                float progressRatio = (float) data.MilestoneValue/conditionValue;
                MilestoneProgressBarFore.rectTransform.sizeDelta =
                    MilestoneProgressBarBack.rectTransform.sizeDelta*progressRatio;
                // Places the count label at ratio times the parent's width, minus the label's own
                // width; with a 400-wide parent, ratio 0.5 and a 60-wide label, x is 140.
                SetRelativePositionXToParent(AchieveCountLabel.rectTransform, progressRatio,-AchieveCountLabel.rectTransform.sizeDelta.x);

                Milestone1.SetConditionReward(rankInfo, rankInfo.MilestoneCondition1, 1, data.MilestoneValue);
                Milestone2.SetConditionReward(rankInfo, rankInfo.MilestoneCondition2, 2, data.MilestoneValue);
                Milestone3.SetConditionReward(rankInfo, rankInfo.MilestoneCondition3, 3, data.MilestoneValue);
                // Capped at the condition, so 75 against 60 shows 60.
                AchieveCountLabel.text = Mathf.Min(data.MilestoneValue, conditionValue).ToString();
                group = rankInfo;
            }
            // Non-grouped data still shows group rewards when GetGroupData returns one; each Group
            // gets its condition, the data's league and its index 1 to 3.
            if (group != null)
            {
                Group1.SetConditionReward(group, group.Condition1, data.League, 1);
                Group2.SetConditionReward(group, group.Condition2, data.League, 2);
                Group3.SetConditionReward(group, group.Condition3, data.League, 3);
            }
            LeagueRules.text = Localization2.GetLang(data.HintKey);
            ScoreLabel.text = data.Score.ToString();
            // Hidden only for a high-score board with rank -1 and a score of 0.
            ScoreLabel.SetActive(!(data is HighScoreLeaderboardData && data.Rank == -1 && data.Score == 0));
            RankLabel.text = Leaderboard.GetRankString(data.Rank);

            // When the countdown ends, the label shows the rak015 text and is enabled.
            TimeRemainedLabel.Countdown(data.FinishTime,
                () =>
                {
                    TimeRemainedLabel.Text = Localization2.GetLang("rak015");
                    TimeRemainedLabel.IsEnable = true;
                });
        }

        public static void SetRelativePositionXToParent(RectTransform m_RectTrans, float ratio, float offset = 0)
        {
            var viewPortSize = m_RectTrans.transform.parent.GetComponent<RectTransform>().sizeDelta;
            var anchorPosition = m_RectTrans.anchoredPosition;
            anchorPosition.x = viewPortSize.x * ratio + offset;
            m_RectTrans.anchoredPosition = anchorPosition;
        }

        static public string GetGiftTextureId(string giftId)
        {
            if (GameDataDownloader.InboxData.ContainsKey(giftId))
            {
                return GameDataDownloader.InboxData[giftId].BigIcon;
            }
            return string.Empty;
        }

        public static string GetGiftInfoMsg(string giftId)
        {
            if (GameDataDownloader.InboxData.ContainsKey(giftId))
            {
                return GameDataDownloader.InboxData[giftId].Msg;
            }
            return string.Empty;
        }

        /// <summary>
        /// Null or empty IDs return false before any lookup.
        /// </summary>
        public static bool IsLuckyBag(string giftId)
        {
            if (string.IsNullOrEmpty(giftId))
            {
                return false;
            }
            if (GameDataDownloader.InboxData.ContainsKey(giftId))
            {
                return GameDataDownloader.InboxData[giftId].Type == 11;
            }
            return false;
        }
    }
}
