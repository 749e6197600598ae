/*
 * Fills one milestone marker: the condition value and unit title, the event's reward for the given
 * group when one exists, and a check once the player's milestone value reaches the condition. The
 * marker's x position is proportional to the condition.
 */
namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    using UnityEngine;
    using UnityEngine.UI;

    [NullCheckable]
    public class Milestone : Reward
    {
        [SerializeField]
        RectTransform m_RectTrans;
        [SerializeField]
        Text m_Unit = null;
        [SerializeField]
        Text m_Condition = null;
        [SerializeField]
        Image m_Check = null;

        public void SetConditionReward(RankEventElement rank, int condition, int group, int milestoneValue)
        {
            m_Condition.text = condition.ToString();
            m_Unit.text = dfGuiTools.GetLang(rank.MilestoneTitle);
            int number;
            int days;
            string giftId;
            if (rank.TryGetMilestoneReward(group, out giftId, out number, out days))
            {
                FillRewardInfo(giftId, number, days);
            }
            Utility.SetActive(m_Check, milestoneValue >= condition);
            // The relative x is condition divided by MilestoneCondition3; condition 50 with a
            // third condition of 200 sits at 0.25, and the third condition itself sits at 1.
            Information.SetRelativePositionXToParent(m_RectTrans, (float)condition / (float)(rank.MilestoneCondition3), 0f);
        }
    }
}
