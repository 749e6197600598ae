/*
 * Fills a leaderboard information panel from one LeaderboardData. Refresh first shows the league
 * label, readme button and milestone panel only for group leaderboards. For those, it reads the
 * group data as a RankEventElement and drives the progress bar and the three milestones from the
 * third milestone condition. It then fills the three group rows when group data exists, and
 * finally sets the hint, score, rank and countdown. The static helpers look up gift entries in
 * GameDataDownloader.InboxData by id and fall back to an empty string or false when the id is
 * absent.
 */
using UnityEngine;
using System;

namespace Ixvirex.Tank.UI.Leaderboard {
	public class Information : MonoBehaviour {
		[AutoReference(Self = true)]
		public dfPanel Control = null;
		[AutoReference]
		public dfButton LeagueReadmeBtn = null;
		[AutoReference]
		public dfPanel LeagueReadmePanel = null;

		[AutoReference]
		public dfLabel LeaderboardLabel = null;
		[AutoReference]
		public dfLabel LeagueLabel = null;
		[AutoReference]
		public Group Group1 = null;
		[AutoReference]
		public Group Group2 = null;
		[AutoReference]
		public Group Group3 = null;
		[AutoReference]
		public dfProgressBar MilestoneProgressBar = null;
		[AutoReference]
		public dfLabel ScoreLabel = null;
		[AutoReference]
		public dfLabel RankLabel = null;
		[AutoReference]
		public CountdownLabel TimeRemainedLabel = null;
		[AutoReference]
		public dfPanel MilestonePanel = null;
		[AutoReference]
		public Milestone Milestone1 = null;
		[AutoReference]
		public Milestone Milestone2 = null;
		[AutoReference]
		public Milestone Milestone3 = null;
		[AutoReference]
		public dfLabel AchieveCountLabel = null;
		[AutoReference]
		public dfLabel LeagueHintLabel = null;

		void Start () {
			LeagueReadmeBtn.Click += delegate(dfControl c, dfMouseEventArgs args) {
				LeagueReadmePanel.IsVisible = true;
			};
		}
		/// <summary>
		/// The readme panel is hidden on every Show call, so it only appears again through the
		/// button click wired in Start.
		/// </summary>
		public void Show (bool p) {
			Control.IsVisible = p;
			LeagueReadmePanel.IsVisible = false;
		}

		public void Refresh (LeaderboardData data) {
			LeaderboardLabel.Text = data.GetNameKey().GetLang();
			bool isGroup = data is GroupLeaderboardData;
			LeagueLabel.IsVisible = isGroup;
			LeagueReadmeBtn.IsVisible = isGroup;
			MilestonePanel.IsVisible = isGroup;

			IGroup group = data.GetGroupData();

			if (isGroup) {
				// The cast throws InvalidCastException if a group leaderboard carries any other
				// IGroup type.
				RankEventElement rankEventElement = (RankEventElement)group;

				LeagueLabel.Text = ((GroupLeaderboardData)(data)).GetLeague(dfGuiTools.GetLang);
				int milestoneChallenge = rankEventElement.MilestoneCondition3;
				// Progress is measured against the third milestone. For example, MilestoneValue 30
				// and MilestoneCondition3 40 give 0.75, and values past the condition give a ratio
				// above 1.
				float value = (float)(data.MilestoneValue) / (float)(milestoneChallenge);

				MilestoneProgressBar.Value = value;
				// Places the label so its right edge sits at the progress point. With a parent
				// width of 200, a value of 0.75 and a label width of 30, x is 200 * 0.75 - 30 =
				// 120.
				SetRelativePositionXToParent (AchieveCountLabel, value, - AchieveCountLabel.Size.x);

				Milestone1.SetConditionReward (rankEventElement, rankEventElement.MilestoneCondition1, 1, data.MilestoneValue);
				Milestone2.SetConditionReward (rankEventElement, rankEventElement.MilestoneCondition2, 2, data.MilestoneValue);
				Milestone3.SetConditionReward (rankEventElement, rankEventElement.MilestoneCondition3, 3, data.MilestoneValue);
				// The count is clamped to the third condition, so 50 against 40 shows "40".
				AchieveCountLabel.Text = Mathf.Min (data.MilestoneValue, rankEventElement.MilestoneCondition3).ToString ();

				group = rankEventElement;
			}
			// For group boards, group is the same RankEventElement; for other boards it is
			// whatever GetGroupData returned, and the rows are left untouched when that is null.
			if (group != null) {
				Group1.SetConditionReward (group, group.Condition1, data.League, 1);
				Group2.SetConditionReward (group, group.Condition2, data.League, 2);
				Group3.SetConditionReward (group, group.Condition3, data.League, 3);
			}

			LeagueHintLabel.Text = data.HintKey.GetLang();
			ScoreLabel.Text = data.Score.ToString ();
			// The score is hidden only for a high-score board with rank -1 and score 0.
			ScoreLabel.IsVisible = !(data is HighScoreLeaderboardData && data.Rank == -1 && data.Score == 0);
			RankLabel.Text = Leaderboard.GetRankString (data.Rank);
			// When the countdown finishes, the callback replaces the text with a localized message
			// and forces the label visible.
			TimeRemainedLabel.Countdown (data.FinishTime, delegate() {
				TimeRemainedLabel.Text = "rak015".GetLang ();
				TimeRemainedLabel.IsVisible = true;
			});

		}

		/// <summary>
		/// Only x changes, while y and z are kept; ratio is a fraction of the parent's width plus a
		/// pixel offset.
		/// </summary>
		public static void SetRelativePositionXToParent (dfControl c, float ratio, float offset = 0) {
			Vector3 vec = c.RelativePosition;
			vec.x = c.Parent.Size.x * ratio + offset;
			c.RelativePosition = vec;
		}

		public static string GetGiftTextureId (string giftId){
			if(GameDataDownloader.InboxData.ContainsKey(giftId)){
				return GameDataDownloader.InboxData[giftId].BigIcon;
			}
			return string.Empty;
		}
		
		public static string GetGiftInfoMsg(string giftId){
			if(GameDataDownloader.InboxData.ContainsKey(giftId)){
				return GameDataDownloader.InboxData[giftId].Msg;
			}
			return string.Empty;
		}
		
		public static bool IsLuckyBag(string giftId){
			if(GameDataDownloader.InboxData.ContainsKey(giftId)){
				return GameDataDownloader.InboxData[giftId].Type == 11 ;
			}
			return false;
		}
	}
}
