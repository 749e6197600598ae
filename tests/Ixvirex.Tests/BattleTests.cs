using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class BattleTests
	{
		// The Battle button of the battle preparation: matched (auto_join [2]) and pointed at the Judge (judge_ready),
		// the client loads the map scene, sets up the battle HUD and connects to the Judge.
		[Fact]
		public void BattleLoadsTheMapAndConnectsToTheJudge()
		{
			Game.EnterLobby();
			BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.DeathMatchMode);
			Game.Frames(30);
			Game.Player("click " + Engine.PathOf(BattlePrepare.Instance.BattleBtn.gameObject));
			Game.RunUntil(() => Application.loadedLevelName == "S010", 30, "the map scene");
			Game.RunUntil(() => Network.peerType != NetworkPeerType.Disconnected || GameObject.Find("/LevelLoader") == null, 10, "the connection to the Judge");
			Assert.Equal("S010", Client.Instance.SceneName);
			Assert.NotNull(TankCamera.Instance);
		}

		// The Judge's end of the game (S2C_GameFinished with its team reports): the client ends the game
		// and keeps the Judge's scores.
		[Fact]
		public void TheJudgesReportsEndTheGameWithItsScores()
		{
			if (GameFlowMgr.Instance == null)
				Object.Instantiate(Resources.Load("Prefab/GameFlowMgr"));
			ScoreMgr.Initial();
			var network = (GameObject)Object.Instantiate(Resources.Load("Prefab/NetworkManager"));
			bool ended = false;
			network.GetComponent<NetworkFoo>().OnGameEnd += () => ended = true;
			network.GetComponent<NetworkView>().RPC("S2C_GameFinished", RPCMode.All, "[{\"id\":0,\"name\":\"0\",\"score\":120},{\"id\":1,\"name\":\"1\",\"score\":300}]");
			Object.Destroy(network);
			Assert.True(ended && MainGame.GameEnded);
			Assert.Equal(120, ScoreMgr.Instance.GetScore(0));
			Assert.Equal(300, ScoreMgr.Instance.GetScore(1));
		}

		// On the Judge a kill scores for the killer's team by the dead tank's class (a light tank's: 7), the score
		// that the Judge syncs and reports at the end.
		[Fact]
		public void AKillScoresForTheKillersTeam()
		{
			var network = (GameObject)Object.Instantiate(Resources.Load("Prefab/NetworkManager"));
			Judge.Instance.JudgeSocket(new Ixvirex.Networking.SocketCommand("player_info", "[1,{\"userid\":\"killer\",\"team\":5}]"));
			Judge.Instance.GetPlayerInfo("killer", out PlayerInfo2 info);
			global::Tank killer = new GameObject("Killer").AddComponent<global::Tank>();
			killer.SetPlayerInfo(info);
			TeamReport team = System.Array.Find(Judge.Instance.GetAllTeamReports(), report => report.Team == 5);
			int before = team.Score;
			new GameObject("Dead").AddComponent<global::Tank>().KilledByOnServer(killer);
			Object.Destroy(network);
			Assert.Equal(before + 7, team.Score);
		}

		// On the map, players of a team spawning one after another get different spots.
		[Fact]
		public void ATeamsSpawnsDealDifferentSpots()
		{
			Game.Load("S010");
			StagePositions positions = GameObject.Find("SceneRoot").GetComponent<Stage>().Positions;
			Transform first = positions.GetRespawn2("a", 1, GameMode.Destroy), second = positions.GetRespawn2("b", 1, GameMode.Destroy);
			Assert.NotNull(first);
			Assert.NotSame(first, second);
		}
	}
}
