using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The server's error replies as the client shows them (issue 14).
	public class ErrorTests
	{
		// The client still shows the fee as paid for; the server refuses the rename with its code, which the alert shows as text.
		[Fact]
		public void ARenameWithoutMoneyOnTheServerAlertsItsError()
		{
			var account = Game.Relogin(a => a.Cash = 100);
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_EditBtn");
			account.Cash = 0;
			Game.Player("click Lobby/UITop/U_CreateProfileUI(Clone)/RandomNameButton");
			Game.Player("click Lobby/UITop/U_CreateProfileUI(Clone)/ChangeNameBtn");
			Game.RunUntil(() => LobbyAlertUI.Instance.GetComponentsInChildren<Text>(true).Any(t => t.text == "Not enough money."), 5, "the error");
		}
	}
}
