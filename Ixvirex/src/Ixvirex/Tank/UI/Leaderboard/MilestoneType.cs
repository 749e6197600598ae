/*
 * Enumerates milestone kinds with explicit values one through five.
 */
namespace Ixvirex.Tank.UI.Leaderboard
{
    public enum MilestoneType
    {
        Score=1,
        Battles=2,
        Revenge=3,
        Kill=4,
        Wins=5
    }
}
