/*
 * Places one milestone marker on a progress bar and fills in its reward. SetConditionReward writes
 * the condition and unit, and draws the reward with Group.FillRewardInfo. It marks the milestone
 * achieved once the player's value reaches the condition. It also positions the marker along its
 * parent in proportion to the condition.
 */
using UnityEngine;
using Ixvirex;

namespace Ixvirex.Tank.UI.Leaderboard
{
    public class Milestone : MonoBehaviour
    {
        [AutoReference(Self = true)]
        public dfControl Control;

        [AutoReference("MilestoneUnitLabel")]
        public dfLabel UnitLabel;

        [AutoReference("MilestoneConditionLabel")]
        public dfLabel ConditionLabel;

        [AutoReference("MilestoneRewardItemLabel")]
        public dfLabel RewardItemLabel;

        [AutoReference("MilestoneRewardTexture")]
        public dfTextureSprite RewardTexture;

        [AutoReference("MilestoneRewardAmountLabel")]
        public dfLabel RewardAmountLabel;

        [AutoReference("MilestoneAchieveSprite")]
        public dfSprite AchieveSprite;

        Vector2 mTextureSize;

        void Start()
        {
            // Kept from Start, so reward icons use the sprite's starting size.
            mTextureSize = RewardTexture.Size;
        }

        public void SetConditionReward(RankEventElement rank, int condition, int group, int milestoneValue)
        {
            ConditionLabel.Text = condition.ToString();
            UnitLabel.Text = dfGuiTools.GetLang(rank.MilestoneTitle);

            int number, days;
            string giftId;
            if (rank.TryGetMilestoneReward(group, out giftId, out number, out days))
            {
                Group.FillRewardInfo(giftId, number, days, RewardTexture, mTextureSize, RewardItemLabel, RewardAmountLabel);
            }

            // Equal values count as achieved.
            AchieveSprite.IsVisible = milestoneValue >= condition;

            // The fraction is condition over MilestoneCondition3, so 50 of 200 gives 0.25. The
            // float casts stop integer division from truncating it to 0.
            Information.SetRelativePositionXToParent(Control, (float)condition / (float)rank.MilestoneCondition3);
        }
    }
}
