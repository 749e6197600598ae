/*
 * Friend presence states: offline, online, or in battle.
 */
namespace Ixvirex.Tank.UI.V3
{
	public enum FriendStatus
	{
		Offline,
		Online,
		Battle
	}
}
