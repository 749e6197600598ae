using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using V3 = Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tests
{
	// Shop / IAP, magnet top-ups, VIP, inbox (the missions in TabsAndListsTests), against the server
	// stand-in and the Android host stand-in, whose billing answers unpaid unless the test pays.
	public class ShopTests
	{
		const string Shop = "Lobby/UITop/IapUI_uGui(Clone)/";

		static GameServer.Account Account => Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);

		// The player opens the shop, takes the first payment method and buys its second offer (330 gold and a repair kit), paid;
		// the repair kit waits in the inbox.
		[Fact]
		public void PaidPurchaseAddsTheGoldAndShowsTheSuccessMessage()
		{
			Game.Relogin(a => a.Inbox.Clear());
			int cash = Account.Cash;
			AndroidBilling.PayNextPurchaseForTest();
			Game.Player("click Lobby/m_MainMenu/BuyBtn");
			Game.RunUntil(() => V3.IapDatabase.HasData, 5, "the offers");
			Game.Player("click " + Shop + "m_IapSelector/m_PaymentOption/m_ScrollRect/m_Content/m_ItemPrefab(Clone)/m_Button");
			const string Offer = Shop + "m_IapMenu/m_Content/m_ScrollRect/m_Content/m_ItemPrefab(Clone)[2]/";
			// Its bonus (its InboxTable row) shows its icon.
			Game.RunUntil(() => Engine.FindByPath(Offer + "item_repair")?.GetComponent<RawImage>().texture != null, 5, "the bonus icon");
			Game.Player("click " + Offer + "m_BuyBtn");
			Game.RunUntil(() => Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.GetLang("iap108"), 5, "the success message");
			Game.RunUntil(() => Client.Instance.SessionInfo.Cash == cash + 330, 5, "the gold");
			Game.Player("press Escape");
			Game.Player("press Escape");
			Game.Player("click Lobby/m_Info/RewardBtn");
			const string Row = "Lobby/UITop/InboxUI(Clone)/m_InboxUI/m_ClipHelpper/DragPanel/m_Content/Item : 0";
			Game.RunUntil(() => Game.Text(Row + "/m_Description") == "x 1", 5, "the bonus in the inbox");
		}

		// Until its first purchase, for a day from its start, the account is offered the petty gift pack (giftpack_info, coin_giftpack):
		// the top bar's button counts down and opens it; bought unpaid, it stays on sale; paid, it is gone.
		[Fact]
		public void ThePettyGiftPackIsOfferedUntilItIsBought()
		{
			var account = Game.Relogin(a => { a.Paid = false; a.PettyGiftEnd = DateTime.Now.AddHours(2); });
			const string Gift = "Lobby/UITop/NewbiePettyGiftUI(Clone)/";
			Game.RunUntil(() => Game.Text("Lobby/m_Info/PettyGiftpackCountdown")?.StartsWith("1h: 59m") == true, 5, "the petty gift's countdown");
			Game.Player("click Lobby/m_Info/PettyGiftpackBtn");
			Assert.True(V3.NewbiePettyGiftUI.isOpen);
			Game.RunUntil(() => V3.IapDatabase.HasData, 5, "the offers");
			int cash = account.Cash;
			Game.Player("click " + Gift + "m_BuyBtn");
			Game.RunUntil(() => Game.Text("Lobby/UITop/ProcessUI(Clone)/m_Message") == Localization2.GetLang("iap107"), 5, "the purchase");
			Game.Frames(30);
			Assert.False(account.Paid);
			Assert.True(V3.NewbiePettyGiftUI.isOpen);

			Game.Player("click " + Gift + "m_CloseBtn");
			Game.Player("click Lobby/m_Info/PettyGiftpackBtn");
			AndroidBilling.PayNextPurchaseForTest();
			Game.Player("click " + Gift + "m_BuyBtn");
			Game.RunUntil(() => !V3.NewbiePettyGiftUI.isOpen, 5, "the petty gift paid");
			Assert.Equal(cash + 60, account.Cash);
			Assert.Equal(0f, Engine.FindByPath("Lobby/m_Info/PettyGiftpackBtn").GetComponent<CanvasGroup>().alpha);
		}

		// The player's magnets are short (as the session says); the player refills them from the top bar, which costs cash.
		[Fact]
		public void MagnetRefillPaysCashAndFillsTheMagnets()
		{
			Game.Relogin(a => { a.Cash = 100; a.Rob = 0; });
			int cash = Account.Cash;
			Game.Player("click Lobby/m_Info/MagnetPlusBtn");
			Game.RunUntil(() => V3.SupplementUI.Instance.transform.Find("m_BuyBtn").gameObject.activeSelf, 5, "the refill price");
			Game.Player("click Lobby/UITop/SupplementUI(Clone)/m_BuyBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.Rob == Account.RobMax, 5, "the magnets");
			Assert.Equal(cash - 10, Account.Cash);
		}

		// Refused purchases change nothing: the war's fuel, its gold spent elsewhere since the fill-up was offered, shows the server's
		// reason (war106); the magnets' renewal without the gold opens the store instead; there the web page's purchase left unpaid
		// shows the failure (iap109).
		[Fact]
		public void RefusedPurchasesShowWhyAndChangeNothing()
		{
			var account = LootTacticsTests.EnterTactics(a => { a.Fuel = 0; a.GMoney = 1000; });
			Game.Player("click TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_MagnetButton");
			Game.Frames(30);
			Game.Player("click TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_ChargeButton");
			Game.Frames(30);
			account.GMoney = 0;
			Game.Player("click TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_ConfirmWindowPanel/m_ConfirmButton");
			Game.RunUntil(() => Game.Text("TacticsCanvas/MainMenu/m_ChargeMagnetPanel/m_LoadingPanelText") == string.Format(Localization2.instance.Get("war106"), "Not enough money."), 10, "the fuel refusal");
			Assert.Equal("0/10", Game.Text("TacticsCanvas/MainMenu/m_MenuFunctionPanel/m_FuelCountText"));

			Game.Relogin(a => { a.Rob = 2; a.Cash = 5; });
			Game.Player("click Lobby/m_Info/MagnetPlusBtn");
			Game.RunUntil(() => V3.SupplementUI.Instance.transform.Find("m_BuyBtn").gameObject.activeSelf, 5, "the renewal's price");
			Game.Player("click Lobby/UITop/SupplementUI(Clone)/m_BuyBtn");
			Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.IAP_MANAGER) && V3.IapDatabase.HasData, 5, "the store");
			Game.Player("click " + Shop + "m_IapSelector/m_PaymentOption/m_ScrollRect/m_Content/m_ItemPrefab(Clone)/m_Button");
			Game.Player("click " + Shop + "m_IapMenu/m_Content/m_ScrollRect/m_Content/m_ItemPrefab(Clone)/m_BuyBtn");
			Game.RunUntil(() => Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.GetLang("iap109"), 5, "the unpaid purchase");
			Game.Frames(10);
			Assert.Equal(2, Client.Instance.SessionInfo.Rob);
			Assert.Equal(5, Client.Instance.SessionInfo.Cash);
		}

		// A VIP player (the session's vip_expire) gets the VIP button, which opens the VIP screen counting down.
		[Fact]
		public void VipButtonOpensTheVipScreenWhileVipLasts()
		{
			var account = Game.Relogin(a => a.VipExpire = (int)DateTimeOffset.UtcNow.AddHours(2).ToUnixTimeSeconds());
			Assert.True(V3.Lobby.Instance.Info.transform.Find("VipBonusBtn").gameObject.activeSelf);
			Game.Player("click Lobby/m_Info/VipBonusBtn");
			Assert.True(MonoSingleton<V3.VipUI>.Instance.GetComponent<Canvas>().enabled);
			Game.RunUntil(() => Game.Text("Lobby/UITop/VipUI(Clone)/CountdownTimer")?.StartsWith("1h: 59m") == true, 5, "the VIP countdown");
			account.VipExpire = 0;
		}

		// The top bar's Reward button opens the inbox; a gift's claim (receive_inbox) adds its coins and its items open the lucky bag,
		// each with its number.
		[Fact]
		public void InboxGiftTakenAddsItsCoinsAndShowsItsItemsInTheLuckyBag()
		{
			var account = Game.Relogin(a => { a.Inbox.Clear(); a.Inbox.Add(new GameServer.Gift { Bid = 9001, RewardNo = "M01", Num = 500 }); });
			int gmoney = account.GMoney;
			Game.Player("click Lobby/m_Info/RewardBtn");
			const string Gift = "Lobby/UITop/InboxUI(Clone)/m_InboxUI/m_ClipHelpper/DragPanel/m_Content/Item : 0/m_RewardBtn";
			Game.RunUntil(() => Engine.FindByPath(Gift) != null, 5, "the gift");
			Game.Player("click " + Gift);
			Game.RunUntil(() => Game.Text("Lobby/UITop/InboxUI(Clone)/m_LuckyBagUI/m_ContentPanel/m_LuckyBagItemPrefab(Clone)/m_ItemName") == "X 500", 5, "the lucky bag");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == gmoney + 500, 5, "the coins");
			Assert.DoesNotContain(account.Inbox, gift => gift.Bid == 9001);
		}
	}
}
