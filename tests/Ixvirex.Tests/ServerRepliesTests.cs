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
	public class ServerRepliesTests : IDisposable
	{
		// The next start signs in as the trial player again, as the other tests expect.
		public void Dispose()
		{
			MainGame.IsDisconnect = false;
			PlayerPrefs.SetInt("loginType", (int)emLoginType.Trial);
			PlayerPrefs.SetInt("TRIAL_LOGIN_ENABLE", 1);
		}

		static string Text(string path) => Engine.FindByPath(path)?.GetComponent<Text>()?.text;
		static bool Alerted(string text) => LobbyAlertUI.Instance.GetComponentsInChildren<Text>(true).Any(t => t.text == text);

		// A battle played since the last gift opens the new-user bonus of the day (flag 2): its Receive button takes it.
		[Fact]
		public void TheNewUserBonusOfTheDayIsTakenAfterABattle()
		{
			var account = Game.Relogin(a => { a.TeachStep = -2; a.Battles = 1; a.BattlesAtLoginGift = 0; a.LoginGiftDays = 0; a.LastLoginGift = DateTime.MinValue; });
			int gmoney = account.GMoney;
			Game.RunUntil(() => Engine.FindByPath("Lobby/m_Info/NewUserBonusBtn").activeInHierarchy, 5, "the bonus button");
			Game.Player("click Lobby/m_Info/NewUserBonusBtn");
			Game.Frames(10);
			Game.Player("click Lobby/UITop/NewUserBonusUI(Clone)/m_ReceieveRewardBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney > gmoney, 5, "the gift");
			Assert.Equal(1, account.LoginGiftDays);
		}

		// receive_inbox's items open the lucky bag, each with its number.
		[Fact]
		public void AnInboxGiftShowsItsItemsInTheLuckyBag()
		{
			Game.Relogin(a => a.Inbox.Add(new GameServer.Gift { Bid = 9001, RewardNo = "M01", Num = 500 }));
			Game.Player("click Lobby/m_Info/RewardBtn");
			const string Gift = "Lobby/UITop/InboxUI(Clone)/m_InboxUI/m_ClipHelpper/DragPanel/m_Content/Item : 0/m_RewardBtn";
			Game.RunUntil(() => Engine.FindByPath(Gift) != null, 5, "the gift");
			Game.Player("click " + Gift);
			Game.RunUntil(() => Text("Lobby/UITop/InboxUI(Clone)/m_LuckyBagUI/m_ContentPanel/m_LuckyBagItemPrefab(Clone)/m_ItemName") == "X 500", 5, "the lucky bag");
		}

		// The rename's refusal is a code, which the alert shows as its text.
		[Fact]
		public void ATooShortNameShowsTheRefusal()
		{
			Game.Relogin(a => a.Cash = 100);
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_EditBtn");
			Game.Player("type Lobby/UITop/U_CreateProfileUI(Clone)/Textbox X");
			Game.Player("click Lobby/UITop/U_CreateProfileUI(Clone)/ChangeNameBtn");
			Game.RunUntil(() => Alerted("The name must be 2 to 16 characters."), 5, "the refusal");
		}

		// The lobby opens on data/LobbyAnnounce.json's announcement (which the back key closes) and lists the prompts of the
		// account's state; from the eighth battle on, the questionnaire, whose page the stand-in serves, is offered next.
		[Fact]
		public void TheLobbyShowsTheAnnouncementThePromptsAndTheQuestionnaire()
		{
			Game.Relogin(a => { a.TeachStep = -2; a.Battles = 8; a.QuestionnaireDone = false; a.Inbox.Add(new GameServer.Gift { Bid = 9002, RewardNo = "M01", Num = 10 }); });
			Assert.Equal("New maps", Text("Lobby/UITop/AnnounceUI(Clone)/m_Title"));
			Assert.Contains(Job.PromptData, p => p.Type == PromptType.gift_box);
			Game.RunUntil(() => Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.Localize("inf145"), 10, "the questionnaire");
		}

		// A VIP running shows its countdown; a magnet renewal refills the magnets for its gold.
		[Fact]
		public void TheVipCountsDownAndTheMagnetsRenew()
		{
			var account = Game.Relogin(a => { a.VipExpire = (int)DateTimeOffset.UtcNow.AddHours(2).ToUnixTimeSeconds(); a.Rob = 2; a.Cash = 100; });
			Game.Player("click Lobby/m_Info/VipBonusBtn");
			Game.RunUntil(() => Text("Lobby/UITop/VipUI(Clone)/CountdownTimer")?.StartsWith("1h: 59m") == true, 5, "the VIP countdown");
			Game.Player("press Escape");
			Game.Player("click Lobby/m_Info/MagnetPlusBtn");
			Game.Frames(10);
			Game.Player("click Lobby/UITop/SupplementUI(Clone)/m_BuyBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.Rob == account.RobMax, 5, "the magnets");
			Assert.Equal(90, account.Cash);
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

		// The seeded veteran of data/Accounts.json logs in at a level that opens every mode and the legions.
		[Fact]
		public void TheSeededVeteranOpensEveryMode()
		{
			Game.EnterLobby();
			Ixvirex.Tank.UI.V3.Login.Logout(false);
			Game.RunUntil(() => Application.loadedLevelName == "NewLogin" && Ixvirex.Tank.UI.V3.Login.Instance != null, 30, "the login panel");
			Game.Frames(5);
			Game.Player("click Login/m_LoginPanel/m_SwitchToIxvirexBtn");
			Game.Player("type Login/m_LoginPanel/m_IdInputField veteran");
			Game.Player("type Login/m_LoginPanel/m_PasswordInputField veteran");
			Game.Player("click Login/m_LoginPanel/m_LoginBtn");
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby" && Client.Instance.SessionInfo.Level == 10, 40, "the veteran's lobby");
			Game.Frames(30);
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Game.RunUntil(() => U_Legion.Instance != null, 5, "the legions");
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
