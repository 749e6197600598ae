/*
 * Scans every uGUI Text and dfLabel under the scene roots, inactive ones included, for strings
 * that still look like i18n keys. Each test walks a set of screens and asserts that RawKeys finds
 * nothing. Shows checks a single label that the code switches on: it must be visible and hold the
 * localized text, not the key. GarageTests uses both helpers.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The texts of the live screens come from the i18n table; a key missing from it shows as the key itself.
	public class TextsTests
	{
		/// <summary>
		/// Matches keys such as "inf066", "lv_05" and "F10051". The (?&lt;!#) lookbehind and \b
		/// skip a hex colour like "#abc123", so colour markup is not counted.
		/// </summary>
		static readonly Regex Key = new Regex(@"(?<!#)\b[a-z]{3}\d{3}|\blv_\d\d\b|\bF\d{5}\b");

		/// <summary>
		/// Passing true to GetComponentsInChildren also covers hidden labels. Null texts are
		/// dropped before matching.
		/// </summary>
		internal static string[] RawKeys() => Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Text>(true).Select(t => t.text)
			.Concat(r.GetComponentsInChildren<dfLabel>(true).Select(l => l.Text))).Where(t => t != null && Key.IsMatch(t)).ToArray();

		[Fact]
		public void TheLobbyBattlePreparationProfileAndAccountBindingShowTextsNotKeys()
		{
			Game.EnterLobby();
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			// The ?. gives null while the UI is not there, and a null length compared with 0 is
			// false, so the wait goes on until the armor label has text.
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.TankInfoUI>()?.ArmorBar.MainLabel.text.Length > 0, 5, "the tank's stats");
			Assert.Empty(RawKeys());
			Game.Player("press Escape");
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.MyStateUI2>()?.BadgeNameText.text.Length > 0, 5, "the profile");
			Assert.Empty(RawKeys());
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_BindingBtn");
			// BindBtn is only clicked once it is interactable, so its click reaches the binding
			// flow.
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.AccountBinding>()?.BindBtn.interactable == true, 5, "the linked logins");
			Game.Player("click Lobby/UITop/AccountBinding(Clone)/BindBtn");
			Assert.Empty(RawKeys());
		}

		// A driver chosen with the tank's seat taken is refused.
		[Fact]
		public void TheTakenSeatShowsTextsNotKeys()
		{
			const string box = "Lobby/UITop/CheckBoxUI(Clone)/m_Message", select = "Lobby/UITop/SelectTankDriversUI(Clone)/";
			// Two drivers: equipping the first takes the tank's seat, and then choosing the second
			// is refused with drv085.
			Game.Relogin(a => { a.TankNo = "9001"; GarageTests.GiveDrivers(a, "8001", "8002"); });
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			Game.RunUntil(() => BattlePrepare.Instance?.CurrentTank != null, 5, "battle preparation");
			Game.Player("click Lobby/UIRoot/BattlePrepare(Clone)/DriverBtn0/DriverBtn");
			Game.RunUntil(() => Ixvirex.Tank.UI.V3.SelectTankDriversUI.Instance?.GetCurrentDetailDriver() != null, 5, "the driver list");
			Game.Player("click " + select + "m_SelectDriverDetail/m_EquipBtn");
			Game.Player("click " + select + "m_Scroll/DragPanel/m_Content/Item : 0/Cell1/m_ClickBtn");
			Game.RunUntil(() => Game.Text(box) == Localization2.Localize("drv085"), 5, "the refusal");
			Assert.Empty(RawKeys());
		}

		// Labels the code turns on show the text the prefab holds: the register form's errors, the empty friend list's and inbox's tips.
		[Fact]
		public void TheErrorsAndTipsTheCodeTurnsOnShowTheirTexts()
		{
			Game.Relogin(a => { a.Friends.Clear(); a.Inbox.Clear(); });
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_RegisterBtn");
			Game.Player("click Lobby/UITop/RegisterUI(Clone)/m_SignUpBtn");
			// Clicking sign up on an empty form turns the four errors on. The error's name is the
			// assert message, so a failure names the label.
			foreach (var (error, key) in new[] { ("m_PasswordError", "lgi016"), ("m_ConfirmError", "lgi017"), ("m_eMailError", "lgi018"), ("m_DateError", "lgi019") })
				Assert.True(Shows("Lobby/UITop/RegisterUI(Clone)/" + error, key), error);
			// Going back to the lobby between pages leaves only that page's windows open.
			Game.EnterLobby();
			Game.Player("click Lobby/CommunityBtn");
			Game.RunUntil(() => Shows("Lobby/UITop/CommunityUI(Clone)/m_FriendList/m_NoFriendTip", "F10051"), 5, "the empty friend list's tip");
			Game.EnterLobby();
			Game.Player("click Lobby/m_Info/RewardBtn");
			Game.RunUntil(() => Shows("Lobby/UITop/InboxUI(Clone)/m_InboxUI/m_NoMessageText", "inb004"), 5, "the empty inbox's tip");
		}

		// The label at the path is on and shows the key's text.
		internal static bool Shows(string path, string key) => Engine.FindByPath(path)?.GetComponent<Text>() is Text label && label.enabled
			&& label.gameObject.activeInHierarchy && label.text == Localization2.Localize(key) && label.text != key;

		// With a friend online: the friend's status and its delete confirm, an empty search and a search finding the friend.
		[Fact]
		public void TheCommunityPagesShowTextsNotKeys()
		{
			const string window = "Lobby/UITop/CommunityUI(Clone)/";
			// using var disposes the other player when the test ends.
			using var other = new OtherPlayer();
			Game.EnterLobby();
			// The argument is a JSON array holding this player's account name.
			other.Ask("invite_friend", "[\"" + Client.Instance.SessionInfo.Account + "\"]");
			Game.Player("click Lobby/CommunityBtn");
			Game.Player("click " + window + "m_Tab/Tab2");
			// The other player's row (an earlier test's invite may still wait in the list).
			string invite = null;
			// The first ten invite rows are scanned. The assignment inside the lambda keeps the
			// matching row's path, and a null keeps the wait going.
			Game.RunUntil(() => (invite = Enumerable.Range(0, 10).Select(i => window + "m_FriendInvite/m_Scroll/DragPanel/m_Content/Item : " + i + "/")
				.FirstOrDefault(row => Game.Text(row + "m_Nickname") == other.Nick)) != null, 5, "the invite");
			Game.Player("click " + invite + "m_AgreeBtn");
			Game.Player("click " + window + "m_Tab/Tab0");
			Game.RunUntil(() => CommunityData.FriendList.Exists(f => f.Nickname == other.Nick), 5, "the friend");
			// First throws if the friend is not among the first ten rows, which fails the test.
			string friend = Enumerable.Range(0, 10).Select(i => window + "m_FriendList/m_Scroll/DragPanel/m_Content/Item : " + i + "/")
				.First(row => Game.Text(row + "m_Nickname") == other.Nick);
			Game.Player("click " + friend + "m_OptionBtn");
			Game.Player("click " + window + "m_FriendList/m_DeleteBtn");
			Assert.Contains(other.Nick, Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
			Assert.Empty(RawKeys());
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn");
			Game.Player("click " + window + "m_Tab/Tab4");
			// A search with an empty field raises the F10044 alert.
			Game.Player("click " + window + "m_Search/m_SearchBtn");
			Assert.True(Game.Alerted(Localization2.Localize("F10044")));
			Game.Player("type " + window + "m_Search/m_InputField " + other.Nick);
			Game.Player("click " + window + "m_Search/m_SearchBtn");
			Game.RunUntil(() => Engine.FindByPath(window + "m_Search/m_Tip").GetComponent<Text>().enabled, 5, "the friend found");
			Assert.Empty(RawKeys());
		}
	}
}
