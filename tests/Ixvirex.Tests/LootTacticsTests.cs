using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The tactics war, from the lobby's Tactic card. The loot game has no place in the live lobby (README).
	public class LootTacticsTests
	{
		// A player past the tutorial and at the war's level, in the lobby; the Tactic card brought to the front and chosen
		// (check_driver_bag_overflow), then the Tactics scene, its world map and weak_session_status.
		internal static GameServer.Account EnterTactics(Action<GameServer.Account> setUp)
		{
			Game.EnterLobby();
			var account = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			account.Level = 10;
			account.TeachStep = -2;
			setUp(account);
			Game.EnterLobby();
			Game.RunUntil(() => Client.Instance.SessionInfo.Level == account.Level && SingleModeUI.Instance.IsOpen && !SingleModeUI.Instance.ShowAnimation, 10, "the mode cards");
			var front = Engine.FindByPath("SingleModeUI/Button_TacticMode/m_SelectGrowImage");
			for (int turn = 0; turn < 6 && !front.activeSelf; turn++)
			{
				Game.Player("click SingleModeUI/Button_TacticMode");
				Game.Frames(60);
			}
			Game.Player("click SingleModeUI/Button_TacticMode");
			Game.RunUntil(() => Tactics.Instance != null && Tactics.Instance.Status.GId != null, 30, "the war menu");
			Game.Frames(10);
			return account;
		}

		[Fact]
		public void TheTacticCardOpensTheWarMenuWithTheSessionsFuelAndSide()
		{
			EnterTactics(a => a.Fuel = 7);
			Assert.Equal("TacticWorld", Tactics.Instance.Map.name);
			Assert.Equal("7/10", Game.Text("TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_FuelCountText"));
			Assert.Equal(Localization2.instance.Get(Tactics.Instance.Status.Team == 1 ? "war012" : "war013"), Game.Text("TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_TeamText"));
		}

		// The back key in the war menu, the troop screen never opened, shows the exit window with the menu hidden; its stay button and the
		// back key close it, and its leave (session_status) goes back to the lobby. The war entered twice: a first visit opens the secretary,
		// which the back key closes too.
		[Fact]
		public void TheExitWindowStaysOrLeavesForTheLobby()
		{
			EnterTactics(a => { });
			EnterTactics(a => { });
			const string menu = "TacticsCanvas/MainMenu/";
			var window = Engine.FindByPath(menu + "m_ExitWindowPanel").GetComponent<Canvas>();
			var functions = Engine.FindByPath(menu + "m_MenuFunctionPanel").GetComponent<Canvas>();
			foreach (var stay in new[] { "click " + menu + "m_ExitWindowPanel/m_StayButton", "press Escape" })
			{
				Game.Player("press Escape");
				Game.Frames(30);
				Assert.True(window.enabled && !functions.enabled, "the exit window over the hidden menu");
				Game.Player(stay);
				Game.Frames(30);
				Assert.True(!window.enabled && functions.enabled, "the menu again");
			}
			Game.Player("press Escape");
			Game.Frames(30);
			Game.Player("click " + menu + "m_ExitWindowPanel/m_LeaveButton");
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby", 10, "the lobby");
		}

		// Back in the lobby, a player in the war gets the weak battle's prompt (weak_battle_group); its Go opens Tactics.
		[Fact]
		public void TheWeakBattlePromptGoesToTactics()
		{
			EnterTactics(a => { });
			Game.EnterLobby();
			int row = 0;
			Game.RunUntil(() => (row = 1 + Array.FindIndex(Engine.FindByPath("Lobby/m_Job/m_ScrollContent").GetComponentsInChildren<JobBtn>(true), b => b.Prompt?.Type == PromptType.weak_battle_group)) > 0, 10, "the prompt");
			Game.Player("click Lobby/m_Job/m_ScrollContent/m_JobBtnPrefab(Clone)[" + row + "]/m_Btn");
			Game.Player("click Lobby/m_Job/m_GotoBtn");
			Game.RunUntil(() => Tactics.Instance != null && Tactics.Instance.Status.GId != null, 30, "the war menu");
		}

		// A click on the war map's first point (get_stronghold_info) opens the stronghold panel with each side's best troop and the battle button.
		[Fact]
		public void AStrongholdShowsEachSidesBestTroop()
		{
			EnterTactics(a => { });
			Game.Player("click TacticWorld/01/Collider");
			const string east = "TacticsCanvas/BattlePointInfo/m_PointInformationPanel/m_InBattleInfoPanel/m_TeamInfoPanel0/m_TeamInfoPanel";
			Game.RunUntil(() => Game.Text(east + "/m_SideNameText") == Localization2.instance.Get("war012"), 10, "the stronghold's sides");
			Assert.Equal(Game.Server.Lobby.FindAccount("rival").Nick, Game.Text(east + "/m_BestTeamNameText"));
			Assert.True(Engine.FindByPath("TacticsCanvas/BattlePointInfo/m_BattleButton").activeSelf);
		}

		// The battle troop set on the troop screen (a formation, a slot, the player's tank from the list, the formation sent to battle,
		// the back key's save: set_battle_array), the stronghold's battle button lists the other side's troops (weak_choice_enemy);
		// the first chosen and the battle button pressed, weak_battle's report names both troops and its playback runs on the
		// stronghold's map: each side's intro (skipped, as the stand-in runs no camera animation), the blows, then the war menu's
		// final result (its score and exp, scoreMatch's), which its close button closes.
		[Fact]
		public void ChoosingAnEnemyAndBattlingPlaysTheBattleAndShowsItsResult()
		{
			var account = EnterTactics(a => a.Fuel = 10);
			const string troops = "TacticsCanvas/TroopsArrangeUI/";
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_TroopButton");
			Game.RunUntil(() => Engine.FindByPath(troops + "m_FormationBtn0").GetComponent<FormationButtion>().FormationId == "armyATK", 10, "the formations");
			// The list's first tank is the player's 9001; another formation and back again leave no slot chosen, so the confirm shows.
			foreach (var click in new[] { "m_FormationBtn0", "m_FormationSlot1", "m_ScrollContent/m_TankImagePrefab(Clone)[1]", "m_FormationBtn1", "m_FormationBtn0",
				"m_ConfirmBtn" })
				Game.Player("click " + troops + click);
			Assert.True(TextsTests.Shows(troops + "m_ConfirmText", "war082"));
			Game.Player("press Escape");
			Game.RunUntil(() => Tactics.Instance.Status.TroopName == "armyATK", 5, "the battle troop saved");
			Game.Player("click TacticWorld/01/Collider");
			Game.RunUntil(() => Engine.FindByPath("TacticsCanvas/BattlePointInfo/m_BattleButton").activeSelf, 10, "the stronghold");
			Game.Frames(30);
			Game.Player("click TacticsCanvas/BattlePointInfo/m_BattleButton");
			Game.RunUntil(() => Game.Text("TacticsCanvas/MatchPanel/m_Competitor0/m_PlayerNicknameText") != "", 10, "the enemy list");
			var enemy = Game.Text("TacticsCanvas/MatchPanel/m_Competitor0/m_PlayerNicknameText");
			Assert.Contains(enemy, new[] { "Veteran", "RDR Rival" }); // a legion's tag before the nickname (Rival leads Raiders, RDR)
			enemy = enemy.Substring(enemy.IndexOf(' ') + 1);
			Assert.Equal("100", Game.Text("TacticsCanvas/MatchPanel/m_Competitor0/m_ScoreRewardText"));
			Game.Frames(30);
			Game.Player("click TacticsCanvas/MatchPanel/m_Competitor0");
			Game.Player("click TacticsCanvas/MatchPanel/m_BattleButton");
			Game.RunUntil(() => Tactics.Instance.PerformDatabase.AllowEnterGame, 10, "the battle");
			Assert.Equal(new[] { account.Nick, enemy }, System.Array.ConvertAll(Tactics.Instance.PerformDatabase.TeamDataList, team => team.Name));
			const string skip = "PerformCanvas(Clone)/m_ButtonSkip";
			Game.RunUntil(() => Application.loadedLevelName == "TacticMap001" && Engine.FindByPath(skip)?.activeSelf == true, 20, "the first side's intro");
			Assert.Empty(TextsTests.RawKeys()); // the loading tip
			Game.Player("click " + skip);
			Game.RunUntil(() => Engine.FindByPath(skip).activeSelf, 5, "the second side's intro");
			Game.Player("click " + skip);
			bool blows = false;
			Game.RunUntil(() => (blows |= Engine.FindByPath("PerformCanvas(Clone)/m_DamageHUDManager/m_DamageContainer/m_DamagePrefab(Clone)") != null)
				&& Application.loadedLevelName == "Tactics" && !string.IsNullOrEmpty(Game.Text("TacticsCanvas/FinalResult/m_ScoreText")), 60, "the final result");
			Assert.Equal(Tactics.Instance.PerformDatabase.ResultInfo.Score.ToString(), Game.Text("TacticsCanvas/FinalResult/m_ScoreText"));
			Assert.Equal(Tactics.Instance.PerformDatabase.ResultInfo.ResultType == TacticsPerformDatabase.WarResult.TEAM_VICTORY ? "+60" : "+20", Game.Text("TacticsCanvas/FinalResult/m_ExpText"));
			Assert.True(Engine.FindByPath("TacticsCanvas/FinalResult").GetComponent<Canvas>().enabled);
			Game.Frames(30);
			Game.Player("click TacticsCanvas/FinalResult/m_CloseButton");
			Game.RunUntil(() => !Engine.FindByPath("TacticsCanvas/FinalResult").GetComponent<Canvas>().enabled, 5, "the final result closed");
		}

		// The war record's ranking toggle (get_weak_rank) lists the players and the player's own row.
		[Fact]
		public void TheWarRecordsRankingShowsThePlayersRow()
		{
			var account = EnterTactics(a => a.LegionId = "0"); // out of a legion (a legion test before leaves one): the row shows the bare name
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_BattleRecordButton");
			Game.Frames(30);
			Game.Player("click TacticsCanvas/BattleRecord/TeamRankingToggle");
			Game.RunUntil(() => Game.Text("TacticsCanvas/BattleRecord/m_RankingPage/m_MyRankingPanel/m_PlayerNameText") == account.Nick, 10, "the ranking");
			Assert.True(Engine.FindByPath("TacticsCanvas/BattleRecord/m_RankingPage").GetComponentsInChildren<BattleRecordRankingPanel>().Length > 1);
			// The power page, the record still open, lists each tier's threshold (scoreMatch's FFP rows), the highest first.
			Game.Player("click TacticsCanvas/BattleRecord/PowerToggle");
			Assert.True(Engine.FindByPath("TacticsCanvas/BattleRecord/m_PowerPage").GetComponent<Canvas>().enabled);
			Assert.Equal("4000", Game.Text("TacticsCanvas/BattleRecord/m_PowerPage/m_BattlePowerElement0/m_BattlePowerValueText"));
			Assert.Equal("3600", Game.Text("TacticsCanvas/BattleRecord/m_PowerPage/m_BattlePowerElement1/m_BattlePowerValueText"));
		}

		// The menu's troop button (get_weak_array_info) opens the troop screen with a button per formation; the player's tank placed
		// in a formation's slot gives the troop its stats (a fresh 9001's from the server: 109, 21, 10, 10) with FormationTable's bonuses
		// (armyAVG: attack +10%, speed +5%, truncated) and its troop value (hp / 5 + attack * 4 + defence * 2 + (speed + 120) * 2). A tank the
		// player lacks offers its purchase.
		[Fact]
		public void ATankPlacedOnTheTroopScreenGivesTheTroopItsStatsAndValue()
		{
			EnterTactics(a => { a.Tanks["9001"] = new GameServer.Tank { Id = "9001" }; a.Tanks.Remove("9003"); });
			const string troops = "TacticsCanvas/TroopsArrangeUI/";
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_TroopButton");
			Game.RunUntil(() => Engine.FindByPath(troops + "m_FormationBtn1").GetComponent<FormationButtion>().FormationId == "armyAVG", 10, "the formations");
			Assert.Equal("armyATK", Engine.FindByPath(troops + "m_FormationBtn0").GetComponent<FormationButtion>().FormationId);
			Game.Player("click " + troops + "m_FormationBtn1");
			Assert.Empty(TextsTests.RawKeys()); // the empty formation's tip
			Game.Player("click " + troops + "m_FormationSlot1");
			Game.Player("click " + troops + "m_ScrollContent/m_TankImagePrefab(Clone)[1]");
			Assert.Equal(new[] { "109", "23", "10", "10", "393" }, Array.ConvertAll(new[] { "m_HPValue", "m_AttackValue", "m_DefenseValue", "m_SpeedValue", "m_TroopsValue" },
				stat => Game.Text(troops + "m_TroopsArrangeInfo/" + stat)));
			var tanks = Engine.FindByPath(troops + "m_ScrollContent").GetComponentsInChildren<TankImageItem>();
			Game.Player("click " + troops + "m_ScrollContent/m_TankImagePrefab(Clone)[" + (Array.FindIndex(tanks, t => t.TankId == "9003") + 1) + "]");
			Assert.Contains(Localization2.Localize("9003"), Game.Text(troops + "m_BuyTankTipText"));
			Assert.Empty(TextsTests.RawKeys());
		}

		// The fuel button, the charge button and the confirm (buy_fuel) fill the fuel up.
		[Fact]
		public void TheFuelButtonsFillTheFuelUp()
		{
			var account = EnterTactics(a => { a.Fuel = 2; a.GMoney = 1000; });
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_MagnetButton");
			Game.Frames(30);
			Game.Player("click TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_ChargeButton");
			Game.Frames(30);
			Game.Player("click TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_ConfirmWindowPanel/m_ConfirmButton");
			Game.RunUntil(() => Game.Text("TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_FuelCountText") == "10/10", 10, "the fuel");
			Assert.Equal(10, account.Fuel);
		}
	}
}
