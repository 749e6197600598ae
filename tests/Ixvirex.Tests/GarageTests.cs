using System;
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// Battle preparation, the garage and upgrades, the drivers and the recruit (jobs 6 to 9).
	public class GarageTests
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

		static void OpenGarageAndShow(string tankId)
		{
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Game.RunUntil(() => GaragePortal.Instance != null, 5, "the garage portal");
			Game.Player("click Lobby/UIRoot/GaragePortal(Clone)/GarageBtn");
			Game.RunUntil(() => Garage.Instance != null && Garage.Instance.Buttons.Exists(b => b.Id == tankId), 5, "the garage list");
			Garage.Instance.Buttons.Find(b => b.Id == tankId).Button_Click(true);
			Game.Frames(5);
		}

		[Fact]
		public void BuyingATankSpendsTheMoneyAndTheGarageHoldsIt()
		{
			var account = Relogin(a => { a.Level = 3; a.GMoney = 30000; a.Tanks.Remove("9002"); });
			OpenGarageAndShow("9002");
			Game.Player("click Lobby/UIRoot/Garage(Clone)/AssignButton/BuyBtn");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
			Game.RunUntil(() => LobbyData.AllTankInfo.Find(t => t.Id == "9002").Owned, 5, "the tank bought");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 10000, 5, "the money");

			Assert.Equal("10,000", Text("Lobby/m_Info/TankCoin"));
			Assert.True(account.Tanks.ContainsKey("9002"));
			Assert.True(Engine.FindByPath("Lobby/UIRoot/Garage(Clone)/AssignButton/NormalBtn").activeSelf);
		}

		[Fact]
		public void ATankThePlayerCannotAffordShowsTheNoMoneyMessage()
		{
			Relogin(a => { a.Level = 3; a.GMoney = 1000; a.Tanks.Remove("9002"); });
			OpenGarageAndShow("9002");
			Assert.Equal("20,000", Text("Lobby/UIRoot/Garage(Clone)/AssignButton/LockLabel"));
			Game.Player("click Lobby/UIRoot/Garage(Clone)/AssignButton/LockBtn");
			Assert.Equal(Localization2.Localize("inf066"), Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
		}

		[Fact]
		public void AnUpgradeFinishedByCashRaisesThePartsLevel()
		{
			var account = Relogin(a => { a.Tanks["9001"] = new GameServer.Tank { Id = "9001" }; a.TankStrengthen = null; a.GMoney = 5000; a.Cash = 100; });
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Game.RunUntil(() => GaragePortal.Instance != null, 5, "the garage portal");
			Game.Player("click Lobby/UIRoot/GaragePortal(Clone)/UpgradeBtn");
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/GunBtn");
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/UpgradeByCoinBtn");
			Game.RunUntil(() => account.TankStrengthen != null && Client.Instance.SessionInfo.GMoney == 4500, 5, "the upgrade started");
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/UpgradingFinishBtn");
			Game.RunUntil(() => account.TankStrengthen == null, 5, "the upgrade finished");
			Assert.Equal(1, account.Tanks["9001"].Levels[(int)TankComponent.Gun]);
		}

		[Fact]
		public void RepairingBeforeBattleSpendsTankCoinsAndRestoresTheTank()
		{
			var account = Relogin(a => { a.Tanks["9001"].Durability = 50; a.GMoney = 5000; });
			BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.DeathMatchMode);
			Game.RunUntil(() => Engine.FindByPath("Lobby/UIRoot/BattlePrepare(Clone)/RepairBtn")?.activeSelf == true, 5, "the repair button");
			Game.Player("click Lobby/UIRoot/BattlePrepare(Clone)/RepairBtn");
			Game.RunUntil(() => account.Tanks["9001"].Durability == 100, 5, "the repair");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 4000, 5, "the money");
			Assert.False(Engine.FindByPath("Lobby/UIRoot/BattlePrepare(Clone)/RepairBtn").activeSelf);
		}

		// The account's drivers, new from the recruit, with their serials in the order given.
		static string[] GiveDrivers(GameServer.Account account, params string[] itemIds)
		{
			account.Drivers.Clear();
			foreach (var tank in account.Tanks.Values) tank.Drivers.Clear();
			return Array.ConvertAll(itemIds, id =>
			{
				var driver = new GameServer.Driver { Serial = (account.NextSerial++).ToString(), ItemId = id };
				account.Drivers[driver.Serial] = driver;
				return driver.Serial;
			});
		}

		static void OpenDriverList()
		{
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Game.RunUntil(() => GaragePortal.Instance != null, 5, "the garage portal");
			Game.Player("click Lobby/UIRoot/GaragePortal(Clone)/DriverBtn");
			Game.RunUntil(() => DriverListUI.isOpen && LobbyData.AllDrivers.Count > 0, 5, "the driver list");
		}

		[Fact]
		public void SellingADriverPaysItsPriceAndTheListNoLongerHoldsIt()
		{
			string[] serials = null;
			var account = Relogin(a => { serials = GiveDrivers(a, "8002"); a.GMoney = 1000; });
			OpenDriverList();
			Assert.Equal("LV.1", Text("Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_Level"));
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_DismissBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_DismissCheck/m_ConfirmBtn");
			Game.RunUntil(() => LobbyData.AllDrivers.Count == 0, 5, "the driver sold");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 1500, 5, "the price paid");
			Assert.Empty(account.Drivers);
		}

		[Fact]
		public void ALockedDriverCannotBeSold()
		{
			string[] serials = null;
			var account = Relogin(a => serials = GiveDrivers(a, "8001"));
			OpenDriverList();
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_LockBtn");
			Game.RunUntil(() => LobbyData.AllDrivers[0].IsLock, 5, "the lock");
			Assert.True(account.Drivers[serials[0]].Locked);
			Assert.False(Engine.FindByPath("Lobby/UITop/DriverListDetailUI(Clone)/m_DismissBtn").GetComponent<Button>().interactable);
		}

		[Fact]
		public void DriverScoreSpentOnADriverRaisesItsLevel()
		{
			string[] serials = null;
			var account = Relogin(a => { serials = GiveDrivers(a, "8001"); a.DriverScore = 150; });
			OpenDriverList();
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_UpgradeBtn");
			Assert.Equal("150", Text("Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_MaxScore"));
			Engine.FindByPath("Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_Slider").GetComponent<Slider>().value = 120;
			Game.Player("click Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_ConfirmBtn");
			Game.RunUntil(() => LobbyData.AllDrivers[0].Level == 1, 5, "the level up");
			Game.RunUntil(() => Client.Instance.SessionInfo.DriverScore == 30, 5, "the score spent");
			Assert.Equal(120, account.Drivers[serials[0]].Exp);
		}

		[Fact]
		public void ARecruitWithARecruitPointAddsADriver()
		{
			var account = Relogin(a => { a.Recruitment = 12; a.Drivers.Clear(); });
			RecruitMenuUGUI.OpenAfterRemoveAll();
			Game.Frames(5);
			Game.Player("click Lobby/UIRoot/RecruitMenuUGUI(Clone)/m_RecruitBtn_x1");
			Game.Player("click Lobby/UIRoot/RecruitCheckDialogUGUI(Clone)/m_SubmitBtn");
			Game.RunUntil(() => account.Drivers.Count == 1, 5, "the recruit");
			Game.RunUntil(() => Client.Instance.SessionInfo.Recruitment == 2, 5, "the recruit points");
			// The player drags the unlock bar to its end and lets go, then skips the airship's flight to the new driver.
			Engine.FindByPath("RecruitFlowMgrUGUI(Clone)/m_Slider").GetComponent<Slider>().value = 1f;
			RecruitFlowMgrUGUI.Instance.OnPointerDown(null);
			RecruitFlowMgrUGUI.Instance.OnPointerUp(null);
			Game.RunUntil(() => Engine.FindByPath("RecruitFlowMgrUGUI(Clone)/m_SkipBtn").activeSelf, 5, "the airship");
			Game.Player("click RecruitFlowMgrUGUI(Clone)/m_SkipBtn");
			const string view = "RecruitFlowMgrUGUI(Clone)/m_DriverDetailContainer/RecruitDriverView(Clone)";
			Game.RunUntil(() => Engine.FindByPath(view) != null, 5, "the new driver");
			string driverId = account.Drivers.Values.First().ItemId;
			Assert.Equal(Localization2.Localize(driverId), Text(view + "/m_NameText"));
		}
	}
}
