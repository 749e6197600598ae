namespace Ixvirex.Tank.UI.FriendRoom
{
    /// <summary>
    /// 房間類型
    /// </summary>
    public enum RoomType { TwoVsTwo = 2, FiveVsFive, LegionVsLegion }
}
