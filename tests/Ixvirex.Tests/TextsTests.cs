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
		static readonly Regex Key = new Regex(@"\b[a-z]{3}\d{3}|\blv_\d\d\b|\bF\d{5}\b");

		internal static string[] RawKeys() => Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Text>(true).Select(t => t.text)
			.Concat(r.GetComponentsInChildren<dfLabel>(true).Select(l => l.Text))).Where(t => t != null && Key.IsMatch(t)).ToArray();

		[Fact]
		public void TheLobbyBattlePreparationProfileAndAccountBindingShowTextsNotKeys()
		{
			Game.EnterLobby();
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.TankInfoUI>()?.ArmorBar.MainLabel.text.Length > 0, 5, "the tank's stats");
			Assert.Empty(RawKeys());
			Game.Player("press Escape");
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.MyStateUI2>()?.BadgeNameText.text.Length > 0, 5, "the profile");
			Assert.Empty(RawKeys());
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_BindingBtn");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.AccountBinding>()?.BindBtn.interactable == true, 5, "the linked logins");
			Game.Player("click Lobby/UITop/AccountBinding(Clone)/BindBtn");
			Assert.Empty(RawKeys());
		}

		// A regular account played on this machine names its level and nickname on the login's server list (last_play_userid).
		[Fact]
		public void TheServerListNamesTheAccountPlayedOnThisMachine()
		{
			Game.LogIn("veteran", "veteran");
			Game.Player("click Lobby/m_Sidebar/SettingBtn");
			Game.Player("click Lobby/UITop/LobbyOptionUI(Clone)/m_LogoutBtn");
			Game.RunUntil(() => Engine.FindByPath("SwitchServer/SwitchServerBtn") != null, 30, "the login");
			// The next start signs in as the trial player again, as the other tests expect.
			PlayerPrefs.SetInt("loginType", (int)emLoginType.Trial);
			PlayerPrefs.SetInt("TRIAL_LOGIN_ENABLE", 1);
			Game.Player("click SwitchServer/SwitchServerBtn");
			Game.RunUntil(() => Game.Text("SwitchServer/ServerListPanel/TW/AccountInfo")?.Length > 0, 10, "the servers");
			Assert.Contains("Veteran", Game.Text("SwitchServer/ServerListPanel/TW/AccountInfo"));
			Assert.Empty(RawKeys());
		}

		// A recruit with the driver list full offers more space (bought) or the list; a driver chosen with the tank's seat taken is refused.
		[Fact]
		public void TheFullDriverListAndTheTakenSeatShowTextsNotKeys()
		{
			const string box = "Lobby/UITop/CheckBoxUI(Clone)/m_Message", select = "Lobby/UITop/SelectTankDriversUI(Clone)/";
			var account = Game.Relogin(a =>
			{
				a.Level = 10;
				a.TankNo = "9001";
				a.Drivers.Clear();
				a.Tanks["9001"].Drivers.Clear();
				foreach (var id in new[] { "8001", "8002" })
					a.Drivers[a.NextSerial.ToString()] = new GameServer.Driver { Serial = (a.NextSerial++).ToString(), ItemId = id };
				a.DriverSpace = 2;
				a.Recruitment = 12;
				a.Cash = 100; // the space's gold
			});
			Game.Player("click Lobby/m_MainMenu/CrewBtn");
			Game.Player("click Lobby/UIRoot/RecruitMenuUGUI(Clone)/m_RecruitBtn_x1");
			Game.Player("click Lobby/UIRoot/RecruitCheckDialogUGUI(Clone)/m_SubmitBtn");
			Game.RunUntil(() => Game.Text(box) == Localization2.Localize("drv014"), 5, "the full driver list");
			Assert.Empty(RawKeys());
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_CancelBtn");
			Game.RunUntil(() => Engine.FindByPath("LobbyAlert/Message0/Label")?.GetComponent<dfLabel>().Text.Length > 0, 5, "the space bought");
			Assert.Empty(RawKeys());
			account.DriverSpace = 10;
			Game.EnterLobby();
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
			foreach (var (error, key) in new[] { ("m_PasswordError", "lgi016"), ("m_ConfirmError", "lgi017"), ("m_eMailError", "lgi018"), ("m_DateError", "lgi019") })
				Assert.True(Shows("Lobby/UITop/RegisterUI(Clone)/" + error, key), error);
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

		// With a friend online who sent a mail: the friend's status, the mail's delete tip and its deletion, and an empty search.
		[Fact]
		public void TheCommunityPagesShowTextsNotKeys()
		{
			const string window = "Lobby/UITop/CommunityUI(Clone)/", mail = window + "m_Mailbox/m_Scroll/DragPanel/m_Content/Item : 0/";
			using var other = new OtherPlayer();
			Game.EnterLobby();
			other.Ask("invite_friend", "[\"" + Client.Instance.SessionInfo.Account + "\"]");
			other.Ask("new_mail", "[\"" + Client.Instance.SessionInfo.Nickname + "\",\"Hello\",\"Meet at the bridge.\"]");
			Game.Player("click Lobby/CommunityBtn");
			Game.Player("click " + window + "m_Tab/Tab2");
			// The other player's row (an earlier test's invite may still wait in the list).
			string invite = null;
			Game.RunUntil(() => (invite = Enumerable.Range(0, 10).Select(i => window + "m_FriendInvite/m_Scroll/DragPanel/m_Content/Item : " + i + "/")
				.FirstOrDefault(row => Game.Text(row + "m_Nickname") == other.Nick)) != null, 5, "the invite");
			Game.Player("click " + invite + "m_AgreeBtn");
			Game.Player("click " + window + "m_Tab/Tab0");
			Game.RunUntil(() => CommunityData.FriendList.Exists(f => f.Nickname == other.Nick), 5, "the friend");
			Game.Player("click " + window + "m_Tab/Tab3");
			Game.RunUntil(() => Engine.FindByPath(mail) != null, 5, "the mail");
			Game.Player("click " + mail + "m_OptionBtn");
			Assert.NotEqual("", Game.Text(window + "m_Mailbox/m_DeleteTip"));
			Game.Player("click " + window + "m_Mailbox/m_DeleteBtn");
			Game.RunUntil(() => Game.Alerted(Localization2.Localize("F10046")), 5, "the mail deleted");
			Game.Player("click " + window + "m_Tab/Tab4");
			Game.Player("click " + window + "m_Search/m_SearchBtn");
			Assert.True(Game.Alerted(Localization2.Localize("F10044")));
			Assert.Empty(RawKeys());
		}
	}
}
