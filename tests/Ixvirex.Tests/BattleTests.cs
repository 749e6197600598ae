using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class BattleTests
	{
		// A battle as the program joins it: the server stand-in matches the player (auto_join [2]) to the Judge, a separate
		// process built with -p:Judge=true on its own port, which greets the client, spawns its tank and an AI opponent
		// and keeps the game. The figures come from the Judge: a hit of the AI's gun (tank 9001's power) on the player's
		// armour (then the player's drag turns the camera), the player's death (the Judge announces the first blood) and
		// revival with full armour (after each death the player picks its sub-weapon on the respawn screen), after which its sub-weapon and its gun fire again and its shots kill the AI, and at the end
		// (a minute of the Judge's clock: Game sets the match length) the deaths, the kill and its score in the player's row of the result. It is a
		// new account's first battle: the HUD opens the battle tutorial on its turret step, which the camera's turn ends for
		// the move's.
		[Fact]
		public void ABattleWithTheJudgeEndsWithItsFiguresInTheResultRow()
		{
			// The server's game_stat (the Judge's report, handed on at its close_judge) opens the result screen.
			bool stat = false;
			Action seen = () => stat = true;
			Client.Instance.OnGameStat += seen;
			// The device's trial account handed to no one, its next start makes a new account (the device gets its own back at the end).
			Game.EnterLobby();
			var device = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			string machine = device.Machine;
			device.Machine = "";
			try
			{
				using var judge = JudgeProcess.Start();
				Game.EnterLobby();
				judge.WaitUntilRegistered();
				StartDeathMatch();
				Play(() => Network.peerType == NetworkPeerType.Client && MainGame.RefTank != null, 90, "the player's tank from the Judge");
				Assert.Equal(Client.Instance.SceneName, Application.loadedLevelName);
				Assert.True(TutorialStep<BattleTutorial_TurnTurret>("TurnTurret").isOpen);
				global::Tank tank = MainGame.RefTank;
				int deaths = 0;
				bool dead = false;
				// Counts the player's deaths while the game runs, revives the player, and tells whether the condition holds.
				Func<bool, bool> watch = condition =>
				{
					if (!MainGame.GameEnded && tank.IsDeath != dead && (dead = tank.IsDeath))
						deaths++;
					// Dead, the player picks the first sub-weapon (the countdown's pick) on the respawn screen as it shows after the
					// killer's card, and is back at once: the countdown's ten seconds a death would leave the aim too little of the minute.
					if (tank.IsDeath && DfRespawnUI.Instance != null && DfRespawnUI.Instance.SelfPanel.IsVisible)
						Game.Player("click TankUI(Clone)/m_SelfPanel/m_Slot0");
					return condition;
				};
				Play(() => watch(tank.HP < tank.MaxHp), 60, "a hit from the AI");
				TankDataElement ai = GameDataDownloader.TankData["9001"];
				Assert.Equal(ai.Armor - (int)ai.Power, tank.HP);
				// The HUD's match timer counts down the minute, and its titles name the teams.
				Assert.Matches("^00:[0-5][0-9]$", UGUISingleton<U_GameInfoUI>.Instance.GameTimeUI.TimeText.text);
				Assert.Equal("Enemy team", UGUISingleton<U_GameInfoUI>.Instance.OtherGameInfo.TitleText.text);
				// A drag on the HUD's camera pad turns the player's camera.
				float before = TankCamera.Instance.Trans.eulerAngles.y;
				Game.Player("drag TankUI(Clone)/CamPanel 300 0");
				Play(() => watch(Math.Abs(Mathf.DeltaAngle(before, TankCamera.Instance.Trans.eulerAngles.y)) > 1), 5, "the camera's turn");
				Assert.False(TutorialStep<BattleTutorial_TurnTurret>("TurnTurret").isOpen);
				Assert.True(TutorialStep<BattleTutorial_Controller>("Controller").isOpen);
				Play(() => watch(deaths == 1 && !tank.IsDeath), 120, "the player's death and revival");
				Assert.False(MainGame.GameEnded, "the game ended before the player died and came back");
				Assert.Equal(tank.MaxHp, tank.HP);
				// The Judge's loudspeaker announced the battle's first kill on the HUD.
				Assert.Equal("<color=#ff0000>AI</color> drew first blood!", MonoSingleton<U_BattleMsgManager>.Instance.BroadcastLabel.text);
				// The revived tank fires again: the sub-weapon's shot takes one of its three (the count the respawn screen shows).
				var left = DfRespawnUI.Instance.RespqwnCurrentAmount;
				string sub = DfRespawnUI.Instance.SubId;
				Assert.Equal(3, left[sub]);
				Game.Player("click TankUI(Clone)/SpFireBtn");
				Play(() => watch(left[sub] == 2), 5, "the sub-weapon's shot");
				// The player drags the camera onto the AI (0.3 degrees a pixel) and fires while the screen's centre, where the gun
				// turns to, is on it, until a shot hits: the Judge takes the AI's armour down. The crosshair shows while the gun is on it.
				global::Tank enemy = Array.Find(UnityEngine.Object.FindObjectsOfType<global::Tank>(), other => other != tank);
				float turned = 0f;
				bool sighted = false;
				Func<Func<bool>, Func<bool>> aimUntil = done => () =>
				{
					sighted |= UGUISingleton<U_FrontSight>.Instance.IsVisible;
					if (tank.IsAlive && Time.time > turned)
					{
						Vector3 to = enemy.Trans.position - TankCamera.Instance.Trans.position;
						int pixels = Mathf.RoundToInt(Mathf.DeltaAngle(TankCamera.Instance.Trans.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg) / 0.3f);
						if (Vector3.Distance(TankCamera.Instance.CameraRaycastPoint, enemy.Trans.position) < 1f)
						{
							if (tank.FireBehaviour.FillComplete)
								Game.Player("click TankUI(Clone)/FireBtn");
						}
						else
							Game.Player("drag TankUI(Clone)/CamPanel " + pixels + " 0");
						turned = Time.time + 0.5f;
					}
					return watch(done());
				};
				Play(aimUntil(() => enemy.HP < enemy.MaxHp), 30, "the player's hit on the AI");
				// More hits kill the AI: the kill is the player's score in its row; the crosshair showed on the AI while the player aimed.
				// The wait allows for a revival on the way (the killer's card's four seconds).
				Play(aimUntil(() => enemy.IsDeath), 35, "the player's kill of the AI");
				Assert.True(sighted, "the crosshair on the AI");
				Play(() => watch(stat), 240, "the result screen");
				Game.Player("click " + Engine.PathOf(U_ResultComplete.Instance.ContinueBtn.gameObject));
				var result = U_ResultComplete.Instance.MyPerformancePanel;
				Play(() => result.DeadText.text != "", 20, "the player's row");
				Assert.Equal(deaths.ToString(), result.DeadText.text);
				Assert.Equal("1", result.KillText.text);
				Assert.NotEqual("0", result.ScoreText.text);
				Play(() => Client.Instance.SessionInfo.DestroyNum == 1 && Client.Instance.SessionInfo.DeathNum == deaths, 20, "the profile's career after the battle");
			}
			finally
			{
				Client.Instance.OnGameStat -= seen;
				Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account).Machine = "";
				device.Machine = machine;
			}
		}

		// The team match (the card beside the death match's): each player a side of its own, the Judge spawns the player's tank and
		// the AI's on the map's melee spots, the HUD titles the player's own score and names the rival (both the scoreboard's), and the result shows the player's place.
		[Fact]
		public void ATeamMatchWithTheJudgeEndsOnThePlayersPlace()
		{
			using var judge = JudgeProcess.Start();
			Game.Relogin(a => { a.Level = 10; a.TeachStep = -1; });
			judge.WaitUntilRegistered();
			StartBattle("Button_TeamMatchMode");
			Play(() => MainGame.RefTank != null && UnityEngine.Object.FindObjectsOfType<global::Tank>().Length == 2, 90, "both tanks from the Judge");
			Assert.Equal("My score", UGUISingleton<U_GameInfoUI>.Instance.MyGameInfo.TitleText.text);
			Play(() => U_ResultComplete.Instance != null && U_ResultComplete.Instance.ResultMsgImage.sprite != null, 240, "the result screen");
			Assert.Matches("^resault_(1st|2nd).png$", U_ResultComplete.Instance.ResultMsgImage.sprite.name);
			Assert.Equal(U_BattleInfoBase.TotalList.Find(r => r.Account == Client.Instance.SessionInfo.Account).Score.ToString(), UGUISingleton<U_GameInfoUI>.Instance.MyGameInfo.ScoreText.text);
			Assert.Equal("AI", UGUISingleton<U_GameInfoUI>.Instance.OtherGameInfo.TitleText.text);
		}

		// The bloody battle (three cards round from the death match's): the HUD shows each team's reserve, a death drains its
		// team's, and the result sets the reserves left against each other.
		[Fact]
		public void ABloodyBattleWithTheJudgeDrainsTheReserves()
		{
			using var judge = JudgeProcess.Start();
			Game.Relogin(a => { a.Level = 10; a.TeachStep = -1; });
			judge.WaitUntilRegistered();
			StartBattle("Button_ExperienceMode", "Button_MutliMode", "Button_BloodyBattleMode");
			Func<U_GameInfoUI.TeamHPUI> reserves = () => U_GameInfoUI.Instance?.TeamUI;
			Play(() => reserves()?.MyTeamUI.HPLabel.text == "15/15" && reserves().EnemyTeamUI.HPLabel.text == "15/15", 90, "both reserves");
			Play(() => reserves().MyTeamUI.HPLabel.text == "14/15" || reserves().EnemyTeamUI.HPLabel.text == "14/15", 60, "a death");
			Play(() => U_ResultComplete.Instance != null && U_ResultComplete.Instance.MScoreText.text != "0", 240, "the result screen");
			Assert.Equal(reserves().MyTeamUI.HPLabel.text + " " + reserves().EnemyTeamUI.HPLabel.text, U_ResultComplete.Instance.MScoreText.text + "/15 " + U_ResultComplete.Instance.EScoreText.text + "/15");
		}

		static T TutorialStep<T>(string name) where T : Component =>
			Engine.FindByPath("TankUI(Clone)/BattleTutorialPanel/BattleTutorial(Clone)/" + name).GetComponent<T>();

		// The death match card and its preparation's Battle button, as the player starts a battle.
		internal static void StartDeathMatch() => StartBattle("Button_DeathMatchMode");

		// The cards turned to the front one after another (a click turns the one beside the front card to it), then the last card
		// clicked in front, and its preparation's Battle button.
		static void StartBattle(params string[] cards)
		{
			foreach (string card in cards.Where(card => !Engine.FindByPath("SingleModeUI/" + card + "/m_SelectGrowImage").activeSelf))
			{
				Game.Player("click SingleModeUI/" + card);
				Game.RunUntil(() => Engine.FindByPath("SingleModeUI/" + card + "/m_SelectGrowImage").activeSelf && !SingleModeUI.Instance.ShowAnimation, 5, "the card in front");
			}
			Game.Player("click SingleModeUI/" + cards[^1]);
			Game.RunUntil(() => BattlePrepare.Instance != null && BattlePrepare.Instance.CurrentTank != null, 5, "battle preparation");
			Game.Player("click Lobby/UIRoot/BattlePrepare(Clone)/BattleBtn");
		}

		// Frames at 30 a second of real time, as the player runs them beside the Judge, until the condition holds.
		internal static void Play(Func<bool> condition, double seconds, string what)
		{
			var clock = Stopwatch.StartNew();
			for (long frame = 0; !condition(); frame++)
			{
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
				Engine.Tick(1f / 30f);
				int wait = (int)((frame + 1) * 1000 / 30 - clock.ElapsedMilliseconds);
				if (wait > 0)
					Thread.Sleep(wait);
			}
		}

		// The Judge as the README runs it: its own process (the same code built with -p:Judge=true into artifacts/judge),
		// in a folder of its own whose Setting.xml points it at the tests' server stand-in and a free port; stopped when disposed.
		internal sealed class JudgeProcess : IDisposable
		{
			Process process;
			readonly string folder;
			// The server stand-in's console, which says when a Judge has greeted it (helo_judge), kept from the Judge's start on.
			readonly TextWriter console = Console.Out, server;
			readonly StringWriter said = new StringWriter();

			JudgeProcess(string folder)
			{
				this.folder = folder;
				Console.SetOut(server = TextWriter.Synchronized(said));
			}

			public static JudgeProcess Start()
			{
				string repo = Path.GetFullPath(Path.Combine(Game.Server.DataPath, "..")), artifacts = Path.Combine(repo, "artifacts", "judge");
				using (Process build = Run("dotnet", "build \"" + Path.Combine(repo, "stubs", "UnityPlayer") + "\" -p:Judge=true --artifacts-path \"" + artifacts + "\"", repo, null))
				{
					Assert.True(build.WaitForExit(300000) && build.ExitCode == 0, "the Judge's build");
				}
				string folder = Path.Combine(Path.GetTempPath(), "ixvirex-judge-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				var free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				int port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				string setting = File.ReadAllText(Path.Combine(repo, "stubs", "UnityPlayer", "Setting.xml"));
				setting = Regex.Replace(setting, "<Port>\\d+", "<Port>" + Game.Server.SocketPort);
				File.WriteAllText(Path.Combine(folder, "Setting.xml"), Regex.Replace(setting, "<ListenPort>\\d+", "<ListenPort>" + port));
				File.WriteAllText(Path.Combine(folder, "run.cmds"), "wait 600\n");
				string dll = Path.Combine(artifacts, "bin", "UnityPlayer", "debug", "UnityPlayer.dll");
				var judge = new JudgeProcess(folder);
				try
				{
					judge.process = Run("dotnet", "\"" + dll + "\" --scene Judge run.cmds", folder, Game.Server.DataPath);
				}
				catch
				{
					Console.SetOut(judge.console);
					throw;
				}
				return judge;
			}

			static Process Run(string file, string arguments, string folder, string data)
			{
				var start = new ProcessStartInfo(file, arguments) { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
				if (data != null)
				{
					start.Environment["IXVIREX_DATA"] = data;
					start.Environment["UNITY_PLAYER_DATA"] = Path.Combine(folder, "player");
					start.Environment["http_proxy"] = "http://127.0.0.1:" + Game.Server.HttpPort;
				}
				Process process = Process.Start(start);
				process.OutputDataReceived += (sender, line) => { };
				process.ErrorDataReceived += (sender, line) => { };
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				return process;
			}

			// Until the Judge has greeted the server stand-in (helo_judge), which then hands it the next battle.
			public void WaitUntilRegistered()
			{
				Game.RunUntil(() =>
				{
					Assert.False(process.HasExited, "the Judge stopped");
					lock (server)
						return said.ToString().Contains("game server stand-in: judge at ");
				}, 60, "the Judge's greeting");
			}

			public void Dispose()
			{
				Console.SetOut(console);
				console.Write(said.ToString());
				Network.Disconnect();
				if (!process.HasExited)
					process.Kill(true);
				process.WaitForExit(10000);
				process.Dispose();
				Directory.Delete(folder, true);
			}
		}

		// On the map, players of a team spawning one after another get different spots.
		[Fact]
		public void ATeamsSpawnsDealDifferentSpots()
		{
			Game.Load("S010");
			StagePositions positions = GameObject.Find("SceneRoot").GetComponent<Stage>().Positions;
			Transform first = positions.GetRespawn2("a", 1, GameMode.Destroy), second = positions.GetRespawn2("b", 1, GameMode.Destroy);
			Assert.NotNull(first);
			Assert.NotNull(second);
			Assert.NotSame(first, second);
		}

		// A friend room's sides are the teams the maps have spawn points for: the owner of a 2v2 room and a player
		// who joins it each get a spot on the map.
		[Fact]
		public void AFriendRoomsSidesHaveSpawnPoints()
		{
			Ixvirex.Tank.UI.FriendRoom.FriendRoomInfo info = null;
			System.Action<Ixvirex.Tank.UI.FriendRoom.FriendRoomInfo> seen = i => info = i;
			ChatRoomTests.OpenMultiMode(a => { });
			Client.Instance.OnFriendRoomInfo += seen;
			Game.Player("click MultiModeUI/m_TwoVsTwoBtn");
			string room = null;
			Game.RunUntil(() => (room = Engine.FindByPath("Lobby/UITop/MultiRoomUI(Clone)/m_RoomId")?.GetComponent<UnityEngine.UI.Text>().text) is { Length: > 0 }, 5, "the room number");
			using var other = new OtherPlayer();
			other.Send("friend_room_join", "[\"" + room + "\"]");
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

		// A lobbed shell (Parabola) whose tank is no longer in the battle (it left after firing) still flies out its life and explodes.
		[Fact]
		public void AShellWhoseTankIsGoneExplodesAtTheEndOfItsLife()
		{
			Game.Load("S010");
			Game.Frames(5);
			BulletBase bullet = BulletFactory.CreateBullet(new BulletData { Guid = "shell", BulletType = emBulletType.Parabola, ModelId = "b1000", LifeTime = 1f, OwnerGuid = "gone" });
			Game.RunUntil(() => !bullet.gameObject.activeSelf, 5, "the shell's explosion");
		}
	}
}
