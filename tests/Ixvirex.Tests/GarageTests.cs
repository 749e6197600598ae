/*
 * Drives the lobby as a player would and checks both sides of each action, for buying tanks and
 * skins, part and sub-weapon upgrades, repairs, drivers and recruits, and the battle preparation
 * panel. Each test first calls Game.Relogin, whose lambda edits the account the session starts
 * from and which returns that account, so later asserts can read what the server stored next to
 * what the client's SessionInfo or LobbyData shows. Game.Player sends clicks, drags, key presses
 * and typing to objects named by their hierarchy path, and Game.RunUntil polls a condition for up
 * to the given seconds. The static helpers share the navigation steps and must be called after
 * Relogin, since they act on the lobby it opens.
 */
using System;
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// Battle preparation, the garage and upgrades, the drivers and the recruit.
	public class GarageTests
	{

		/// <summary>
		/// Goes from the main menu through the garage portal into the garage and clicks the given
		/// tank's row; the wait for the list needs a button with that Id, so the tank must be one
		/// the garage lists.
		/// </summary>
		static void OpenGarageAndShow(string tankId)
		{
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			// The portal appears some time after the menu click, so its GarageBtn is only clicked
			// once GaragePortal.Instance exists.
			Game.RunUntil(() => GaragePortal.Instance != null, 5, "the garage portal");
			Game.Player("click Lobby/UIRoot/GaragePortal(Clone)/GarageBtn");
			// Waits for the one wanted button as well as the Garage itself, because the row's
			// place below is read from Buttons.
			Game.RunUntil(() => Garage.Instance != null && Garage.Instance.Buttons.Exists(b => b.Id == tankId), 5, "the garage list");
			// The player clicks the tank's row, picked by its place in the list.
			int place = Garage.Instance.Buttons.Find(b => b.Id == tankId).transform.GetSiblingIndex() + 1;
			// Bracket indices in the path count from 1, hence the +1 above: a button at sibling
			// index 2 is clicked as "ScrollButtonPrefab(Clone)[3]".
			Game.Player("click Lobby/UIRoot/Garage(Clone)/ScrollRect/m_Content/ScrollButtonPrefab(Clone)[" + place + "]/Button");
		}

		[Fact]
		public void BuyingATankSpendsTheMoneyAndTheGarageHoldsIt()
		{
			// Removing 9002 makes the garage offer it for sale; 30000 coins less its 20000 price
			// leaves the 10000 awaited below.
			var account = Game.Relogin(a => { a.Level = 3; a.GMoney = 30000; a.Tanks.Remove("9002"); });
			OpenGarageAndShow("9002");
			Game.Player("click Lobby/UIRoot/Garage(Clone)/AssignButton/BuyBtn");
			// The buy button only opens a confirm box; its go button sends the purchase.
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
			// The client's owned flag and its money are awaited separately, as each has its own
			// condition.
			Game.RunUntil(() => LobbyData.AllTankInfo.Find(t => t.Id == "9002").Owned, 5, "the tank bought");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 10000, 5, "the money");

			Assert.Equal("10,000", Game.Text("Lobby/m_Info/TankCoin"));
			Assert.True(account.Tanks.ContainsKey("9002"));
			// Once owned, the assign area shows its normal button in place of the buy button.
			Assert.True(Engine.FindByPath("Lobby/UIRoot/Garage(Clone)/AssignButton/NormalBtn").activeSelf);
		}

		[Fact]
		public void ATankThePlayerCannotAffordShowsTheNoMoneyMessage()
		{
			// 1000 coins is below the 20000 shown on the lock label, so the lock button gives the
			// inf066 message rather than a purchase.
			Game.Relogin(a => { a.Level = 3; a.GMoney = 1000; a.Tanks.Remove("9002"); });
			OpenGarageAndShow("9002");
			Assert.Equal("20,000", Game.Text("Lobby/UIRoot/Garage(Clone)/AssignButton/LockLabel"));
			Game.Player("click Lobby/UIRoot/Garage(Clone)/AssignButton/LockBtn");
			Assert.Equal(Localization2.Localize("inf066"), Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
		}

		[Fact]
		public void TheGarageBuildsTheTankModelFromItsHullBundle()
		{
			// Makes 9001 the current tank, whose model the garage builds under TankModelManager.
			Game.Relogin(a => a.TankNo = "9001");
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			// The model object is named after the tank id; being on Layers.Tank is the sign that
			// it was set up, and the null-conditional covers the frames before it exists.
			Game.RunUntil(() => Engine.FindByPath("TankModelManager/9001")?.layer == Layers.Tank, 5, "the tank model");
			Assert.Contains(Engine.FindByPath("TankModelManager/9001").GetComponentsInChildren<TankParts>(), parts => parts.GetPart(global::Tank.Part.Turret) != null);
		}

		[Fact]
		public void DraggingInTheGarageTurnsTheCameraAroundTheTank()
		{
			Game.Relogin(a => { });
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			var orbit = Engine.FindByPath("UGuiCamOrbit");
			// The starting yaw is only read once the orbit object is active and reports
			// IsInitialized.
			Game.RunUntil(() => orbit.activeSelf && orbit.GetComponent<UGuiCamOrbit>().IsInitialized, 5, "the garage camera");
			float yaw = Camera.main.transform.eulerAngles.y;
			Game.Player("drag UGuiCamOrbit 10 0");
			// DeltaAngle takes the wrap at 360 into account: a turn from 355 to 8 degrees counts
			// as 13, not -347, and it must exceed 10.
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, Camera.main.transform.eulerAngles.y)) > 10f);
		}

		// The garage's upgrade page on the gun of a fresh tank 9001, with the player's coins and 100 gold.
		static GameServer.Account OpenGunUpgrade(int gmoney)
		{
			// Replacing the 9001 entry gives a tank with no part levels, and clearing
			// TankStrengthen means no upgrade is running when the page opens.
			var account = Game.Relogin(a => { a.Tanks["9001"] = new GameServer.Tank { Id = "9001" }; a.TankStrengthen = null; a.GMoney = gmoney; a.Cash = 100; });
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			// Only the portal is awaited; the Upgrade and Gun clicks follow at once.
			Game.RunUntil(() => GaragePortal.Instance != null, 5, "the garage portal");
			Game.Player("click Lobby/UIRoot/GaragePortal(Clone)/UpgradeBtn");
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/GunBtn");
			return account;
		}

		[Fact]
		public void AnUpgradeFinishedByCashRaisesThePartsLevel()
		{
			var account = OpenGunUpgrade(5000);
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/UpgradeByCoinBtn");
			// The coin upgrade costs 500, so 5000 drops to 4500, and a non-null TankStrengthen
			// shows the server now holds a running upgrade.
			Game.RunUntil(() => account.TankStrengthen != null && Client.Instance.SessionInfo.GMoney == 4500, 5, "the upgrade started");
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/UpgradingFinishBtn");
			// Finishing clears the running upgrade, after which the gun's stored level goes from 0
			// to 1.
			Game.RunUntil(() => account.TankStrengthen == null, 5, "the upgrade finished");
			Assert.Equal(1, account.Tanks["9001"].Levels[(int)TankComponent.Gun]);
		}

		// Coins short, the gold button pays the coin cost over the strengthen rate (500 / 100).
		[Fact]
		public void AnUpgradePaidInGoldWhenCoinsAreShortRaisesThePartsLevel()
		{
			var account = OpenGunUpgrade(100);
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/UpgradeByCashBtn");
			// With only 100 coins the gold button is used: 500 coins at a rate of 100 costs 5
			// gold, so Cash goes from 100 to 95.
			Game.RunUntil(() => account.TankStrengthen != null && Client.Instance.SessionInfo.Cash == 95, 5, "the upgrade started");
			Game.Player("click Lobby/UIRoot/Upgrade(Clone)/UpgradingFinishBtn");
			// The label reads Lv.2 after the same single upgrade for which the test above finds a
			// stored level of 1.
			Game.RunUntil(() => Game.Text("Lobby/UIRoot/Upgrade(Clone)/GunLevel") == "Lv.2", 5, "the new level");
		}

		// A sub-weapon upgrade takes its GrowTime; once its time is up the list offers the next level's upgrade (GrowCost's 1600).
		[Fact]
		public void ASubWeaponUpgradeThatTookItsTimeOffersTheNextLevel()
		{
			// Sub-weapon 40001 at level 0 with none being upgraded; level 6 and 5000 coins let the
			// first upgrade, costing 800, start.
			var account = Game.Relogin(a => { a.Level = 6; a.GMoney = 5000; a.Gun2 = new() { { "40001", 0 } }; a.Gun2Strengthen = null; });
			Game.Player("click Lobby/m_MainMenu/GaragaBtn");
			Game.Player("click Lobby/UIRoot/GaragePortal(Clone)/SubWeaponBtn");
			// The first item's action button group, which holds the upgrade and finish buttons
			// used below.
			const string Mortar = "Lobby/UIRoot/SubWeaponUI(Clone)/m_ClipHelpper/DragPanel/m_Content/Item : 0/m_ActionButton/";
			Game.RunUntil(() => Game.Text(Mortar + "m_UpgradeBtnText") == "800", 5, "the upgrade's cost");
			Game.Player("click " + Mortar + "m_UpgradeBtn");
			Game.RunUntil(() => Engine.FindByPath(Mortar + "m_FinishBtn").activeSelf, 5, "the upgrade running");
			// Moving the server record's finish time to now ends the upgrade without waiting its
			// GrowTime.
			account.Gun2Strengthen.Finish = DateTime.Now;
			// A longer 20 second wait, until the server record is cleared and the list offers the
			// upgrade button again.
			Game.RunUntil(() => account.Gun2Strengthen == null && Engine.FindByPath(Mortar + "m_UpgradeBtn").activeSelf, 20, "the next level offered");
			Assert.Equal("1600", Game.Text(Mortar + "m_UpgradeBtnText"));
			// The server's level went from 0 to 1, and the button now shows level 1's cost of
			// 1600.
			Assert.Equal(1, account.Gun2["40001"]);
		}

		// Scout's two skins show in the garage; the second, bought, is the tank's.
		[Fact]
		public void ASkinBoughtInTheGarageIsOwned()
		{
			// Skin 7002 is removed so the garage sells it; 100 gold less its price leaves the 50
			// awaited below.
			var account = Game.Relogin(a => { a.Level = 3; a.Cash = 100; a.Tanks["9001"] = new GameServer.Tank { Id = "9001" }; a.Decorations.Remove("7002"); });
			OpenGarageAndShow("9001");
			const string skins = "Lobby/UIRoot/Garage(Clone)/SkinManager/";
			Assert.Equal(Localization2.Localize("7001"), Game.Text(skins + "SkinButton0/SkinNameLabel"));
			// The second skin is picked first so the buy button acts on it.
			Game.Player("click " + skins + "SkinButton1/NormalBtn");
			Game.Player("click " + skins + "SkinButton1/BuyBtn");
			// TextsTests.RawKeys must come back empty while the confirm box is up.
			Assert.Empty(TextsTests.RawKeys());
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
			Game.RunUntil(() => account.Decorations.Contains("7002") && Client.Instance.SessionInfo.Cash == 50, 5, "the skin bought");
		}

		[Fact]
		public void RepairingBeforeBattleSpendsTankCoinsAndRestoresTheTank()
		{
			// Half durability and 5000 coins; the repair to 100 costs 1000, leaving 4000.
			var account = Game.Relogin(a => { a.Tanks["9001"].Durability = 50; a.GMoney = 5000; });
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			// The null-conditional and == true cover the frames before the preparation panel
			// exists.
			Game.RunUntil(() => Engine.FindByPath("Lobby/UIRoot/BattlePrepare(Clone)/RepairBtn")?.activeSelf == true, 5, "the repair button");
			Game.Player("click Lobby/UIRoot/BattlePrepare(Clone)/RepairBtn");
			Game.RunUntil(() => account.Tanks["9001"].Durability == 100, 5, "the repair");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 4000, 5, "the money");
			// Once the tank is whole, the repair button hides.
			Assert.False(Engine.FindByPath("Lobby/UIRoot/BattlePrepare(Clone)/RepairBtn").activeSelf);
		}

		// The account's drivers, new from the recruit, with their serials in the order given.
		internal static string[] GiveDrivers(GameServer.Account account, params string[] itemIds)
		{
			// Every tank's crew is cleared as well, so no tank keeps the serial of a driver
			// removed here.
			account.Drivers.Clear();
			foreach (var tank in account.Tanks.Values) tank.Drivers.Clear();
			return Array.ConvertAll(itemIds, id =>
			{
				// Serials come from the account's counter, taken and then raised: with NextSerial
				// at 7, ids "8001" and "8002" get "7" and "8". A repeated item id still gets its
				// own serial and driver, and no ids leave the account with no drivers.
				var driver = new GameServer.Driver { Serial = (account.NextSerial++).ToString(), ItemId = id };
				account.Drivers[driver.Serial] = driver;
				return driver.Serial;
			});
		}

		/// <summary>
		/// Opens the driver list from the garage portal; the wait needs at least one driver in
		/// LobbyData, so callers give the account one first.
		/// </summary>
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
			// The driver 8002 sells for 500, taking 1000 coins to the 1500 awaited below.
			var account = Game.Relogin(a => { serials = GiveDrivers(a, "8002"); a.GMoney = 1000; });
			OpenDriverList();
			Assert.Equal("LV.1", Game.Text("Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_Level"));
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			// Before the dismiss button is pressed, its confirm box is present but hidden by a
			// zero alpha.
			Assert.Equal(0f, Engine.FindByPath("Lobby/UITop/DriverListDetailUI(Clone)/m_DismissCheck").GetComponent<CanvasGroup>().alpha);
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_DismissBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_DismissCheck/m_ConfirmBtn");
			Game.RunUntil(() => LobbyData.AllDrivers.Count == 0, 5, "the driver sold");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 1500, 5, "the price paid");
			Assert.Empty(account.Drivers);
		}

		// The dismiss tab sells a chosen driver after the driver's detail page was opened and closed: the closed page stays as it
		// is, and the tab, its sale done, has none chosen.
		[Fact]
		public void TheDismissTabSellsADriverAfterItsDetailPageWasClosed()
		{
			// Two drivers, so one is left after the sale and the list stays open.
			Game.Relogin(a => GiveDrivers(a, "8002", "8001"));
			OpenDriverList();
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			// Escape closes the detail page opened just before, before the dismiss tab is used.
			Game.Player("press Escape");
			Game.Player("click Lobby/UITop/DriverPortal(Clone)/DismissBtn");
			const string Manager = "Lobby/UIRoot/DriverManagerUI(Clone)/";
			// Picks the first cell of the first row in the dismiss tab.
			Game.Player("click " + Manager + "m_Scroll/DragPanel/m_Content/Item : 0/Cell0/m_ClickBtn");
			Game.Player("click " + Manager + "m_ActionButton");
			Game.Player("click " + Manager + "m_DismissCheck/m_ConfirmBtn");
			Game.RunUntil(() => LobbyData.AllDrivers.Count == 1, 5, "the driver sold");
			// The title formats drv068 with the number chosen, which must drop to 0 after the
			// sale.
			Game.RunUntil(() => Game.Text(Manager + "m_Title") == string.Format(Localization2.Localize("drv068"), 0), 5, "the tab's choice emptied");
		}

		[Fact]
		public void ALockedDriverCannotBeSold()
		{
			string[] serials = null;
			var account = Game.Relogin(a => serials = GiveDrivers(a, "8001"));
			OpenDriverList();
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			// Locking is checked on the client's driver, then on the server's record, then by the
			// dismiss button no longer being interactable.
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_LockBtn");
			Game.RunUntil(() => LobbyData.AllDrivers[0].IsLock, 5, "the lock");
			Assert.True(account.Drivers[serials[0]].Locked);
			Assert.False(Engine.FindByPath("Lobby/UITop/DriverListDetailUI(Clone)/m_DismissBtn").GetComponent<Button>().interactable);
		}

		[Fact]
		public void DriverScoreSpentOnADriverRaisesItsLevel()
		{
			string[] serials = null;
			// 150 driver score to spend, of which 120 is typed into the slider, leaving 30.
			var account = Game.Relogin(a => { serials = GiveDrivers(a, "8001"); a.DriverScore = 150; });
			OpenDriverList();
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_UpgradeBtn");
			// The most that can be spent is the whole score the player holds.
			Assert.Equal("150", Game.Text("Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_MaxScore"));
			Game.Player("type Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_Slider 120");
			Game.Player("click Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_ConfirmBtn");
			Game.RunUntil(() => LobbyData.AllDrivers[0].Level == 1, 5, "the level up");
			Game.RunUntil(() => Client.Instance.SessionInfo.DriverScore == 30, 5, "the score spent");
			// All 120 points land as the driver's experience on the server.
			Assert.Equal(120, account.Drivers[serials[0]].Exp);
		}

		// A level gained, the level-up's bar fills the old level and ends on the exp into the new one: 120 is 20 of level 2's 200.
		[Fact]
		public void TheLevelUpsBarEndsOnTheExpIntoTheNewLevel()
		{
			Game.Relogin(a => { GiveDrivers(a, "8001"); a.DriverScore = 150; });
			OpenDriverList();
			Game.Player("click Lobby/UIRoot/DriverListUI(Clone)/m_Detail/m_DetailBtn");
			Game.Player("click Lobby/UITop/DriverListDetailUI(Clone)/m_UpgradeBtn");
			Game.Player("type Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_Slider 120");
			Game.Player("click Lobby/UIRoot/DriverScoreUpgradeUI(Clone)/m_ConfirmBtn");
			// With 120 experience ending 20 into the new level, the first level took the other
			// 100; the count is wrapped in a colour tag, and the wait is 10 seconds.
			Game.RunUntil(() => Game.Text("Lobby/UITop/DriverLevelUpUI(Clone)/m_Exp") == "<color=#00ceff>20</color>/200", 10, "the exp into the new level");
		}

		// Two recruits in a row, each with a recruit point: each shows its new driver until the view's close button ends the recruit.
		[Fact]
		public void ARecruitWithARecruitPointAddsADriver()
		{
			// Recruit points for the x1 recruit, and no drivers, so the count of drivers equals
			// the recruits made so far.
			var account = Game.Relogin(a => { a.Recruitment = 22; a.Drivers.Clear(); });
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			const string view = "RecruitFlowMgrUGUI(Clone)/m_DriverDetailContainer/RecruitDriverView(Clone)";
			for (int recruits = 1; recruits <= 2; recruits++)
			{
				Game.Player("click Lobby/UIRoot/RecruitMenuUGUI(Clone)/m_RecruitBtn_x1");
				Game.Player("click Lobby/UIRoot/RecruitCheckDialogUGUI(Clone)/m_SubmitBtn");
				// Each pass waits for the server to hold as many drivers as recruits done, 1 then
				// 2.
				Game.RunUntil(() => account.Drivers.Count == recruits, 5, "the recruit");
				// The player drags the unlock bar to its end and lets go, then skips the airship's flight to the new driver.
				Game.Player("drag RecruitFlowMgrUGUI(Clone)/m_Slider 1000 0");
				Game.RunUntil(() => Engine.FindByPath("RecruitFlowMgrUGUI(Clone)/m_SkipBtn").activeSelf, 5, "the airship");
				Game.Player("click RecruitFlowMgrUGUI(Clone)/m_SkipBtn");
				// The null-conditional covers the frames before the driver view exists.
				Game.RunUntil(() => Engine.FindByPath(view)?.GetComponent<Canvas>().enabled == true, 5, "the new driver");
				// The view must name the driver the server added last, by its localized item id.
				Assert.Equal(Localization2.Localize(account.Drivers.Values.Last().ItemId), Game.Text(view + "/m_NameText"));
				Game.Player("click " + view + "/CloseBtn");
				// Each pass waits until the recruit flow's canvas is off, so the next pass starts
				// from the recruit menu.
				Game.RunUntil(() => !Engine.FindByPath("RecruitFlowMgrUGUI(Clone)/m_UICanvas").GetComponent<Canvas>().enabled, 5, "the recruit's end");
			}
			Assert.Equal(2, Client.Instance.SessionInfo.Recruitment);
		}

		// A recruit costs what its check dialog shows: ten elite ones (990 gold) are refused to a player with less; Escape then closes
		// the menu, and reopened, one normal recruit takes its 2,000 tank coins.
		[Fact]
		public void ARecruitCostsWhatItsDialogShowsAndTooLittleGoldIsRefused()
		{
			const string check = "Lobby/UIRoot/RecruitCheckDialogUGUI(Clone)/";
			// 450 gold is below the 990 that ten elite recruits cost, while 5000 coins cover one
			// normal recruit at 2000.
			var account = Game.Relogin(a => { a.Level = 10; a.Cash = 450; a.GMoney = 5000; a.Drivers.Clear(); });
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			Game.Player("click Lobby/UIRoot/RecruitMenuUGUI(Clone)/m_EliteBtn_x10");
			Assert.Equal("990", Game.Text(check + "CostText"));
			Game.Player("click " + check + "m_SubmitBtn");
			Game.RunUntil(() => Game.Alerted(Localization2.Localize("10023")), 5, "the refusal");
			Assert.Empty(account.Drivers);
			// The refused recruit adds no driver and leaves the gold as it was.
			Assert.Equal(450, account.Cash);

			Game.Player("press Escape");
			// Escape disables the menu's canvas, so the main menu button opens it again.
			Assert.False(Engine.FindByPath("Lobby/UIRoot/RecruitMenuUGUI(Clone)").GetComponent<Canvas>().enabled);
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			Game.Player("click Lobby/UIRoot/RecruitMenuUGUI(Clone)/m_NormalBtn_x1");
			Assert.Equal("2000", Game.Text(check + "CostText"));
			Game.Player("click " + check + "m_SubmitBtn");
			Game.RunUntil(() => account.Drivers.Count == 1, 5, "the recruit");
			// 5000 coins less the 2000 shown in the dialog leaves 3000.
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == 3000, 5, "the money");
		}

		// A full driver list offers more space: bought, Driver2's success text shows and the wait closes.
		[Fact]
		public void DriverSpaceBoughtWhenTheListIsFullShowsItsSuccess()
		{
			// A space of 1 with one driver already makes the list full, so a recruit brings up the
			// offer of more space.
			var account = Game.Relogin(a => { a.Level = 10; a.Cash = 100; a.DriverSpace = 1; GiveDrivers(a, "8001"); });
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			Game.Player("click Lobby/UIRoot/RecruitMenuUGUI(Clone)/m_NormalBtn_x1");
			Game.Player("click Lobby/UIRoot/RecruitCheckDialogUGUI(Clone)/m_SubmitBtn");
			// The offer's box is awaited by its cancel button being active in the hierarchy.
			Game.RunUntil(() => Engine.FindByPath("Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn")?.activeInHierarchy == true, 5, "the full list's offer");
			Assert.Empty(TextsTests.RawKeys());
			// Here the box's cancel button is the one that buys the space.
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn");
			// The space goes from 1 to 6, and the lobby's first alert message shows the drv053
			// text.
			Game.RunUntil(() => account.DriverSpace == 6 && Engine.FindByPath("LobbyAlert/Message0/Label").GetComponent<dfLabel>().Text == Localization2.GetLang("drv053"), 5, "the space bought");
			Assert.False(Ixvirex.Tank.UI.V3.ProcessUI.IsEnable);
			Assert.Empty(TextsTests.RawKeys());
		}

		/// <summary>
		/// Path of the battle preparation panel, shared by the tests below.
		/// </summary>
		const string Prepare = "Lobby/UIRoot/BattlePrepare(Clone)/";

		static void OpenBattlePrepare()
		{
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			// Waits for the panel's current tank as well, since the buttons clicked next act on
			// it.
			Game.RunUntil(() => BattlePrepare.Instance != null && BattlePrepare.Instance.CurrentTank != null, 5, "battle preparation");
		}

		// Battle pressed and the panel left at once, before the driver check's answer: back on the panel, Battle takes the press
		// again (the several-players mode's window opens).
		[Fact]
		public void BattlePressedBeforeLeavingThePanelTakesAPressOnReturn()
		{
			Game.Relogin(a => a.Level = 10);
			// Each poll clicks the several-players card again, lets 40 frames run and checks that
			// the panel is fully shown.
			Func<bool> open = () => { Game.Player("click SingleModeUI/Button_MutliMode"); Game.Frames(40); return BattlePrepare.Instance?.RootCanvasGroup.alpha == 1; };
			Game.RunUntil(open, 20, "battle preparation");
			UnityPlayer.Execute("click " + Prepare + "BattleBtn");
			// Home is pressed straight after Battle, before the driver check answers; after 60
			// frames the panel must be hidden.
			Game.Player("click Lobby/m_Info/HomeBtn");
			Game.Frames(60);
			Assert.Equal(0f, BattlePrepare.Instance.RootCanvasGroup.alpha);
			Game.RunUntil(open, 20, "battle preparation again");
			// On the returning panel Battle must react again, opening the several-players window.
			Game.Player("click " + Prepare + "BattleBtn");
			Game.RunUntil(() => MultiModeUI.Instance != null && MultiModeUI.Instance.IsOpen, 5, "the multi mode window");
		}

		[Fact]
		public void ADriverEquippedBeforeBattleMansTheTank()
		{
			// Two drivers on offer, none on any tank.
			var account = Game.Relogin(a => GiveDrivers(a, "8001", "8002"));
			OpenBattlePrepare();
			Game.Player("click " + Prepare + "DriverBtn0/DriverBtn");
			const string select = "Lobby/UITop/SelectTankDriversUI(Clone)/";
			Game.RunUntil(() => Ixvirex.Tank.UI.V3.SelectTankDriversUI.Instance.GetCurrentDetailDriver() != null, 5, "the driver list");
			// Records which driver the detail shows, as that is the one the equip button fits.
			string shown = Ixvirex.Tank.UI.V3.SelectTankDriversUI.Instance.GetCurrentDetailDriver().SerialId;
			Game.Player("click " + select + "m_SelectDriverDetail/m_EquipBtn");
			Game.Player("click " + select + "m_CloseBtn");
			Game.RunUntil(() => account.Tanks["9001"].Drivers.Count == 1, 5, "the crew saved");
			// The tank's crew on the server holds exactly that driver's serial.
			Assert.Equal(shown, account.Tanks["9001"].Drivers[0]);
		}

		[Fact]
		public void TheDriverListShowsARowOfFourPerOwnedDrivers()
		{
			// Five drivers at four per row need two rows, and the second holds one driver, so only
			// Cell0 of Item : 1 is active.
			Game.Relogin(a => GiveDrivers(a, "8001", "8002", "8001", "8002", "8001"));
			OpenDriverList();
			const string rows = "Lobby/UIRoot/DriverListUI(Clone)/m_Scroll/DragPanel/m_Content";
			Assert.Equal(2, Engine.FindByPath(rows).transform.childCount);
			Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => Engine.FindByPath(rows + "/Item : 1/Cell" + i).activeSelf));
		}

		// A sub-weapon bought on the selector is fitted at once (the lobby tutorial fits one with the equip button).
		[Fact]
		public void ASubWeaponBoughtBeforeBattleIsFittedAndSaved()
		{
			// 40001 is owned and fitted in the first of three slots, with "0" in the empty ones.
			var account = Game.Relogin(a => { a.GMoney = 5000; a.Gun2 = new() { { "40001", 0 } }; a.Gun2Designate = new[] { "40001", "0", "0" }; });
			OpenBattlePrepare();
			Game.Player("click " + Prepare + "SubWeaponBtn0/SubWeaponBtn");
			const string selector = "Lobby/UITop/SubWeaponSelectorUI(Clone)/";
			// The selector's entries are named by sub-weapon id; 40006's is awaited before
			// clicking it.
			Game.RunUntil(() => Engine.FindByPath(selector + "m_ScrollContainer/40006") != null, 5, "the sub-weapons");
			Game.Player("click " + selector + "m_ScrollContainer/40006/m_FrameBtn");
			Game.Player("click " + selector + "m_BuySubWeaponButton");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
			// The unequip button showing means the bought 40006 is already fitted.
			Game.RunUntil(() => Engine.FindByPath(selector + "m_UnEquipSubWeaponButton").activeSelf, 5, "40006 fitted");
			Game.Player("click " + selector + "m_CloseBtn");
			Game.RunUntil(() => account.Gun2Designate.Contains("40006"), 5, "the sub-weapons saved");
			// The client also lists 40006 among its recent sub-weapons.
			Assert.Contains("40006", Client.Instance.SessionInfo.RecentGun2Id);
		}

		[Fact]
		public void ADecalBoughtBeforeBattleIsPutOnTheTank()
		{
			// Decal 6001 is removed for sale and the tank wears none ("0"); it costs 2000, so 5000
			// becomes 3000.
			var account = Game.Relogin(a => { a.Level = 3; a.GMoney = 5000; a.Decorations.Remove("6001"); a.Tanks["9001"].Decal = "0"; });
			OpenBattlePrepare();
			Game.Player("click " + Prepare + "DecalBtn");
			Game.RunUntil(() => DecalPaint.Instance != null && DecalPaint.Instance.Buttons.Exists(b => b.Id == "6001"), 5, "the decals");
			// Same 1-based place as in the garage list: sibling index plus one.
			int place = DecalPaint.Instance.Buttons.Find(b => b.Id == "6001").transform.GetSiblingIndex() + 1;
			Game.Player("click Lobby/UITop/DecalPaint(Clone)/ScrollRect/m_Content/ScrollButtonPrefab(Clone)[" + place + "]/Button");
			const string assign = "Lobby/UITop/DecalPaint(Clone)/DecorationAssignButton/";
			Game.Player("click " + assign + "BuyBtn");
			Game.RunUntil(() => Engine.FindByPath(assign + "NormalBtn").activeSelf, 5, "the decal bought");
			// The countdown for the bought decal shows the inf050 text.
			Assert.Equal(Localization2.Localize("inf050"), Game.Text("Lobby/UITop/DecalPaint(Clone)/ExpireCountdown"));
			Game.Player("click " + assign + "NormalBtn");
			// The normal button puts the decal on, which the server stores on tank 9001.
			Game.RunUntil(() => account.Tanks["9001"].Decal == "6001", 5, "the decal put on");
			Assert.Equal(3000, Client.Instance.SessionInfo.GMoney);
		}
	}
}
