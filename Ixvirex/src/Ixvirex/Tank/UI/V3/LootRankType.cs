/*
 * Loot ranking scopes; World is 1 and Friend follows as 2.
 */
namespace Ixvirex.Tank.UI.V3
{
    public enum LootRankType
    {
        World = 1,
        Friend
    } 
}
