/*
 * Fills one tournament reward row in one of two forms. Refresh(no, rewardID) shows a placement:
 * the title comes from mRankLang, the rank icon is hidden and the reward id gives the name text.
 * Refresh(score, rank, rewardID) shows a grade tier, with the score in the title and an icon built
 * from the grade. Both load the reward icon at 100×100 and read reward text from rewardID plus
 * "i".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class U_TournamentRank : UGUIContainer
	{
		const string RANK_S = "LegionRank-icon_Ss";
		const string RANK_A = "LegionRank-icon_As";
		const string RANK_B = "LegionRank-icon_Bs";
		const string RANK_C = "LegionRank-icon_Cs";
		const string RANK_D = "LegionRank-icon_Ds";

		public string Id;
		public Text TitleText;
		public Image RankIcon;
		public Text RankText;
		public RawImage RewardIcon;
		public Text RewardText;

		string[] mRankLang = new string[] { "lgn058", "lgn059", "lgn060", "lgn061", "lgn062" };

		public void Refresh(int no, string rewardID)
		{
			Id = no.ToString();
			// The index is clamped, so no 1 picks lgn058, no 5 picks lgn062, and any value above 5
			// or below 1 reuses the last or first entry.
			this.TitleText.text = string.Format("{0}", Localization2.Localize(mRankLang[Mathf.Clamp(no - 1, 0, 4)]));
			this.RankIcon.enabled = false;
			uGUITools.UGuiLoadingIcon(this.RewardIcon, rewardID, Vector2.one * 100);
			this.RankText.text = Localization2.Localize(rewardID);
			this.RewardText.text = Localization2.Localize(rewardID + "i");
		}

		public void Refresh(int score, string rank, string rewardID)
		{
			Id = rank;
			this.TitleText.text = string.Format(Localization2.Localize("lgn063"), score);
			this.RankIcon.enabled = true;
			// rank "A" builds "LegionRank-icon_As", the same pattern as the RANK_ constants.
			this.RankIcon.ChangerSprite(string.Format("LegionRank-icon_{0}s", rank));
			this.RankText.text = Localization2.Localize("lgn064");
			uGUITools.UGuiLoadingIcon(this.RewardIcon, rewardID, Vector2.one * 100);
			this.RewardText.text = Localization2.Localize(rewardID + "i");
		}
	}
}
