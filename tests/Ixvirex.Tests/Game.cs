// The program as the start joins it, for the tests: the server stand-in on 127.0.0.1 (the proxy setting points
// the code's URLs at it), the player's scene table, and frames run until a condition holds.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvirex.Tests
{
	public sealed class Game
	{
		public static readonly GameServer.Server Server;

		static Game()
		{
			// A battle with the Judge lasts a minute (the server stand-in's match length, read once).
			Environment.SetEnvironmentVariable("GAMESERVER_GAME_MINUTES", "1");
			Server = new GameServer.Server(0, 0, DataFolder());
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Server.HttpPort);
			Engine.DataPath = Server.DataPath;
			Engine.PlayerDataPath = Path.Combine(Path.GetTempPath(), "ixvirex-tests-" + Guid.NewGuid().ToString("N"));
			UnityPlayer.RegisterScenes();
		}

		// The repo's data/ (found from this file's place when the tests run from a build folder elsewhere).
		static string DataFolder([System.Runtime.CompilerServices.CallerFilePath] string here = "")
		{
			var found = GameServer.Server.FindData();
			return Directory.Exists(found) ? found : Path.Combine(Path.GetDirectoryName(here), "..", "..", "data");
		}

		/// <summary>Runs frames until the condition holds, or fails after the given seconds.</summary>
		public static void RunUntil(Func<bool> condition, double seconds = 20, string what = null)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + (what ?? "the condition"));
				Engine.Tick(1f / 30f);
				Thread.Sleep(5);
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) { Engine.Tick(1f / 30f); Thread.Sleep(5); }
		}

		/// <summary>Starts the program afresh (every object of the last test gone, the socket closed) from its first scene.</summary>
		public static void Restart()
		{
			foreach (var root in Engine.Roots())
				UnityEngine.Object.DestroyImmediate(root);
			// A connection the last test lost would make the login ask to reconnect first.
			MainGame.IsDisconnect = false;
			Frames(1);
			Load("NewLoad");
		}

		/// <summary>Starts the program afresh and runs it until the lobby is open.</summary>
		public static void EnterLobby()
		{
			Restart();
			OpenLobby(() => true);
			// A new player's lobby tutorial (the server's teach step 0) takes no click off its own targets: the player skips it and
			// closes what follows.
			if (Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account).TeachStep != 0) return;
			RunUntil(() => TeachManager.Guideing, 10, "the lobby tutorial");
			Player("click Lobby/UITutorial/LobbyTutorial(Clone)/m_TeachMsg/m_SkipBtn");
			CloseToModeCards();
		}

		// After the login the lobby opens on its announcements (lobby_banner), then on what its queue shows next (a level's
		// unlocks, the special offer, the news page); the player closes each with the back key until the mode cards are on top, and
		// waits for the cards to come in (a click during their show animation does nothing).
		static void OpenLobby(Func<bool> loggedIn)
		{
			RunUntil(() => Application.loadedLevelName == "NewLobby" && loggedIn() && UIPanelManager.CheckUIExist(UIEnum.UI.NEW_ANNOUNCE), 40, "the lobby");
			CloseToModeCards();
		}

		static void CloseToModeCards()
		{
			for (int i = 0; i < 5 && (i == 0 || !UIPanelManager.CheckPopItemIsLast(UIEnum.UI.SINGLE_MODE_UI)); i++)
			{
				Player("press Escape");
				Frames(30);
			}
			RunUntil(() => !SingleModeUI.Instance.IsOpen || !SingleModeUI.Instance.ShowAnimation, 5, "the mode cards");
		}

		/// <summary>Starts the program afresh and logs out from the lobby's options, up to the login panel.</summary>
		public static void LogOut()
		{
			EnterLobby();
			Player("click Lobby/m_Sidebar/SettingBtn");
			Player("click Lobby/UITop/LobbyOptionUI(Clone)/m_LogoutBtn");
			RunUntil(() => Engine.FindByPath("Login/m_LoginPanel/m_SwitchToIxvirexBtn") != null, 30, "the login panel");
			Frames(5);
		}

		/// <summary>Types the id and password on the login panel and clicks its login button.</summary>
		public static void TypeIdAndPassword(string id, string password)
		{
			Player("click Login/m_LoginPanel/m_SwitchToIxvirexBtn");
			Player("type Login/m_LoginPanel/m_IdInputField " + id);
			Player("type Login/m_LoginPanel/m_PasswordInputField " + password);
			Player("click Login/m_LoginPanel/m_LoginBtn");
		}

		/// <summary>Starts the program afresh, logs out from the lobby's options and logs in with the id and password; the next start
		/// signs in as the trial player again, as the other tests expect.</summary>
		public static void LogIn(string id, string password)
		{
			LogOut();
			TypeIdAndPassword(id, password);
			OpenLobby(() => Client.Instance.SessionInfo.Account == id);
			NextStartAsTrial();
		}

		/// <summary>The next start signs in as the trial player again, as the other tests expect.</summary>
		public static void NextStartAsTrial()
		{
			PlayerPrefs.SetInt("loginType", (int)emLoginType.Trial);
			PlayerPrefs.SetInt("TRIAL_LOGIN_ENABLE", 1);
		}

		/// <summary>The player's server account, set up and then logged in again so the client reads it.</summary>
		public static GameServer.Account Relogin(Action<GameServer.Account> setUp)
		{
			EnterLobby();
			var account = Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			account.TeachStep = -2; // past the tutorials (a test that runs one sets its step), whatever step the last test left
			setUp(account);
			Load("NewLoad");
			OpenLobby(() => Client.Instance.SessionInfo.Level == account.Level);
			return account;
		}

		/// <summary>Runs the player's typed command (click PATH, type PATH TEXT), then a few frames.</summary>
		public static void Player(string command)
		{
			UnityPlayer.Execute(command);
			Frames(5);
		}

		/// <summary>The text of the label at the path, or null while there is none.</summary>
		public static string Text(string path) => Engine.FindByPath(path)?.GetComponent<UnityEngine.UI.Text>()?.text;

		/// <summary>Whether the lobby's alert shows the message.</summary>
		public static bool Alerted(string message) => LobbyAlertUI.Instance.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == message);

		/// <summary>Loads a scene as the program does, and runs frames until it is there.</summary>
		public static void Load(string scene)
		{
			Application.LoadLevel(scene);
			RunUntil(() => Application.loadedLevelName == scene, 5, "scene " + scene);
		}
	}
}
