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

		// On the Judge a hit from the other team's tank takes the struck tank's HP, and the reports count it as damage
		// the firer gave and the struck player received.
		[Fact]
		public void AHitOnTheJudgeTakesHpAndFillsTheReports()
		{
			Game.Load("S010");
			var network = (GameObject)Object.Instantiate(Resources.Load("Prefab/NetworkManager"));
			Object.Instantiate(Resources.Load("UGUIPrefab/TankUI"));
			global::Tank shooter = JudgeTank("shooter", 0), target = JudgeTank("target", 1);
			Network.peerType = NetworkPeerType.Server;
			try
			{
				target.DamageBehaviour.TakeDamage(DamageBehaviour.DamageType.Bullet, 30, shooter, target.Trans.position);
			}
			finally
			{
				Network.peerType = NetworkPeerType.Disconnected;
				Object.Destroy(network);
			}
			Judge.Instance.GetPlayerReport("shooter", out PlayerReport gave);
			Judge.Instance.GetPlayerReport("target", out PlayerReport received);
			Assert.Equal(90, target.HP);
			Assert.Equal(30, gave.GaveDamage);
			Assert.Equal(30, received.ReceivedDamage);
		}

		// A player's tank as the Judge makes one (120 armour).
		static global::Tank JudgeTank(string account, int team)
		{
			Judge.Instance.JudgeSocket(new Ixvirex.Networking.SocketCommand("player_info", "[1,{\"userid\":\"" + account + "\",\"team\":" + team + ",\"tank\":{\"armor\":120}}]"));
			Judge.Instance.GetPlayerInfo(account, out PlayerInfo2 info);
			global::Tank tank = new GameObject(account).AddComponent<global::Tank>();
			tank.Initialize(info, info.TankInfo, string.Empty, info.TankInfo.Armor);
			tank.NetworkBehaviour.InitializeWithNetworkViewID(Network.AllocateViewID(), true);
			ManagedObject.Add(ManagedObject.NewGuid(), tank);
			return tank;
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

		// A friend room's sides are the teams the maps have spawn points for: the owner of a 2v2 room and a player
		// who joins it each get a spot on the map.
		[Fact]
		public void AFriendRoomsSidesHaveSpawnPoints()
		{
			Game.Relogin(a => a.Level = 10);
			Ixvirex.Tank.UI.FriendRoom.FriendRoomInfo info = null;
			System.Action<Ixvirex.Tank.UI.FriendRoom.FriendRoomInfo> seen = i => info = i;
			Client.Instance.OnFriendRoomInfo += seen;
			BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.MutliMode);
			Game.Frames(30);
			Game.Player("click " + Engine.PathOf(BattlePrepare.Instance.BattleBtn.gameObject));
			Game.RunUntil(() => MultiModeUI.Instance.IsOpen, 5, "the multi mode window");
			Game.Player("click MultiModeUI/m_TwoVsTwoBtn");
			string room = null;
			Game.RunUntil(() => (room = Engine.FindByPath("Lobby/UITop/MultiRoomUI(Clone)/m_RoomId")?.GetComponent<UnityEngine.UI.Text>().text) is { Length: > 0 }, 5, "the room number");
			var writer = new System.IO.StreamWriter(new System.Net.Sockets.TcpClient("127.0.0.1", Game.Server.SocketPort).GetStream()) { AutoFlush = true, NewLine = "\n" };
			foreach (var line in new[] { "connect_info [\"\"]", "trial_login [\"\"]", "session_status", "friend_room_join [\"" + room + "\"]" })
				writer.WriteLine(line);
			Game.RunUntil(() => info != null && info.Members.Count == 2, 5, "the player who joined");
			Client.Instance.OnFriendRoomInfo -= seen;
			Game.Load("S010");
			StagePositions positions = GameObject.Find("SceneRoot").GetComponent<Stage>().Positions;
			foreach (var member in info.Members)
				Assert.NotNull(positions.GetRespawn2(member.Id, member.Team, GameMode.Destroy));
		}

		// A fired bullet takes its model (the main gun's b1000) from the effect bundle.
		[Fact]
		public void AFiredBulletGetsItsModel()
		{
			Game.Load("S010");
			BulletBase bullet = BulletFactory.CreateBullet(new BulletData { Guid = "model", BulletType = emBulletType.BulletTrail, ModelId = "b1000", LifeTime = 3f });
			Game.RunUntil(() => bullet.BulletTs.Find("b1000(Clone)") != null, 5, "the bullet's model");
		}

		// On the Judge a killed player's revival request (C2S_TankRevival) brings the tank back, with full HP, on a
		// spawn spot of its team (team 1's are at z 50).
		[Fact]
		public void ARevivalOnTheJudgeBringsTheKilledTankBack()
		{
			Game.Load("S010");
			if (GameFlowMgr.Instance == null)
				Object.Instantiate(Resources.Load("Prefab/GameFlowMgr"));
			ScoreMgr.Initial();
			GameFlowMgr.Instance.Map = GameObject.Find("SceneRoot").AddComponent<Map>();
			var network = (GameObject)Object.Instantiate(Resources.Load("Prefab/NetworkManager"));
			Object.Instantiate(Resources.Load("UGUIPrefab/TankUI"));
			Object.Instantiate(Resources.Load("Prefab/GameEffectMgr"));
			global::Tank killer = JudgeTank("killer", 0), tank = JudgeTank("revived", 1);
			Network.peerType = NetworkPeerType.Server;
			try
			{
				tank.DamageBehaviour.TakeDamage(DamageBehaviour.DamageType.Bullet, 120, killer, tank.Trans.position);
				Assert.True(tank.IsDeath);
				tank.MoveNetworkView.InvokeRPC("C2S_TankRevival", new object[] { "revived", string.Empty, -1 }, Network.player);
			}
			finally
			{
				Network.peerType = NetworkPeerType.Disconnected;
				Object.Destroy(network);
			}
			Assert.Equal(120, tank.HP);
			Assert.Equal(50f, tank.Trans.position.z);
		}

		// A drag on the battle HUD's camera pad turns the player's camera.
		[Fact]
		public void ADragOnTheCameraPadTurnsTheCamera()
		{
			Game.Load("S010");
			Game.Frames(2);
			Object.Instantiate(Resources.Load("UGUIPrefab/TankUI"));
			var camera = ((GameObject)Object.Instantiate(Resources.Load("Prefab/TankCamera"))).GetComponent<TankCamera>();
			camera.SetTank(JudgeTank("driver", 1));
			float before = camera.Trans.eulerAngles.y;
			Game.Player("drag TankUI(Clone)/CamPanel 300 0");
			Game.Frames(30);
			Assert.NotEqual(before, camera.Trans.eulerAngles.y, 1);
		}

		// The server's game_stat opens the result screen, which hides the in-game scoreboard; its Continue still takes
		// the click and brings in the player's own row with the figures game_stat carries.
		[Fact]
		public void ContinueOnTheResultScreenShowsThePlayersOwnRow()
		{
			Game.EnterLobby();
			Game.Load("S010");
			if (GameFlowMgr.Instance == null)
				Object.Instantiate(Resources.Load("Prefab/GameFlowMgr"));
			Object.Instantiate(Resources.Load("UGUIPrefab/TankUI"));
			U_TankUIManager.Instance.StartUI();
			var network = (GameObject)Object.Instantiate(Resources.Load("Prefab/NetworkManager"));
			Game.Frames(2);
			Client.Instance.ClientSocket(new Ixvirex.Networking.SocketCommand("game_stat", "{\"team_score\":{\"0\":7},\"detail\":{\"" + Client.Instance.SessionInfo.Account +
				"\":{\"stat1\":1,\"dead\":2,\"score\":[7,0,0.0],\"gmoney\":[500,0,0,0.0],\"exp_info\":[107,0,107,1,0,[[0,1000.0]]]}}}"));
			Object.Destroy(network);
			Game.Frames(60);
			Game.Player("click " + Engine.PathOf(U_ResultComplete.Instance.ContinueBtn.gameObject));
			var row = U_ResultComplete.Instance.MyPerformancePanel;
			Game.RunUntil(() => row.KillText.text == "1", 10, "the player's row");
			Assert.Equal(new[] { "2", "7", "500", "107" }, new[] { row.DeadText.text, row.ScoreText.text, row.GMoneyText.text, row.ExpText.text });
		}
	}
}
