using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The scene table's tab groups and list rows, and the typed input's Name[n] path segment, each through the start;
	// the mission window.
	public class TabsAndListsTests
	{

		static string Row(string list, int index, string field) => list + "/DragPanel/m_Content/Item : " + index + "/" + field;

		// The community window's tabs: another player's invite, their mail and the blacklist each on its own page.
		[Fact]
		public void TheCommunityTabsShowInvitesMailAndTheBlacklist()
		{
			var other = new OtherPlayer();
			Game.EnterLobby();
			var me = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			me.Invites.Clear();
			me.Ignores.Clear();
			me.Mails.Clear();
			other.Ask("invite_friend", "[\"" + me.Id + "\"]");
			other.Ask("new_mail", "[\"" + me.Id + "\",\"Tabs\",\"Hello\"]");
			me.Ignores.Add(other.Account);
			const string Window = "Lobby/UITop/CommunityUI(Clone)/";
			Game.Player("click Lobby/CommunityBtn");
			Game.Player("click " + Window + "m_Tab/Tab2");
			Game.RunUntil(() => Game.Text(Row(Window + "m_FriendInvite/m_Scroll", 0, "m_Nickname")) == other.Nick, 5, "the invite");
			Game.Player("click " + Window + "m_Tab/Tab3");
			Game.RunUntil(() => Game.Text(Row(Window + "m_Mailbox/m_Scroll", 0, "m_MailTitle")) == "Tabs", 5, "the mail");
			Game.Player("click " + Window + "m_Tab/Tab5");
			Game.RunUntil(() => Game.Text(Row(Window + "m_Blacklist/m_Scroll", 0, "m_Nickname")) == other.Nick, 5, "the blacklist");
		}

		// The shop's tabs: another tab's toggle takes the strip over and its list (Iap2Table's offers of its type) replaces the last.
		[Fact]
		public void TheShopTabsSwitch()
		{
			Game.EnterLobby();
			const string Shop = "Lobby/UITop/IapUI_uGui(Clone)/m_IapMenu/";
			Game.Player("click Lobby/m_MainMenu/BuyBtn");
			Game.RunUntil(() => Engine.FindByPath(Shop + "m_Content/m_ScrollRect/m_Content/m_ItemPrefab(Clone)") != null, 5, "the gold offers");
			foreach (var (tab, title) in new[] { ("TankCoin", "Chest of coins"), ("Vip", "VIP pass"), ("Magent", "Magnet pack") })
			{
				Game.Player("click " + Shop + "m_Tabstrip/" + tab);
				Assert.Equal(title, Game.Text(Shop + "m_Content/m_ScrollRect/m_Content/m_ItemPrefab(Clone)/m_TitleText"));
			}
			Assert.False(Engine.FindByPath(Shop + "m_Tabstrip/Gold").GetComponent<Toggle>().isOn);
			Game.Player("click " + Shop + "m_Tabstrip/Gold");
			Game.RunUntil(() => Game.Text(Shop + "m_Content/m_ScrollRect/m_Content/m_ItemPrefab(Clone)[2]/m_TitleText") == "Sack of gold", 5, "the gold offers again");
		}

		// The mission window's row of the mission titled so (the list orders them by state), or null.
		static string MissionRow(string list, string title) =>
			Enumerable.Range(0, 3).Select(i => Row(list, i, "")).FirstOrDefault(row => Game.Text(row + "TitleText") == title);

		// A mission row shows its reward: the icon and the amount of its InboxTable row.
		static bool ShowsReward(string row, string amount) =>
			Game.Text(row + "RewardText") == amount && Engine.FindByPath(row).GetComponent<U_MissionItem>().RewardImage.IsActive();

		// The mission window's lists: an achievement reached and a daily mission done show their rewards and are taken for that money,
		// another given up, its new one counted down and offered for gold; the daily page shows how many of the day's missions are done: of three battles, five kills and two wins,
		// the three battles, and the day's reward.
		[Fact]
		public void TheMissionWindowShowsTheDaysProgressAndListsMissionsToCompleteAndGiveUp()
		{
			var account = Game.Relogin(a => { a.Level = 5; a.Battles = 3; a.Kills = 0; a.Win = 0; a.Cash = 10; a.TeachStep = -1; a.DoneMissions.Clear(); a.MissionStart.Clear(); });
			const string Window = "Lobby/UITop/Mission(Clone)/";
			Game.Player("click Lobby/m_Info/MissionBtn");
			Game.Player("click " + Window + "TabGroup/Tab1");
			Game.RunUntil(() => MissionRow(Window + "AchievemnetPanel", "Reach level 5") != null, 5, "the achievements");
			int money = account.GMoney;
			Assert.True(ShowsReward(MissionRow(Window + "AchievemnetPanel", "Reach level 5"), "x1000"));
			Game.Player("click " + MissionRow(Window + "AchievemnetPanel", "Reach level 5") + "Button");
			Game.RunUntil(() => account.GMoney == money + 1000, 5, "the achievement's money");
			Game.Player("click " + Window + "TabGroup/Tab2");
			Game.RunUntil(() => MissionRow(Window + "MissionPanel", "Fight battles") != null, 5, "the daily missions");
			Game.RunUntil(() => Game.Text(Window + "OneMission/ProgressText") == "1/3", 5, "the day's progress");
			Assert.Equal("X10", Game.Text(Window + "OneMission/InfoItemPanel/InfoPrefab(Clone)/ItemLabel"));
			Assert.True(ShowsReward(MissionRow(Window + "MissionPanel", "Fight battles"), "x500"));
			Game.Player("click " + MissionRow(Window + "MissionPanel", "Fight battles") + "Button");
			Game.RunUntil(() => account.GMoney == money + 1500, 5, "the daily mission's money");
			Game.RunUntil(() => MissionRow(Window + "MissionPanel", "Destroy enemy tanks") != null, 5, "the daily missions again");
			Game.Player("click " + MissionRow(Window + "MissionPanel", "Destroy enemy tanks") + "Button");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn"); // the one button of the give-up question
			Game.RunUntil(() => account.DoneMissions.Contains("day_kill"), 5, "the mission given up");
			// The rows keep the missions' order: the taken battles' first, then the given-up kills'.
			string taken = Row(Window + "MissionPanel", 0, ""), givenUp = Row(Window + "MissionPanel", 1, "");
			Game.RunUntil(() => Game.Text(givenUp + "TitleText") == "New mission in ", 5, "the new mission's countdown");
			Assert.Matches("[0-9]+s$", Game.Text(givenUp + "RefreshTime"));
			Assert.Equal("Finish now for 5 gold", Game.Text(taken + "ButtonText"));
			Game.Player("click " + givenUp + "Button");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn"); // the one button of the question
			Game.RunUntil(() => !account.DoneMissions.Contains("day_kill"), 5, "the given-up mission running again");
			Assert.Equal(5, account.Cash);
			Assert.Contains("day_battle", account.DoneMissions);
			Assert.Equal(money + 1500, account.GMoney);
			Game.RunUntil(() => Client.Instance.SessionInfo.Cash == 5, 5, "the gold paid");
			Game.Player("click " + taken + "Button");
			Assert.Equal("Not enough coins or gold. Buy more?", Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
		}

		// A daily mission whose reward was taken is finished now for 5 gold: a new one runs, counted from then.
		[Fact]
		public void ATakenDailyMissionFinishedNowStartsANewOneFromNought()
		{
			var account = Game.Relogin(a => { a.Battles = 3; a.Cash = 10; a.TeachStep = -1; a.DoneMissions.Clear(); a.MissionStart.Clear(); });
			const string List = "Lobby/UITop/Mission(Clone)/MissionPanel";
			Game.Player("click Lobby/m_Info/MissionBtn");
			Game.Player("click Lobby/UITop/Mission(Clone)/TabGroup/Tab2");
			Game.RunUntil(() => MissionRow(List, "Fight battles") != null, 5, "the daily missions");
			Game.Player("click " + MissionRow(List, "Fight battles") + "Button");
			Game.RunUntil(() => Engine.FindByPath("Lobby/UITop/U_RewardUI(Clone)/CloseBtn") != null, 5, "the reward");
			Game.Player("click Lobby/UITop/U_RewardUI(Clone)/CloseBtn");
			Game.RunUntil(() => MissionRow(List, "New mission in ") != null, 5, "the mission taken");
			Game.Player("click " + MissionRow(List, "New mission in ") + "Button");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn"); // the one button of the question
			Game.RunUntil(() => Game.Text(MissionRow(List, "Fight battles") + "ProgressText") == "0/3", 5, "the new mission");
			Game.RunUntil(() => Client.Instance.SessionInfo.Cash == 5, 5, "the gold paid");
		}

		// The mission window opens on the activities (the server's, data/Activities.json): a reached one shows its reward and pays it once, and its badge goes.
		[Fact]
		public void TheMissionWindowsActivitiesPayAReachedOneOnce()
		{
			// Under eight battles, so that the lobby does not offer the questionnaire (ServerRepliesTests answers it).
			var account = Game.Relogin(a => { a.Battles = 3; a.Kills = 100; a.TeachStep = -1; a.DoneMissions.Clear(); });
			const string List = "Lobby/UITop/Mission(Clone)/AcitityPanel";
			const string Activity = "Event: destroy 100 enemy tanks";
			int cash = account.Cash;
			Game.Player("click Lobby/m_Info/MissionBtn");
			Game.RunUntil(() => MissionRow(List, Activity) != null, 5, "the activities");
			Assert.True(ShowsReward(MissionRow(List, Activity), "x10"));
			Game.Player("click " + MissionRow(List, Activity) + "Button");
			Game.RunUntil(() => Client.Instance.SessionInfo.Cash == cash + 10, 5, "the activity's gold");
			Game.Player("click Lobby/UITop/U_RewardUI(Clone)/CloseBtn");
			Game.RunUntil(() => Engine.FindByPath(MissionRow(List, Activity) + "Done").activeSelf, 5, "the activity taken");
			Assert.False(Engine.FindByPath(MissionRow(List, Activity) + "Button").activeSelf);
			Game.RunUntil(() => !Engine.FindByPath("Lobby/UITop/Mission(Clone)/AcitityNotification").GetComponent<Image>().enabled, 5, "the activities' badge off");
		}

		// The settings' camera sensitivity, a slider set by the typed value, is kept in the player's settings.
		[Fact]
		public void TheCameraSensitivityTypedIntoItsSliderIsKept()
		{
			Game.EnterLobby();
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			Game.Player("type Lobby/UITop/LobbyOptionUI(Clone)/m_CameraSensitivity 0.7");
			Assert.Equal(0.7f, PlayerPrefs.GetFloat("CameraSensitivity"));
		}
	}
}
