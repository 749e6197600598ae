using System;
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The lobby home, the mode select, the account, rewards, tutorials, announcements, invites and options.
	public class HomeTests
	{

		static bool Opens(string button) => Engine.FindByPath(button)?.GetComponent<Button>().interactable == true;

		[Fact]
		public void EachMainMenuButtonOpensItsScreen()
		{
			Game.Relogin(a => a.Level = 5);
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.SINGLE_MODE_UI));

			Game.Player("click Lobby/m_MainMenu/ChatBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.CHAT_MANAGER));
			Game.Player("click Lobby/m_MainMenu/BuyBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.IAP_MANAGER));
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.RECRUIT_MENU));
			Game.Player("click Lobby/m_MainMenu/RankingBtn");
			Assert.NotNull(Ixvirex.Tank.UI.V3.Leaderboard.Leaderboard.Instance);
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			// The legion window opens on the server's legion status.
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.LEGION), 10, "the legion window");
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.GARAGE_PORTAL));
		}

		// Every mode the server runs has its card; one above the player's level shows the level it opens at, and in front its click says so.
		[Fact]
		public void ALockedModeCardShowsItsLevelAndItsClickInFrontSaysIt()
		{
			Game.Relogin(a => { a.Level = 1; a.TeachStep = -1; });
			Game.RunUntil(() => SingleModeUI.Instance.ModeCount == 6 && !SingleModeUI.Instance.ShowAnimation, 5, "the modes");
			Assert.Equal("LV.4", Game.Text("SingleModeUI/Button_TacticMode/m_LockLevel"));
			Assert.Equal("", Game.Text("SingleModeUI/Button_TeamMatchMode/m_LockLevel"));
			foreach (var card in new[] { "Button_TeamMatchMode", "Button_TacticMode" })
			{
				Game.Player("click SingleModeUI/" + card);
				Game.RunUntil(() => Engine.FindByPath("SingleModeUI/" + card + "/m_SelectGrowImage").activeSelf && !SingleModeUI.Instance.ShowAnimation, 5, "the card in front");
			}
			Game.Frames(30);
			Game.Player("click SingleModeUI/Button_TacticMode");
			Assert.True(Game.Alerted("LV.4"));
			Assert.Equal("NewLobby", Application.loadedLevelName);
		}

		[Fact]
		public void ALockedMainMenuButtonTellsTheLevelItOpensAt()
		{
			Game.Relogin(a => a.Level = 1);
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.LEGION));
			Assert.Contains("LV.5", new[] { 0, 1, 2, 3 }.Select(i => Game.Text("LobbyAlertUI/Message" + i + "/m_Message")));
		}

		// The card in front opens the battle preparation in its mode.
		[Fact]
		public void ClickingTheFrontModeCardOpensItsBattlePreparation()
		{
			Game.Relogin(a => { a.Level = 1; a.TeachStep = -1; });
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.BATTLE_PREPARE));
			Assert.Equal("Death match", Game.Text("Lobby/UIRoot/BattlePrepare(Clone)/GameModeText"));
		}

		// A card beside the front one turns to the front first and opens on the next click; the experience
		// mode then shows what each level gives (exp_battle_info); a level that needs more experience cards than the player
		// holds stays shut and says why, the first level leads to the preparation.
		[Fact]
		public void ASideModeCardTurnsToTheFrontBeforeItOpens()
		{
			Game.Relogin(a => { a.Level = 2; a.TeachStep = -1; a.Items.Remove("3003"); });
			Game.RunUntil(() => SingleModeUI.Instance.ModeCount == 6, 5, "the modes");
			Game.Player("click SingleModeUI/Button_ExperienceMode");
			Game.Frames(30);
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.EXPERIENCE_MODE_UI));

			Game.Player("click SingleModeUI/Button_ExperienceMode");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.EXPERIENCE_MODE_UI), 5, "the experience mode");
			Assert.Equal("Each battle gives:\nEXP 200 Coins 500", Game.Text("Lobby/UITop/ExperienceModeUI(Clone)/Level1/m_InfoText"));
			Game.RunUntil(() => Opens("Lobby/UITop/ExperienceModeUI(Clone)/Level1/m_GoBattleBtn"), 5, "the levels");
			Game.Player("click Lobby/UITop/ExperienceModeUI(Clone)/Level2/m_GoBattleBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.BATTLE_PREPARE));
			Assert.Equal("Not enough experience cards", Game.Text("Lobby/UITop/ExperienceModeUI(Clone)/Level2/m_TipsText"));
			Game.Player("click Lobby/UITop/ExperienceModeUI(Clone)/Level1/m_GoBattleBtn");
			Assert.Equal(5, ExperienceModeUI.Instance.ChoseExpLevel);
			Assert.Equal("Experience", Game.Text("Lobby/UIRoot/BattlePrepare(Clone)/GameModeText"));
		}

		const string Profile = "Lobby/UITop/U_CreateProfileUI(Clone)/";

		// The player opens the profile from the top bar, its account page and the name and flag change.
		internal static GameServer.Account OpenRename(Action<GameServer.Account> setUp)
		{
			var account = Game.Relogin(setUp);
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_EditBtn");
			return account;
		}

		// The profile shows the player. The server refuses a one-letter name with a code, which the alert shows as its text (the
		// server's error replies), and takes no fee; a random name taken for the fee becomes the player's name (the account page
		// behind shows it too); without the fee the client asks to buy gold and sends nothing.
		[Fact]
		public void TheProfileRenamesThePlayerForItsFee()
		{
			var account = OpenRename(a => { a.Cash = 100; a.LegionId = "0"; }); // out of a legion: the profile shows the bare name
			string nick = Client.Instance.SessionInfo.Nickname;
			Assert.Equal(nick, Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/MyStateUI/NickNameText"));
			Game.Player("type " + Profile + "Textbox X");
			Game.Player("click " + Profile + "ChangeNameBtn");
			Game.RunUntil(() => Game.Alerted("The name must be 2 to 16 characters."), 5, "the refusal");
			Assert.Equal(nick, Client.Instance.SessionInfo.Nickname);
			Assert.Equal(100, account.Cash);

			Game.Player("click " + Profile + "RandomNameButton");
			string name = U_CreateProfileUI.Instance.Textbox.text;
			Assert.StartsWith("Tanker", name);
			Game.Player("click " + Profile + "ChangeNameBtn");
			Assert.Equal("You are now " + name + "!", Game.Text(Profile + "MessageLabel"));
			Assert.Equal(name, Game.Text("Lobby/m_Info/Name"));
			Assert.Equal(name, Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_NicknameText"));
			Assert.Equal(0, Client.Instance.SessionInfo.Cash);

			Game.Player("click " + Profile + "RandomNameButton");
			Game.Player("click " + Profile + "ChangeNameBtn");
			Assert.Equal("Not enough coins or gold. Buy more?", Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
			Assert.Equal(name, account.Nick);
		}

		const string DailyBonus = "Lobby/UITop/DailyBonusUI(Clone)/";

		// Taking today's daily bonus adds its reward; logged in again the same day, the calendar offers no second take.
		[Fact]
		public void TheDailyBonusIsTakenOnceADay()
		{
			var account = Game.Relogin(a => { a.TeachStep = -1; a.LoginDays = 0; a.LastLoginReward = DateTime.MinValue; });
			int coins = Client.Instance.SessionInfo.GMoney;
			Game.Player("click Lobby/m_Info/DailyBonusBtn");
			Assert.Equal("X 500", Game.Text(DailyBonus + "m_ScrollPanel/m_ItemPrefab(Clone)/m_Message"));
			Game.Player("click " + DailyBonus + "m_ReceieveBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == coins + 500, 5, "the day's coins");
			Game.RunUntil(() => Game.Text(DailyBonus + "m_ReceieveAnimate/m_ItemMessage") == "X 500", 5, "the reward's count");
			Assert.Equal(1, account.LoginDays);

			Game.Relogin(a => { });
			Game.Player("click Lobby/m_Info/DailyBonusBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.DAILYBONUS));
			Assert.False(Engine.FindByPath(DailyBonus + "m_ReceieveBtn").activeSelf);
		}

		const string Options = "Lobby/UITop/LobbyOptionUI(Clone)/";

		// A setting changed on the options screen is kept in PlayerPrefs and shown again by the next lobby's screen.
		[Fact]
		public void AnOptionChangedIsKept()
		{
			Game.EnterLobby();
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			bool music = Engine.FindByPath(Options + "m_MusicToggle").GetComponent<ToggleEx>().isOn;
			Game.Player("click " + Options + "m_MusicToggle");
			Assert.Equal(music ? 0 : 1, PlayerPrefs.GetInt("MusicEnable"));

			Game.EnterLobby();
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			Assert.Equal(!music, Engine.FindByPath(Options + "m_MusicToggle").GetComponent<ToggleEx>().isOn);
		}

		const string Layout = Options + "m_ButtionEditPanel/";

		// The options' button layout: after Reset, the fire button dragged and confirmed opens again where it was dropped (the
		// battle HUD places it from the same saved layout), the unmoved telescope where it was, the buttons at the opacity typed.
		[Fact]
		public void AButtonDraggedInTheLayoutIsKeptWhereDropped()
		{
			Game.EnterLobby();
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			Game.Player("click " + Options + "m_ButtonPositionBtn");
			Game.Player("click " + Layout + "m_ResetBtn");
			Game.Player("drag " + Layout + "m_MainFireBtn -50 -40");
			Game.Player("type " + Layout + "m_Opacity 0.4");
			Game.Player("click " + Layout + "m_ConfirmBtn");

			Game.Player("click " + Options + "m_ButtonPositionBtn");
			Assert.Equal(new Vector2(95, 190), ((RectTransform)Engine.FindByPath(Layout + "m_MainFireBtn").transform).anchoredPosition);
			Assert.Equal(new Vector2(285, 210), ((RectTransform)Engine.FindByPath(Layout + "m_TelescopeBtn").transform).anchoredPosition);
			Assert.Equal(0.4f, Engine.FindByPath(Layout + "m_MainFireBtn").GetComponent<CanvasGroup>().alpha, 3);
		}

		const string Invite = "Lobby/UITop/InviteUI(Clone)/";

		// A friend's invite code gives the player's gift once; a code that is no account gets the client's error text.
		[Fact]
		public void AnInviteCodeIsTakenOnce()
		{
			Game.Server.Lobby.Add("inviter", "password1", "Inviter");
			Game.Relogin(a => a.DoneMissions.Remove("invite"));
			Game.Player("click Lobby/m_Sidebar/InviteCodeBtn");
			Game.Player("click " + Invite + "m_Tab/Tab1");
			const string page = Invite + "InvitePage2/";
			Game.Player("type " + page + "m_InputField nobody");
			Game.Player("click " + page + "m_SubmitBtn");
			Game.RunUntil(() => Game.Text(page + "m_TipMsg") == "That invite code is not valid.", 5, "the error");

			int coins = Client.Instance.SessionInfo.GMoney;
			Game.Player("type " + page + "m_InputField inviter");
			Game.Player("click " + page + "m_SubmitBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == coins + 1000, 5, "the gift");
			Assert.False(Engine.FindByPath(page + "m_SubmitBtn").activeSelf);
		}

		// The invite window opens on the player's own code and the count of players who entered it (a friend's entry counts),
		// its first reward step reached at 3; its Facebook and Line shares reach the Android host with the code.
		[Fact]
		public void TheInviteWindowOpensOnTheOwnCodeAndSharesIt()
		{
			var account = Game.Relogin(a => { a.Invited = 2; using var friend = new OtherPlayer(); friend.Ask("input_invite_code", "[\"" + a.Id + "\"]"); });
			Game.Player("click Lobby/m_Sidebar/InviteCodeBtn");
			const string page = Invite + "InvitePage1/";
			Assert.True(Engine.FindByPath(Invite + "m_Tab/Tab0").GetComponent<Toggle>().isOn);
			Assert.Equal(account.Id, Game.Text(page + "m_InviteCodeLabel"));
			Assert.Equal("3", Game.Text(page + "m_InviteTimesLabel"));
			Assert.Equal(new[] { true, false }, new[] { 0, 1 }.Select(i => Engine.FindByPath(page + "m_Step" + i + "/m_CheckSp").GetComponent<Image>().enabled));
			string message = Uri.EscapeDataString(string.Format(Localization2.Localize("inf080"), account.Id));
			Game.Player("click " + page + "m_FacebookBtn");
			Assert.EndsWith("sharer.php?quote=" + message, AndroidHost.Records.Last());
			Game.Player("click " + page + "m_LineBtn");
			Assert.EndsWith(message + "%0A" + Uri.EscapeDataString(Localization2.Localize("10051")), AndroidHost.Records.Last());
		}

		// With as many players as the session's most (the stand-in's 5) entered the player's code, the invite window's bar is full
		// and its last reward step, the session's most, reached.
		[Fact]
		public void TheInviteWindowFillsItsBarAndLastStepAtTheSessionsMost()
		{
			Game.Relogin(a => a.Invited = 5);
			Game.Player("click Lobby/m_Sidebar/InviteCodeBtn");
			const string page = Invite + "InvitePage1/";
			Assert.Equal("5", Game.Text(page + "m_InviteTimesLabel"));
			Assert.Equal(5f, Engine.FindByPath(page + "m_Slider").GetComponent<Slider>().value);
			Assert.True(Engine.FindByPath(page + "m_Step2/m_CheckSp").GetComponent<Image>().enabled);
		}

		const string Tutorial = "Lobby/UITutorial/LobbyTutorial(Clone)/m_TeachMsg/";

		// A new player's lobby tutorial leads step by step from the server's step; skipping it ends it on the server for good.
		[Fact]
		public void TheLobbyTutorialLeadsAndCanBeSkipped()
		{
			var account = Game.Relogin(a => { a.Level = 1; a.TeachStep = 0; });
			Game.RunUntil(() => Game.Text(Tutorial + "m_Text") == "Open the garage to fit out your tank.", 5, "the first step");
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Game.RunUntil(() => Game.Text(Tutorial + "m_Text") == "Open the special weapons.", 5, "the next step");
			Game.Player("click " + Tutorial + "m_SkipBtn");
			Game.RunUntil(() => account.TeachStep == -1, 5, "the skip");
			Assert.False(Engine.FindByPath("Lobby/UITutorial/LobbyTutorial(Clone)/m_TeachMsg").activeInHierarchy);
		}

		// A new player follows the lobby tutorial's finger from the garage through the weapon bought (step 203), the
		// achievement, the inbox gift and the weapon fitted to the battle button, where it ends.
		[Fact]
		public void TheLobbyTutorialRunsToItsEnd()
		{
			var account = Game.Relogin(a => { a.Level = 1; a.TeachStep = 0; a.GMoney = 5000; a.Gun2 = new() { { "40001", 0 } }; a.Gun2Designate = new[] { "40001", "0", "0" };
				a.DoneMissions.Remove("ach_gun2"); a.Inbox.Add(new GameServer.Gift { Bid = 9101, RewardNo = "M01", Num = 500 }); });
			const string Selector = "Lobby/UITop/SubWeaponSelectorUI(Clone)/", Inbox = "Lobby/UITop/InboxUI(Clone)/m_InboxUI/";
			var steps = new (int code, string click)[]
			{
				(201, "Lobby/m_MainMenu/GaragaBtn"), (202, "Lobby/UIRoot/GaragePortal(Clone)/SubWeaponBtn"),
				(203, "Lobby/UIRoot/SubWeaponUI(Clone)/m_ClipHelpper/DragPanel/m_Content/Item : 1/m_ActionButton/m_BuyBtn"),
				(1, "Lobby/m_Info/HomeBtn"), (1, "Lobby/m_Info/HomeBtn"), (301, "Lobby/m_Info/MissionBtn"), (302, "Lobby/UITop/Mission(Clone)/TabGroup/Tab1"),
				(303, "Lobby/UITop/Mission(Clone)/AchievemnetPanel/DragPanel/m_Content/Item : 0/Button"), (1, "Lobby/UITop/U_RewardUI(Clone)/CloseBtn"),
				(1, "Lobby/UITop/Mission(Clone)/ReturnBtn"), (401, "Lobby/m_Info/RewardBtn"), (402, Inbox + "m_ClipHelpper/DragPanel/m_Content/Item : 0/m_RewardBtn"),
				(1, Inbox + "m_CloseBtn"), (403, "SingleModeUI/Button_DeathMatchMode"), (404, "Lobby/UIRoot/BattlePrepare(Clone)/SubWeaponBtn2/SubWeaponBtn"),
				(405, Selector + "m_ScrollContainer/40001/m_FrameBtn"), (406, Selector + "m_UnEquipSubWeaponButton"), (407, Selector + "m_ScrollContainer/40006/m_FrameBtn"),
				(408, Selector + "m_EquipSubWeaponButton"), (409, Selector + "m_CloseBtn"), (410, "Lobby/UIRoot/BattlePrepare(Clone)/BattleBtn"),
			};
			// While it points at the garage, a button off its list (Missions) takes no click.
			Game.RunUntil(() => TeachManager.Guideing && TeachManager.Instance.CompleteCode == 201, 5, "the tutorial");
			Game.Player("click Lobby/m_Info/MissionBtn");
			Assert.Null(Engine.FindByPath("Lobby/UITop/Mission(Clone)"));
			FollowTutorial(steps);
			Assert.Equal(4, account.TeachStep);
			Assert.Equal(new[] { "40006" }, account.Gun2Designate);
		}

		// From level 3 the rest follows (a battle since the last sign-in gift opens it): the gift, the experience mode's first level and
		// the battle button end the whole tutorial on the server.
		[Fact]
		public void TheLobbyTutorialsLastPartsEndItForGood()
		{
			var account = Game.Relogin(a => { a.Level = 3; a.TeachStep = 4; a.Battles = 1; a.BattlesAtLoginGift = 0; a.LastLoginGift = DateTime.MinValue; a.LoginGiftDays = 0; });
			FollowTutorial(new (int, string)[] { (501, "Lobby/m_Info/NewUserBonusBtn"), (502, "Lobby/UITop/NewUserBonusUI(Clone)/m_ReceieveRewardBtn"),
				(503, "Lobby/UITop/NewUserBonusUI(Clone)/m_CloseBtn"), (1101, "SingleModeUI/Button_ExperienceMode"),
				(1102, "Lobby/UITop/ExperienceModeUI(Clone)/Level1/m_GoBattleBtn"), (410, "Lobby/UIRoot/BattlePrepare(Clone)/BattleBtn") });
			Game.RunUntil(() => account.TeachStep == -2, 5, "the tutorial finished");
		}

		// Clicks each step's target once the tutorial points at it: shown and interactable, a mode card once the cards are back in the
		// lobby and their opening animation is over. The tutorial then ends.
		static void FollowTutorial((int code, string click)[] steps)
		{
			foreach (var (code, click) in steps)
			{
				Game.RunUntil(() => TeachManager.Guideing && TeachManager.Instance.CompleteCode == code && Engine.FindByPath(click)?.activeInHierarchy == true
					&& Engine.FindByPath(click).GetComponent<Button>()?.interactable != false
					&& (!click.StartsWith("SingleModeUI/") || SingleModeUI.Instance.IsOpen && !SingleModeUI.Instance.ShowAnimation), 5, "step " + code);
				Game.Player("click " + click);
			}
			Game.RunUntil(() => !TeachManager.Guideing, 5, "the tutorial's end");
		}

		const string Announce = "Lobby/UITop/NewAnnounceUI(Clone)/";

		// After the login the lobby opens on the server's announcement (lobby_banner), a tab and its page; its button follows its link.
		[Fact]
		public void TheLobbyOpensOnTheAnnouncementWhoseButtonFollowsItsLink()
		{
			Game.Restart();
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.NEW_ANNOUNCE), 40, "the announcement");
			Assert.Equal("News", Game.Text(Announce + "m_TabListPanel/m_TabPrefab(Clone)/m_Title"));
			Assert.Equal("Welcome, commander!", Game.Text(Announce + "m_AnnounceContent/m_Title"));
			Assert.StartsWith("Win battles", Game.Text(Announce + "m_AnnounceContent/m_Content"));
			Game.Player("click " + Announce + "m_AnnounceContent/m_GotoBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.NEW_ANNOUNCE));
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.GARAGE_PORTAL));
		}
	}
}
