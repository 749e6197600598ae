using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The server stand-in's replies as the client reads them, from the account's state and data/ (issue 21).
	public class ServerRepliesTests
	{
		// A battle played since the last gift opens the new-user bonus of the day (flag 2): its Receive button takes it; the days' counted rewards read as counts.
		[Fact]
		public void TheNewUserBonusOfTheDayIsTakenAfterABattle()
		{
			var account = Game.Relogin(a => { a.TeachStep = -2; a.Battles = 1; a.BattlesAtLoginGift = 0; a.LoginGiftDays = 0; a.LastLoginGift = DateTime.MinValue; });
			int gmoney = account.GMoney;
			Game.RunUntil(() => Engine.FindByPath("Lobby/m_Info/NewUserBonusBtn").activeInHierarchy, 5, "the bonus button");
			Game.Player("click Lobby/m_Info/NewUserBonusBtn");
			Game.Frames(10);
			// Day 3's reward (InboxTable's M03, Time -1) reads as a count.
			Assert.Equal("X 500", Game.Text("Lobby/UITop/NewUserBonusUI(Clone)/m_ScrollContainer/NewUserBonusItem(Clone)[3]/m_ObjNameText"));
			Game.Player("click Lobby/UITop/NewUserBonusUI(Clone)/m_ReceieveRewardBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney > gmoney, 5, "the gift");
			Assert.Equal(1, account.LoginGiftDays);
		}

		// The lobby opens on data/LobbyAnnounce.json's announcement (which the back key closes) and lists the prompts of the
		// account's state; from the eighth battle on, the questionnaire, whose page the stand-in serves, is offered next: answered
		// (the page's submit), it is done on the server and thanked for.
		[Fact]
		public void TheLobbyShowsTheAnnouncementThePromptsAndTheQuestionnaire()
		{
			var account = Game.Relogin(a => { a.TeachStep = -2; a.Battles = 8; a.QuestionnaireDone = false; a.Inbox.Add(new GameServer.Gift { Bid = 9002, RewardNo = "M01", Num = 10 }); });
			Assert.Equal("New maps", Game.Text("Lobby/UITop/AnnounceUI(Clone)/m_Title"));
			Assert.Contains(Job.PromptData, p => p.Type == PromptType.gift_box);
			Game.RunUntil(() => Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.Localize("inf145"), 10, "the questionnaire");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
			Game.Player("submit");
			Game.RunUntil(() => Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.Localize("inf146"), 10, "the thanks");
			Assert.True(account.QuestionnaireDone);
		}

		// Without the renewal's gold the magnets stay as they are and the store opens.
		[Fact]
		public void AMagnetRenewalWithoutTheGoldIsRefused()
		{
			var account = Game.Relogin(a => { a.Rob = 2; a.Cash = 5; });
			Game.Player("click Lobby/m_Info/MagnetPlusBtn");
			Game.Frames(10);
			Game.Player("click Lobby/UITop/SupplementUI(Clone)/m_BuyBtn");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.IAP_MANAGER), 5, "the store");
			Assert.Equal(2, account.Rob);
		}

		// The lobby's map list (tableCRC.csv's Map/ rows) names the four maps, whose blank bundles the stand-in serves.
		[Fact]
		public void TheMapBundlesDownload()
		{
			Game.EnterLobby();
			Assert.Equal(new[] { "S011", "S013", "S014", "S015" }, CsvDownloader.assetBundleData.GetMapNames());
			var info = AssetLoader.Instance.LoadSceneAsset("S014", "S014_SceneInfo");
			Game.RunUntil(() => info.IsDone, 5, "the bundle");
			Assert.Equal("S014", ((Ixvirex.SceneInfo)info.Target.Load("S014_SceneInfo", typeof(Ixvirex.SceneInfo))).SceneID);
		}

		// A player whose battle still runs (it lost the connection before the Judge's end) gets session_status 2: the login
		// takes it back, and the Judge, given the player again, points it at the battle (judge_ready).
		[Fact]
		public void ALoginRejoinsTheBattleStillRunning()
		{
			using var judge = new TcpClient("127.0.0.1", Game.Server.SocketPort);
			var lines = new ConcurrentQueue<string>();
			var reader = new StreamReader(judge.GetStream());
			Task.Run(() => { try { for (string line; (line = reader.ReadLine()) != null;) lines.Enqueue(line); } catch (IOException) { } });
			var writer = new StreamWriter(judge.GetStream()) { AutoFlush = true, NewLine = "\n" };
			writer.WriteLine("helo_judge [\"127.0.0.1\"]");
			Game.EnterLobby();
			string account = Client.Instance.SessionInfo.Account;
			BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.DeathMatchMode);
			Game.Frames(30);
			Game.Player("click " + Engine.PathOf(BattlePrepare.Instance.BattleBtn.gameObject));
			Game.RunUntil(() => lines.Any(l => l.StartsWith("game_start_num")), 10, "the battle");
			Game.Restart();
			Game.RunUntil(() => lines.Count(l => l.StartsWith("player_info")) == 2, 40, "the Judge given the player again");
			Assert.Equal(2, Client.Instance.SessionStatusCode);
			writer.WriteLine("judge_ready [\"" + account + "\",\"127.0.0.1\",1]");
			Game.RunUntil(() => Application.loadedLevelName == Client.Instance.SceneName, 30, "the battle's map");
			writer.WriteLine("close_judge");
			Game.Frames(10);
		}
	}
}
