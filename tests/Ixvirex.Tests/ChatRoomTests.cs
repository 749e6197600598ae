/*
 * Drives the lobby chat and the several-player friend room through the player's click and type
 * commands, with an OtherPlayer as the second side. Each command is followed by Game.RunUntil with
 * a condition on what the client shows or the server holds, and then by assertions on both. Row
 * and Seat find the shown chat rows and room seats by nickname or account. OpenMultiMode logs in
 * again with an adjusted account and walks to the multi mode window, which is where both room
 * tests start.
 */
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The V3 chat and the V3 friend room, with a second player on a raw socket speaking the line protocol.
	public class ChatRoomTests
	{
		/// <summary>
		/// Path prefixes of the chat and room window clones under Lobby/UITop; the commands append
		/// child names to them.
		/// </summary>
		const string Chat = "Lobby/UITop/U_ChatManager(Clone)/";
		const string Room = "Lobby/UITop/MultiRoomUI(Clone)/";

		/// <summary>
		/// Nick and message must match on the same row, so the same text from another player does
		/// not count.
		/// </summary>
		static bool Row(string nick, string message) => U_ChatManager.Instance.GetComponentsInChildren<U_ChatItemCell>()
			.Any(c => c.transform.Find("NickName").GetComponent<Text>().text == nick && c.transform.Find("Message").GetComponent<Text>().text == message);

		/// <summary>
		/// Turns an object into the path form that the click command takes.
		/// </summary>
		static void Click(GameObject target) => Game.Player("click " + Engine.PathOf(target));

		[Fact]
		public void TwoPlayersSeeEachOthersWorldLinesAsRows()
		{
			Game.EnterLobby();
			using var other = new OtherPlayer();
			Game.Player("click Lobby/m_MainMenu/ChatBtn");
			Game.Player("type " + Chat + "m_InputField Hello from the lobby");
			Game.Player("click " + Chat + "m_SendBtn");
			Game.RunUntil(() => Row(Client.Instance.SessionInfo.Nickname, "Hello from the lobby"), 5, "the player's own line");
			// The other socket gets the line as a channel message whose second element is the
			// text.
			Assert.Equal("Hello from the lobby", (string)other.Read("channel")[1]);

			// A broadcast from the other socket carries a one-element JSON array with the text and
			// must appear as a row under other.Nick.
			other.Send("broadcast", "[\"Hi back\"]");
			Game.RunUntil(() => Row(other.Nick, "Hi back"), 5, "the other player's line");
		}

		[Fact]
		public void InviteAndBlockFromAChatRowAreAnswered()
		{
			Game.EnterLobby();
			using var other = new OtherPlayer();
			Game.Player("click Lobby/m_MainMenu/ChatBtn");
			other.Send("broadcast", "[\"Anyone for a battle?\"]");
			Game.RunUntil(() => Row(other.Nick, "Anyone for a battle?"), 5, "the other player's line");
			// Last takes the final matching row in child order when the other player has several
			// rows.
			var row = U_ChatManager.Instance.GetComponentsInChildren<U_ChatItemCell>().Last(c => c.transform.Find("NickName").GetComponent<Text>().text == other.Nick);

			// The row's EditBtn is clicked before each of m_ChatCommunity's buttons, once for the
			// invite and once again for the block.
			Click(row.transform.Find("EditBtn").gameObject);
			Game.Player("click " + Chat + "m_ChatCommunity/m_InviteBtn");
			Game.RunUntil(() => Game.Alerted(Localization2.Localize("F10026")), 5, "the invite's answer");
			// The server-side record of the logged-in player; its Id is what the other account's
			// Invites holds, while Ignores holds account names.
			var me = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			Assert.Contains(me.Id, Game.Server.Lobby.FindAccount(other.Account).Invites);

			Click(row.transform.Find("EditBtn").gameObject);
			Game.Player("click " + Chat + "m_ChatCommunity/m_BlockBtn");
			Game.RunUntil(() => Game.Alerted(Localization2.Localize("F10013")), 5, "the block's answer");
			Assert.Contains(other.Account, me.Ignores);
			// The tests share the player: its blacklist is left empty.
			me.Ignores.Clear();
		}

		// The mode card for several players, turned to the front and clicked, then battle preparation's Battle.
		internal static void OpenMultiMode(System.Action<GameServer.Account> setUp)
		{
			// Level and TeachStep are set before setUp runs, so a setUp can still override them.
			Game.Relogin(a => { a.Level = 10; a.TeachStep = -2; setUp(a); });
			// The click on Button_MutliMode is retried, with 40 frames after each attempt, until
			// BattlePrepare.Instance exists.
			Game.RunUntil(() =>
			{
				Game.Player("click SingleModeUI/Button_MutliMode");
				Game.Frames(40);
				return BattlePrepare.Instance != null;
			}, 20, "battle preparation");
			Game.Player("click " + Engine.PathOf(BattlePrepare.Instance.BattleBtn.gameObject));
			Game.RunUntil(() => MultiModeUI.Instance.IsOpen, 5, "the multi mode window");
		}

		/// <summary>
		/// Searches blue seats first, then red, and gives null when neither side has the account;
		/// the kick check relies on that null.
		/// </summary>
		static RoomMemberUI Seat(string account) => MultiRoomUI.Instance.BluePlayers.Concat(MultiRoomUI.Instance.RedPlayers).FirstOrDefault(s => s.Id == account);

		[Fact]
		public void ATwoVsTwoRoomOpensInTheV3RoomWhereSidesReadyAndKickChange()
		{
			OpenMultiMode(a => { });
			Game.Player("click MultiModeUI/m_TwoVsTwoBtn");
			string me = Client.Instance.SessionInfo.Account, room = null;
			// The condition stores the shown room id in room on each poll, and ?. lets a missing
			// text count as not ready; the other player joins with that id.
			Game.RunUntil(() => MultiRoomUI.IsVisible && (room = Game.Text(Room + "m_RoomId"))?.Length > 0, 5, "the room");
			// The creator is seated on blue, and the player who joins lands on red.
			Assert.Contains(Seat(me), MultiRoomUI.Instance.BluePlayers);

			using var other = new OtherPlayer();
			other.Send("friend_room_join", "[\"" + room + "\"]");
			Game.RunUntil(() => Seat(other.Account) != null, 5, "the player who joined");
			Assert.Contains(Seat(other.Account), MultiRoomUI.Instance.RedPlayers);
			Assert.Equal(other.Nick, Game.Text(Engine.PathOf(Seat(other.Account).gameObject) + "/m_Nickname"));
			// Waits until the seat's CanvasGroup alpha is exactly 1.
			Game.RunUntil(() => Seat(other.Account).GetComponent<CanvasGroup>().alpha == 1f, 5, "the seat shown");

			Game.Player("click " + Room + "m_InviteBtn");
			Game.Player("click Lobby/UITop/RoomInviteUI(Clone)/WorldBtn");
			Game.RunUntil(() => Game.Alerted(Localization2.Localize("team013")), 5, "the invite's answer");
			Assert.False(RoomInviteUI.IsVisible);

			Game.Player("click " + Room + "m_ChangeSideBtn");
			Game.RunUntil(() => MultiRoomUI.Instance.RedPlayers.Contains(Seat(me)), 5, "the other side");
			Game.Player("click " + Room + "m_ReadyBtn");
			// Ready is read from the m_Ready child of the player's own seat becoming active.
			Game.RunUntil(() => Engine.FindByPath(Engine.PathOf(Seat(me).gameObject) + "/m_Ready").activeSelf, 5, "ready");

			Click(Engine.FindByPath(Engine.PathOf(Seat(other.Account).gameObject) + "/m_KickBtn"));
			Game.Player("click Lobby/UITop/RoomKickUI(Clone)/m_KickOkBtn");
			Game.RunUntil(() => Seat(other.Account) == null, 5, "the kicked player gone");
			// The kicked socket receives friend_room_to_lobby with the string 30004 as its first
			// element.
			Assert.Equal("30004", (string)other.Read("friend_room_to_lobby")[0]);

			// Closing hides the room at once, with no wait, and a later join with the same number
			// answers with 0 as its first element.
			Game.Player("click " + Room + "m_CloseBtn");
			Assert.False(MultiRoomUI.IsVisible);
			other.Send("friend_room_join", "[\"" + room + "\"]");
			Assert.Equal(0, (int)other.Read("friend_room_join")[0]);
		}

		// A wrong number (rooms are 100000 to 999999) gets the refusal on the pad; cleared and typed again, the room's number joins it,
		// where the seat of a player in a legion shows its tag in brackets before the name.
		[Fact]
		public void ARoomIsJoinedByItsNumberOnThePad()
		{
			OpenMultiMode(a => { });
			using var other = new OtherPlayer();
			// The first four hex characters of a new Guid, so each run creates a legion with a
			// fresh name and tag.
			string tag = System.Guid.NewGuid().ToString("N").Substring(0, 4);
			Game.Server.Lobby.FindAccount(other.Account).GMoney = 20000;
			other.Ask("create_legion", "[\"0\",\"Room" + tag + "\",\"" + tag + "\",\"\"]");
			other.Send("friend_room_open", "[\"2\"]");
			// The room id is read from the RoomId field of the second element of the
			// friend_room_open answer.
			string room = (string)other.Read("friend_room_open")[1]["RoomId"];

			Game.Player("click MultiModeUI/m_InviteBtn");
			// Each digit is a click on the pad's button named Number plus that digit.
			foreach (char digit in "000000")
				Game.Player("click Lobby/UITop/NumberPadUI(Clone)/Number" + digit);
			Game.Player("click Lobby/UITop/NumberPadUI(Clone)/m_JoinBtn");
			Game.RunUntil(() => Game.Text("Lobby/UITop/NumberPadUI(Clone)/m_TipsText") == "No such room.", 5, "the refusal");
			// The pad is emptied before the room's digits are clicked one by one from the RoomId
			// string.
			Game.Player("click Lobby/UITop/NumberPadUI(Clone)/m_ClearBtn");
			foreach (char digit in room)
				Game.Player("click Lobby/UITop/NumberPadUI(Clone)/Number" + digit);
			Game.Player("click Lobby/UITop/NumberPadUI(Clone)/m_JoinBtn");
			// Waits until both the player's seat and the other player's seat are present.
			Game.RunUntil(() => MultiRoomUI.IsVisible && Seat(Client.Instance.SessionInfo.Account) != null && Seat(other.Account) != null, 5, "the room joined");
			Assert.Equal(room, Game.Text(Room + "m_RoomId"));
			Assert.False(NumberPadUI.IsVisible);
			// For example, tag a1b2 and nick Tank7 give [a1b2]Tank7.
			Assert.Equal("[" + tag + "]" + other.Nick, Game.Text(Engine.PathOf(Seat(other.Account).gameObject) + "/m_Nickname"));
		}
	}
}
