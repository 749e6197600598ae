/*
 * Checks the lobby's community window from the player's side: finding and inviting a friend, the
 * tip shown for an unknown name, reading and deleting mail, and the dot lit at login.
 * OpenCommunity enters the lobby and clicks the community button, and the tests then click tabs
 * and buttons by path under Window. An OtherPlayer sends mail and friend requests through its own
 * requests, and the outcome is waited for with Game.RunUntil. Where the client alone does not show
 * enough, the tests read the server's account records through Game.Server.Lobby.
 */
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// Community: the lobby's community window against the server stand-in (the chat is in ChatRoomTests),
	// with a second player on a raw socket speaking the line protocol.
	public class CommunityTests
	{
		/// <summary>
		/// Path prefix of the community window clone; the tabs, the search panel and the mailbox
		/// are addressed below it.
		/// </summary>
		const string Window = "Lobby/UITop/CommunityUI(Clone)/";

		static CommunityUI OpenCommunity()
		{
			Game.EnterLobby();
			Game.Player("click Lobby/CommunityBtn");
			// Asserted right after the click, with no wait, so the window must be open once the
			// click command returns.
			Assert.True(CommunityUI.isOpen);
			return CommunityUI.Instance;
		}

		[Fact]
		public void PlayerFoundByNameAndInvitedShowsInTheFriendListOnceAccepted()
		{
			var other = new OtherPlayer();
			var window = OpenCommunity();
			Game.Player("click " + Window + "m_Tab/Tab4");
			Game.Player("type " + Window + "m_Search/m_InputField " + other.Nick);
			Game.Player("click " + Window + "m_Search/m_SearchBtn");
			Game.RunUntil(() => window.transform.Find("m_Search/m_Nickname").GetComponent<Text>().text == other.Nick, 5, "the search result");
			Game.Player("click " + Window + "m_Search/m_InviteBtn");
			// The invite is checked from the other side: each poll asks invite_friend_list and
			// looks for the player's account in the answer's text.
			Game.RunUntil(() => other.Ask("invite_friend_list", "").ToString().Contains(Client.Instance.SessionInfo.Account), 5, "the invite");

			// After the acceptance, Tab0 is clicked and the client's CommunityData.FriendList is
			// polled for the other player's nick.
			other.Ask("accept_invite_friend", "[\"" + Client.Instance.SessionInfo.Account + "\"]");
			Game.Player("click " + Window + "m_Tab/Tab0");
			Game.RunUntil(() => CommunityData.FriendList.Exists(f => f.Nickname == other.Nick), 5, "the friend in the list");
		}

		[Fact]
		public void SearchingAnUnknownNameShowsTheNoPlayerTip()
		{
			var window = OpenCommunity();
			Game.Player("click " + Window + "m_Tab/Tab4");
			Game.Player("type " + Window + "m_Search/m_InputField NobodyByThisName");
			Game.Player("click " + Window + "m_Search/m_SearchBtn");
			// TextsTests.Shows is given the tip's path and the key F10050.
			Game.RunUntil(() => TextsTests.Shows(Window + "m_Search/m_NoPlayerTip", "F10050"), 5, "the no-player tip");
		}

		[Fact]
		public void AMailReceivedShowsItsTextAndSendingDayWhenRead()
		{
			var other = new OtherPlayer();
			var window = OpenCommunity();
			// The new_mail arguments are the recipient's nickname, the title and the text.
			other.Ask("new_mail", "[\"" + Client.Instance.SessionInfo.Nickname + "\",\"Hello\",\"Meet at the bridge.\"]");
			Game.Player("click " + Window + "m_Tab/Tab3");
			Game.RunUntil(() => window.GetComponentsInChildren<MailItem>().Length > 0, 5, "the mail row");
			Game.Player("click " + Engine.PathOf(window.GetComponentInChildren<MailItem>().transform.Find("m_MailBtn").gameObject));
			var content = window.GetComponentInChildren<MailContent>();
			Game.RunUntil(() => content.transform.Find("m_MailContent").GetComponent<Text>().text == "Meet at the bridge.", 5, "the mail's text");
			// The send time must begin with today's date in year / month / day form, taken from
			// DateTime.Now.
			Assert.StartsWith(System.DateTime.Now.ToString("yyyy / MM / dd"), content.transform.Find("m_SendTime").GetComponent<Text>().text);
		}

		// A second mail clicked before the first one's text arrives shows its own text, then and when clicked again.
		[Fact]
		public void TwoMailsClickedQuicklyEachKeepTheirOwnText()
		{
			var other = new OtherPlayer();
			var window = OpenCommunity();
			other.Ask("new_mail", "[\"" + Client.Instance.SessionInfo.Nickname + "\",\"First\",\"The first text.\"]");
			other.Ask("new_mail", "[\"" + Client.Instance.SessionInfo.Nickname + "\",\"Second\",\"The second text.\"]");
			Game.Player("click " + Window + "m_Tab/Tab3");
			// Builds the full click command for the row whose MailData title matches, or null
			// while that row or its data is missing.
			string Row(string title) => window.GetComponentsInChildren<MailItem>().Where(m => m.MailData != null && m.MailData.MailTitle == title)
				.Select(m => "click " + Engine.PathOf(m.transform.Find("m_MailBtn").gameObject)).FirstOrDefault();
			Game.RunUntil(() => Row("First") != null && Row("Second") != null, 5, "the mail rows");
			// One Text component serves both mails, so it is fetched once and read after each
			// click.
			var text = window.GetComponentInChildren<MailContent>().transform.Find("m_MailContent").GetComponent<Text>();
			// The first click goes through UnityPlayer.Execute and the second through Game.Player
			// right after it, which sets up the order the test checks.
			UnityPlayer.Execute(Row("First"));
			Game.Player(Row("Second"));
			Game.RunUntil(() => text.text == "The second text.", 5, "the second mail's text");
			Game.Player(Row("First"));
			Game.RunUntil(() => text.text == "The first text.", 5, "the first mail's text");
			Game.Player(Row("Second"));
			// The last click is asserted without a wait.
			Assert.Equal("The second text.", text.text);
		}

		// A mail row (this one's title left empty) opens its option menu on the first click with the mail's days left; its Delete
		// deletes that mail and says so.
		[Fact]
		public void AMailDeletedFromItsRowsOptionMenuLeavesTheMailbox()
		{
			var other = new OtherPlayer();
			var window = OpenCommunity();
			// The live server list of the player's mails; count is taken after the new mail is
			// sent, so the delete must bring both lists to count - 1.
			var mails = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account).Mails;
			other.Ask("new_mail", "[\"" + Client.Instance.SessionInfo.Nickname + "\",\"\",\"Delete me.\"]");
			int count = mails.Count;
			Game.Player("click " + Window + "m_Tab/Tab3");
			Game.RunUntil(() => window.GetComponentsInChildren<MailItem>().Length > 0, 5, "the mail row");
			// TextsTests.RawKeys is checked as empty both before the menu opens and after the
			// delete.
			Assert.Empty(TextsTests.RawKeys());
			Game.Player("click " + Engine.PathOf(window.GetComponentInChildren<MailItem>().transform.Find("m_OptionBtn").gameObject));
			Assert.True(Engine.FindByPath(Window + "m_Mailbox/m_OptionPanel").GetComponent<CommunityOptionPanel>().isOpen);
			// The delete tip is F10023's text with 30 passed to string.Format.
			Assert.Equal(string.Format(Localization2.Localize("F10023"), 30), Game.Text(Window + "m_Mailbox/m_DeleteTip"));
			Game.Player("click " + Window + "m_Mailbox/m_DeleteBtn");
			Game.RunUntil(() => mails.Count == count - 1 && CommunityData.MailboxList.Count == count - 1 && Game.Alerted(Localization2.Localize("F10046")), 5, "the mail deleted");
			Assert.Empty(TextsTests.RawKeys());
		}

		// An unread mail and a friend's invitation waiting at login light the lobby's community dot (exclamation_prompt's mail, friend_invite).
		[Fact]
		public void UnreadMailAndAnInviteLightTheCommunityDot()
		{
			var other = new OtherPlayer();
			// The mail and the invite are sent inside Relogin's setup, so they are already there
			// when the player logs in.
			var account = Game.Relogin(a =>
			{
				other.Ask("new_mail", "[\"" + a.Nick + "\",\"Hello\",\"Unread.\"]");
				// invite_friend takes the account's Id, while new_mail takes its nick.
				other.Ask("invite_friend", "[\"" + a.Id + "\"]");
			});
			Game.RunUntil(() => Client.Instance.SessionInfo.MailboxNotification && Client.Instance.SessionInfo.FriendInviteNotification, 5, "the mail and invite prompts");
			// The dot is the Image on Lobby/CommunityNotify, and it counts as lit when that Image
			// is enabled.
			Assert.True(Engine.FindByPath("Lobby/CommunityNotify").GetComponent<Image>().enabled);
			// The tests share the player: its mailbox and invitations are left empty.
			account.Mails.Clear();
			account.Invites.Clear();
		}
	}
}
