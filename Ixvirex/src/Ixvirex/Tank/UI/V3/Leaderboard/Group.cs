/*
 * Shows a leaderboard group's rank range and its reward, reusing the reward display inherited from
 * Reward.
 */
using Ixvirex.Tank.UI.Leaderboard;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    public class Group : Reward
    {
        [SerializeField]
        private Text m_Condition;

        public void SetConditionReward(IGroup group, string conditionString,int league, int groupIndex)
        {
            // Example: "4~10" shows #4~#10 and "3" shows #3; any part after a second tilde is not
            // shown.
            if (conditionString.Contains("~"))
            {
                var conditions = conditionString.Split(new[] {'~'});
                m_Condition.text = string.Format("#{0}~#{1}", conditions[0], conditions[1]);
            }
            else
            {
                m_Condition.text = "#"+conditionString;
            }

            var rewardNum = 0;
            var vipExp = 0;
            // If no reward is found, FillRewardInfo is skipped and the reward widgets keep
            // whatever they showed before.
            if (group.TryGetGroupReward(league, groupIndex, out mGiftId, out rewardNum, out vipExp))
            {
                FillRewardInfo(mGiftId, rewardNum, vipExp);
            }
        }

    }
}
