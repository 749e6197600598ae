namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    /// <summary>SessionInfo.MilestoneReward: whether the milestone reward pop-up shows.</summary>
    public enum RewardState
    {
        None = 0,
        /// <summary>Shown on each visit until the player closes it or the rank drops.</summary>
        POPUP_WILL_SHOW_UNTIL_PRESSED_CLOSE_OR_RANK_DOWN = 1,
        /// <summary>Closed by the player; hidden until the rank drops.</summary>
        HiddenPopUpUntilRankDown = 2,
    }
}
