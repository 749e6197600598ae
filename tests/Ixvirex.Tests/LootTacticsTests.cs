using System;
using System.IO;
using System.Net.Sockets;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The loot game (job 23) and the tactics war (job 24). In the live lobby no screen opens either
	// (UnRealTimeModeUI, the loot game's only opener, is opened by nothing), so they start from their own entries.
	public class LootTacticsTests
	{
		static LootGame OpenLootGame()
		{
			Game.EnterLobby();
			LootGame.Initial(Lobby.Instance.UITop);
			Game.RunUntil(() => LootGame.Instance.LootGameInfo != null, 10, "the loot game status");
			return LootGame.Instance;
		}

		[Fact]
		public void LootGameShowsTheSeasonAndTheAPOfAGame()
		{
			var loot = OpenLootGame();
			Assert.Equal(5, loot.LootGameInfo.APNow);
			Assert.True(loot.BattleBtn.enabled);
			Assert.Equal(string.Format(Localization2.GetLang("loot015"), 1), loot.BattleBtn.GetComponentInChildren<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void BuyingAPIsNotOfferedWhenTheAPIsFull()
		{
			var loot = OpenLootGame();
			LootGameBuyAP.Initial(loot.LootGameInfo);
			Game.Frames(2);
			Assert.False(LootGameBuyAP.Instance.BuyBtn.gameObject.activeSelf);
			Assert.Equal("0", LootGameBuyAP.Instance.Cost.text);
		}

		// The enemy list's row names the rival; the row's detail button (loot_player_detail) opens the rival's profile.
		[Fact]
		public void ALootEnemyRowNamesTheRivalAndItsDetailShowsTheirLevel()
		{
			Game.Server.Lobby.Add("rival" + Guid.NewGuid().ToString("N").Substring(0, 6), "password1", "Rival");
			OpenLootGame();
			System.Collections.Generic.List<object> enemies = null;
			Client.Instance.OnLootEnemyList += (result, group, list, error) => enemies = list;
			Socket.WriteSocket("loot_enemy_list [\"1\"]");
			Game.RunUntil(() => enemies != null, 5, "the enemy list");
			var enemy = LootGameEnemy.Parse(enemies)[0];
			var rival = Game.Server.Lobby.FindAccount(enemy.MUID);
			Assert.Equal(rival.Nick, enemy.Name);
			Socket.WriteSocket(string.Format("loot_player_detail [\"{0}\"]", enemy.MUID));
			Game.RunUntil(() => Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/MyStateUI/NickNameText") == rival.Nick, 5, "the rival's profile");
			Assert.Equal(rival.Level.ToString(), Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/MyStateUI/RankText"));
		}

		// Another player's won loot attack on the player (auto_join ["5","1",player,""], a Judge's game_report and close_judge) comes to
		// the player's battle report, on its defense tab, as a lost defense.
		[Fact]
		public void ALootAttackWonOnThePlayerShowsInTheDefenseReports()
		{
			OpenLootGame();
			using var judge = new TcpClient("127.0.0.1", Game.Server.SocketPort);
			var judgeWriter = new StreamWriter(judge.GetStream()) { AutoFlush = true, NewLine = "\n" };
			var judgeReader = new StreamReader(judge.GetStream());
			judgeWriter.WriteLine("helo_judge [\"127.0.0.1\"]");
			using var attacker = new OtherPlayer();
			attacker.Send("auto_join", "[\"5\",\"1\",\"" + Client.Instance.SessionInfo.Account + "\",\"\"]");
			while (!judgeReader.ReadLine().StartsWith("game_start_num ")) { }
			judgeWriter.WriteLine("game_report [[{\"id\":1,\"name\":\"1\",\"score\":100},{\"id\":0,\"name\":\"0\",\"score\":0}],{}]");
			judgeWriter.WriteLine("close_judge");
			attacker.Read("game_stat");
			Game.Player("click Lobby/UITop/LootGame(Clone)/BattleReportBtn");
			Game.Player("click Lobby/UITop/LootGameBattleReport(Clone)/m_Tab/Tab1");
			BattleReportItem report = null;
			Game.RunUntil(() => (report = Engine.FindByPath("Lobby/UITop/LootGameBattleReport(Clone)").GetComponentInChildren<BattleReportItem>()) != null, 5, "the defense report");
			Assert.Equal(string.Format(Localization2.Localize("loot055"), attacker.Nick, 100), report.transform.Find("m_Report").GetComponent<Text>().text);
		}

		// A player past the tutorial and at the war's level, in the lobby; the Tactic card brought to the front and chosen
		// (check_driver_bag_overflow), then the Tactics scene, its world map and weak_session_status.
		static GameServer.Account EnterTactics(Action<GameServer.Account> setUp)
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

		// The menu offered the fill-up while the gold sufficed; spent elsewhere since, the server refuses and the panel shows why.
		[Fact]
		public void BuyingFuelWithoutTheGoldShowsTheRefusal()
		{
			var account = EnterTactics(a => a.Fuel = 0);
			account.GMoney = 0;
			var panel = Engine.FindByPath("TacticsCanvas/MainMenu/m_ChargeMagnetPanel").GetComponent<ChargeMagnetPanel>();
			panel.ConfirmWindow_ConfirmClicked();
			Game.RunUntil(() => Game.Text("TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_LoadingPanelText") != Localization2.instance.Get("war108"), 10, "the fuel reply");
			Assert.Equal(string.Format(Localization2.instance.Get("war106"), "Not enough money."), Game.Text("TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_LoadingPanelText"));
			Assert.Equal(0, account.Fuel);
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

		// With a battle troop set (set_battle_array), the stronghold's battle button lists the other side's troops (weak_choice_enemy);
		// the first chosen and the battle button pressed, weak_battle's report names both troops and its playback runs on the
		// stronghold's map: each side's intro (skipped, as the stand-in runs no camera animation), the blows, then the war menu's
		// final result.
		[Fact]
		public void ChoosingAnEnemyAndBattlingPlaysTheBattleAndShowsItsResult()
		{
			var account = EnterTactics(a => a.Fuel = 10);
			Socket.WriteSocket(string.Format("set_battle_array [[\"F01\",[[\"{0}\",\"0\"]],\"1\"]]", System.Linq.Enumerable.First(account.Tanks.Values).Id));
			Game.Player("click TacticWorld/01/Collider");
			Game.RunUntil(() => Engine.FindByPath("TacticsCanvas/BattlePointInfo/m_BattleButton").activeSelf, 10, "the stronghold");
			Game.Player("click TacticsCanvas/BattlePointInfo/m_BattleButton");
			Game.RunUntil(() => Game.Text("TacticsCanvas/MatchPanel/m_Competitor0/m_PlayerNicknameText") != "", 10, "the enemy list");
			var enemy = Game.Text("TacticsCanvas/MatchPanel/m_Competitor0/m_PlayerNicknameText");
			Assert.Contains(enemy, new[] { "Veteran", "Rival" });
			Assert.Equal("100", Game.Text("TacticsCanvas/MatchPanel/m_Competitor0/m_ScoreRewardText"));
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
			Assert.True(Engine.FindByPath("TacticsCanvas/FinalResult/m_Canvas").GetComponent<Canvas>().enabled);
		}

		// The war record's ranking toggle (get_weak_rank) lists the players and the player's own row.
		[Fact]
		public void TheWarRecordsRankingShowsThePlayersRow()
		{
			var account = EnterTactics(a => { });
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_BattleRecordButton");
			Game.Player("click TacticsCanvas/BattleRecord/TeamRankingToggle");
			Game.RunUntil(() => Game.Text("TacticsCanvas/BattleRecord/m_RankingPage/m_MyRankingPanel/m_PlayerNameText") == account.Nick, 10, "the ranking");
			Assert.True(Engine.FindByPath("TacticsCanvas/BattleRecord/m_RankingPage").GetComponentsInChildren<BattleRecordRankingPanel>().Length > 1);
		}

		// The menu's troop button (get_weak_array_info) opens the troop screen with a button per formation and the player's tank
		// with its TeamTable stats.
		[Fact]
		public void TheTroopButtonOpensTheFormations()
		{
			EnterTactics(a => { });
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_TroopButton");
			Game.RunUntil(() => Engine.FindByPath("TacticsCanvas/TroopsArrangeUI/m_FormationBtn1").GetComponent<FormationButtion>().FormationId == "F02", 10, "the formations");
			Assert.Equal("F01", Engine.FindByPath("TacticsCanvas/TroopsArrangeUI/m_FormationBtn0").GetComponent<FormationButtion>().FormationId);
			Assert.Equal("9001", Tactics.Instance.TacticsDataInfo.OwnTankList[0].TankId);
		}

		// A tank placed in a formation's slot on the troop screen gives the troop its stats and troop value (FormationTable's
		// bonuses in units of 1/10000).
		[Fact]
		public void ATankPlacedOnTheTroopScreenGivesTheTroopItsStatsAndValue()
		{
			EnterTactics(a => { });
			const string troops = "TacticsCanvas/TroopsArrangeUI/";
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_TroopButton");
			Game.RunUntil(() => Engine.FindByPath(troops + "m_FormationBtn1").GetComponent<FormationButtion>().FormationId == "F02", 10, "the formations");
			Game.Player("click " + troops + "m_FormationBtn1");
			Assert.Empty(TextsTests.RawKeys()); // the empty formation's tip
			Game.Player("click " + troops + "m_FormationSlot1");
			Game.Player("click " + troops + "m_ScrollContent/m_TankImagePrefab(Clone)[1]");
			foreach (var stat in new[] { "m_HPValue", "m_AttackValue", "m_DefenseValue", "m_SpeedValue", "m_TroopsValue" })
				Assert.NotEqual("0", Game.Text(troops + "m_TroopsArrangeInfo/" + stat));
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
