/*
 * Declares a leaderboard group: a reward lookup by league and group that returns gift id, number
 * and days through out values, plus three condition strings.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.Leaderboard
{
    /// <summary>
    /// ListPolicy Group 物件
    /// </summary>
    public interface IGroup
    {
        bool TryGetGroupReward(int league, int group, out string giftId, out int number, out int days);

        string Condition1 { get; }

        string Condition2 { get; }

        string Condition3 { get; }
    }
}
