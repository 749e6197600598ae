using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The screens that live only through the start's scene table: the flag selector, new mail, the top bar's reward
	// panels, the coupon, the login's server list and the options' move mode.
	public class SceneTableTests
	{
		const string Selector = "Lobby/UITop/U_NationSelector(Clone)/";
		const string Profile = "Lobby/UITop/U_CreateProfileUI(Clone)/";

		// The flag button opens the selector; a region lists its nations and the nation picked is the flag the profile saves.
		[Fact]
		public void TheFlagSelectorListsARegionsNationsAndThePickIsTheSavedFlag()
		{
			var account = HomeTests.OpenRename(a => a.Cash = 100);
			Game.Player("click " + Profile + "SelectFlagButton");
			Game.Player("click " + Selector + "RegionPanel/EUROPE");
			var nations = Engine.FindByPath(Selector + "NationPanel").GetComponentsInChildren<U_NationButton>().Select(b => b.FlagText.text);
			Assert.Equal(new[] { "Germany", "France", "United Kingdom", "Russia" }, nations);

			Game.Player("click " + Selector + "NationPanel/NationScrollPanel/m_Content/NationButtonPrefab(Clone)");
			Game.Player("click " + Selector + "ConfirmButton");
			Assert.Equal("DE.png", U_CreateProfileUI.Instance.Flag.sprite.name);
			Game.Player("click " + Profile + "RandomNameButton");
			Game.Player("click " + Profile + "ChangeNameBtn");
			Game.RunUntil(() => account.Flag == "DE", 5, "the flag saved");
		}

		// The mailbox's New mail button opens the mail form; its close button closes it.
		[Fact]
		public void NewMailOpensTheMailFormAndItsCloseButtonClosesIt()
		{
			Game.EnterLobby();
			Game.Player("click Lobby/CommunityBtn");
			Game.Player("click Lobby/UITop/CommunityUI(Clone)/m_Mailbox/m_NewMailBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.SEND_MAIL));
			Game.Player("click Lobby/UITop/SendMailUI(Clone)/m_CloseBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.SEND_MAIL));
		}

		// Until its first purchase, once the petty gift pack is off sale, the account is offered the first-purchase gift boxes (giftpack_info): the top bar's button
		// opens them, their close button closes them, and a gift box paid for adds its gold and closes them.
		[Fact]
		public void TheFirstPurchaseGiftBoxesAreOfferedAndPaidForFromTheTopBar()
		{
			var account = Game.Relogin(a => { a.Paid = false; a.PettyGiftEnd = System.DateTime.Now; });
			Assert.True(Engine.FindByPath("Lobby/m_Info/NewbieGiftpackBtn").activeSelf);
			Game.Player("click Lobby/m_Info/NewbieGiftpackBtn");
			Assert.True(FirstStoreRewardUI.IsShow);
			Game.Player("click Lobby/UITop/FirstStoreRewardUI(Clone)/m_CloseBtn");
			Assert.False(FirstStoreRewardUI.IsShow);

			int cash = account.Cash;
			Game.Player("click Lobby/m_Info/NewbieGiftpackBtn");
			Game.RunUntil(() => Ixvirex.Tank.UI.V3.IapDatabase.HasData, 5, "the offers");
			AndroidBilling.PayNextPurchaseForTest();
			Game.Player("click Lobby/UITop/FirstStoreRewardUI(Clone)/m_RewardBtn1");
			Game.RunUntil(() => !FirstStoreRewardUI.IsShow, 5, "the gift box paid");
			Assert.Equal(cash + 60, account.Cash);
			Assert.False(Engine.FindByPath("Lobby/m_Info/NewbieGiftpackBtn").activeSelf);
		}

		// The top bar's Level reward button (a reward reached is taken and shown) and the shop's coupon tip (shown for the coupon
		// the server's lobby prompt sends) open their panels; ShopTests opens the petty gift's.
		[Fact]
		public void TheRewardOfferAndCouponButtonsOpenTheirPanels()
		{
			var account = Game.Relogin(a => { a.Level = 5; a.GMoney = 0; a.Coupon = new GameServer.Coupon { Content = "cpn001", Tip = "cpn003", Coin = 200, Gold = 20, AutoShow = false }; });
			Game.Player("click Lobby/m_Info/LevelRewardBtn");
			Assert.True(UIPanelManager.CheckUIExist(UIEnum.UI.NEWBIE_LEVEL_REWARD));
			Assert.Equal("LV.2", Game.Text("Lobby/UITop/NewbieLevelRewardUI(Clone)/m_LevelText"));
			Game.Player("click Lobby/UITop/NewbieLevelRewardUI(Clone)/m_GetBtn");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.REWARDUI), 5, "the reward shown");
			Assert.Equal(400, account.GMoney);
			Game.RunUntil(() => Game.Text("Lobby/UITop/NewbieLevelRewardUI(Clone)/m_LevelText") == "LV.5", 5, "the next reward");
			Game.Player("press Escape");
			Game.Player("click Lobby/UITop/NewbieLevelRewardUI(Clone)/m_CloseBtn");

			account.Coupon = null;
			Game.Player("click Lobby/m_MainMenu/BuyBtn");
			Assert.True(Engine.FindByPath("Lobby/UITop/IapUI_uGui(Clone)/m_IapCouponTip/m_UIPanel").activeInHierarchy);
			Assert.Equal("Your special offer ends in", Game.Text("Lobby/UITop/IapUI_uGui(Clone)/m_IapCouponTip/m_ContentText"));
			Game.Player("click Lobby/UITop/IapUI_uGui(Clone)/m_IapCouponTip/m_Button");
			Assert.Equal("20 gold and 200 coins for half the price", Game.Text("Lobby/UITop/CouponUGUI(Clone)/m_ContextText"));
			Assert.Equal("Buy", Game.Text("Lobby/UITop/CouponUGUI(Clone)/m_RightBtnText"));
		}

		// A level gained since the last lobby opens the list of what it unlocked; its close button closes it.
		[Fact]
		public void ALevelGainedOpensWhatItUnlockedUntilClosed()
		{
			// From level 1, past the lobby tutorial (whose later parts would come first).
			Game.Relogin(a => { a.Level = 1; a.TeachStep = -2; }).Level = 5;
			Game.Load("NewLoad");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.NEW_ANNOUNCE), 40, "the lobby");
			Game.Player("press Escape");
			Game.Frames(30);
			// The news page, where one is shown at once, comes before the unlock list.
			if (UIPanelManager.CheckPopItemIsLast(UIEnum.UI.ANNOUNCE))
				Game.Player("press Escape");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.CONTENT_UNLOCK), 5, "the unlock list");
			Assert.NotEmpty(Ixvirex.Tank.UI.V3.ContentUnlockUI.Instance.GetComponentsInChildren<Ixvirex.Tank.UI.V3.UnlockItem>());
			Game.Player("click Lobby/UITop/ContentUnlockUI(Clone)/m_CloseBtn");
			Assert.False(UIPanelManager.CheckUIExist(UIEnum.UI.CONTENT_UNLOCK));
		}

		// At the login the server list names the regular account played last on this machine, with its level and nickname
		// (last_play_userid); the list's pick is the URL the login connects to.
		[Fact]
		public void AServerPickedAtTheLoginIsTheOneItLogsInTo()
		{
			Game.LogIn("veteran", "veteran");
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			Game.Player("click Lobby/UITop/LobbyOptionUI(Clone)/m_LogoutBtn");
			Game.RunUntil(() => Application.loadedLevelName == "NewLogin", 10, "the login");
			Game.Frames(10);
			try
			{
				Game.Player("click SwitchServer/SwitchServerBtn");
				Game.RunUntil(() => Engine.FindByPath("SwitchServer/ServerListPanel/RU/AccountInfo")?.activeSelf == true && Game.Text("SwitchServer/ServerListPanel/TW/AccountInfo")?.Length > 0, 10, "the servers");
				Assert.Contains("Veteran", Game.Text("SwitchServer/ServerListPanel/TW/AccountInfo"));
				Assert.Empty(TextsTests.RawKeys());
				Game.Player("click SwitchServer/ServerListPanel/RU/Btn");
				Game.Player("click Login/m_SelfPanel/CheckBoxUI(Clone)/m_GotoBtn");
				Assert.Equal("http://ru501.tank-server.example/tank/server.inc.php", SwitchServer.LINK);
				Game.Player("click Login/m_LoginPanel/m_TrialLoginBtn");
				Game.RunUntil(() => Application.loadedLevelName == "NewLobby", 20, "the lobby");
			}
			finally
			{
				SwitchServer.LINK = "http://www.tank-server.example/tank/server.inc.php";
				Game.NextStartAsTrial();
			}
		}

		// Realistic turns Simple off (one group) and is the move mode saved; Simple again is saved back.
		[Fact]
		public void TheRealisticMoveModeIsSaved()
		{
			Game.EnterLobby();
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			Game.Player("click Lobby/UITop/LobbyOptionUI(Clone)/m_RealisticToggle");
			Assert.False(Engine.FindByPath("Lobby/UITop/LobbyOptionUI(Clone)/m_SimpleToggle").GetComponent<ToggleEx>().isOn);
			Assert.Equal(0, PlayerPrefs.GetInt("SimpleMoveMode"));
			Game.Player("click Lobby/UITop/LobbyOptionUI(Clone)/m_SimpleToggle");
			Assert.Equal(1, PlayerPrefs.GetInt("SimpleMoveMode"));
		}
	}
}
