using System;
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The lobby home, the mode select, the account, rewards, tutorials, announcements, invites and options (jobs 3, 4, 5, 13, 25 to 28).
	public class HomeTests
	{
		// The player's server account, set up and then logged in again so the client reads it.
		static GameServer.Account Relogin(Action<GameServer.Account> setUp)
		{
			Game.EnterLobby();
			var account = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			setUp(account);
			Game.Load("NewLoad");
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby" && Client.Instance.SessionInfo.Level == account.Level, 40, "the lobby");
			Game.Frames(30);
			return account;
		}

		static string Text(string path) => Engine.FindByPath(path).GetComponent<Text>().text;

		[Fact]
		public void EachMainMenuButtonOpensItsScreen()
		{
			Relogin(a => a.Level = 5);
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.SINGLE_MODE_UI));

			Game.Player("click Lobby/m_MainMenu/ChatBtn");
			Assert.True(ChatManager.Instance.ChatTween.CurrentStateIsShow);
			Game.Player("click Lobby/m_MainMenu/BuyBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.IAP_MANAGER));
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.RECRUIT_MENU));
			Game.Player("click Lobby/m_MainMenu/RankingBtn");
			Assert.NotNull(Ixvirex.Tank.UI.V3.Leaderboard.Leaderboard.Instance);
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.LEGION));
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.GARAGE_PORTAL));
		}

		[Fact]
		public void TheModeSelectShowsTheModesTheServerOpensAtThePlayersLevel()
		{
			Relogin(a => a.Level = 4);
			Game.RunUntil(() => SingleModeUI.Instance.ModeCount == 5, 5, "the modes");
			Assert.Equal(new[] { 0, 1, 2, 4, 5 }, SingleModeUI.Instance.ButtonList.Select(b => b.Id));
		}

		[Fact]
		public void ALockedMainMenuButtonTellsTheLevelItOpensAt()
		{
			Relogin(a => a.Level = 1);
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.LEGION));
			Assert.Contains("LV.5", new[] { 0, 1, 2, 3 }.Select(i => Text("LobbyAlertUI/Message" + i + "/m_Message")));
		}

		// Job 5: the card in front opens the battle preparation in its mode.
		[Fact]
		public void ClickingTheFrontModeCardOpensItsBattlePreparation()
		{
			Relogin(a => { a.Level = 1; a.TeachStep = 0; });
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.BATTLE_PREPARE));
			Assert.Equal("Death match", Text("Lobby/UIRoot/BattlePrepare(Clone)/GameModeText"));
		}

		// A card beside the front one turns to the front first and opens on the next click; the experience
		// mode then shows what each level gives (exp_battle_info) and its first level leads to the preparation.
		[Fact]
		public void ASideModeCardTurnsToTheFrontBeforeItOpens()
		{
			Relogin(a => { a.Level = 2; a.TeachStep = -1; });
			Game.RunUntil(() => SingleModeUI.Instance.ModeCount == 3, 5, "the modes");
			Game.Player("click SingleModeUI/Button_ExperienceMode");
			Game.Frames(30);
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.EXPERIENCE_MODE_UI));

			Game.Player("click SingleModeUI/Button_ExperienceMode");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.EXPERIENCE_MODE_UI), 5, "the experience mode");
			Assert.Equal("Each battle gives:\nEXP 200 Coins 500", Text("Lobby/UITop/ExperienceModeUI(Clone)/Level1/m_InfoText"));
			Game.Frames(30);
			Game.Player("click Lobby/UITop/ExperienceModeUI(Clone)/Level1/m_GoBattleBtn");
			Assert.Equal(5, ExperienceModeUI.Instance.ChoseExpLevel);
			Assert.Equal("Experience", Text("Lobby/UIRoot/BattlePrepare(Clone)/GameModeText"));
		}

		// A level that needs more experience cards than the player holds stays shut and says why.
		[Fact]
		public void AnExperienceLevelWithoutEnoughCardsStaysShut()
		{
			Relogin(a => { a.Level = 2; a.TeachStep = -1; a.Items.Remove("3003"); });
			SingleModeUI.Instance.GotoTargetMode(SingleModeUI.GameMode.ExperienceMode, true, false);
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.EXPERIENCE_MODE_UI), 5, "the experience mode");
			Game.Frames(30);
			Game.Player("click Lobby/UITop/ExperienceModeUI(Clone)/Level2/m_GoBattleBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.BATTLE_PREPARE));
			Assert.Equal("Not enough experience cards", Text("Lobby/UITop/ExperienceModeUI(Clone)/Level2/m_TipsText"));
		}
	}
}
