using System;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// Login in its forms (id and password, Facebook), registration, and the dropped connection.
	public class LoginTests : IDisposable
	{
		const string CheckBox = "Login/m_SelfPanel/CheckBoxUI(Clone)/";

		public void Dispose()
		{
			MainGame.IsDisconnect = false;
			Game.NextStartAsTrial();
		}

		// The seeded veteran of data/Accounts.json: its id and password open the lobby, at a level that opens every
		// mode and the legions.
		[Fact]
		public void TheSeededVeteransAccountAndPasswordOpenTheLobbyWithEveryMode()
		{
			Game.LogOut();
			// The login reply's session key is kept by the client, not handed to the login screen.
			string[] messages = null;
			Client.EventNotify handler = (result, m) => messages = m;
			Client.Instance.OnLogin += handler;
			try
			{
				Game.TypeIdAndPassword("veteran", "veteran");
				Game.RunUntil(() => Application.loadedLevelName == "NewLobby" && Client.Instance.SessionInfo.Account == "veteran", 40, "the veteran's lobby");
			}
			finally
			{
				Client.Instance.OnLogin -= handler;
			}
			Assert.Equal("Veteran", Client.Instance.SessionInfo.Nickname);
			Assert.Equal(10, Client.Instance.SessionInfo.Level);
			Assert.Equal(new string[] { null, null, null }, messages);
			Assert.False(string.IsNullOrEmpty(Client.Instance.SessionKey));
			Game.Frames(30);
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Game.RunUntil(() => Ixvirex.Tank.UI.V3.U_Legion.Instance != null, 5, "the legions");
		}

		[Fact]
		public void WrongPasswordShowsTheServersMessage()
		{
			Game.Server.Lobby.Add("pilot2", "password1", "Pilot2");
			Game.LogOut();
			Game.TypeIdAndPassword("pilot2", "password2");
			Game.RunUntil(() => Game.Text(CheckBox + "m_Message") == "Wrong password.", 20, "the error message");
			Assert.Equal(Localization2.Localize("lgi012"), Game.Text(CheckBox + "m_Title"));
			Assert.Equal("NewLogin", Application.loadedLevelName);
		}

		[Fact]
		public void FacebookButtonSignsInThroughTheDevice()
		{
			Game.LogOut();
			Game.Player("click Login/m_LoginPanel/m_FacebookBtn");
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby", 30, "the lobby");
			Assert.StartsWith("player", Client.Instance.SessionInfo.Account);
			Assert.Equal((int)emLoginType.Facebook, PlayerPrefs.GetInt("loginType"));
		}

		// A trial player who applied to a legion that vets its applicants registers from the profile's account page, which then shows
		// the new account with no Register button; the legion window still shows the application to the new account.
		[Fact]
		public void RegistrationTurnsTheTrialIntoAnAccount()
		{
			using var other = new OtherPlayer();
			CommunityRankLegionTests.OpenOthersLegion(other, "1", "Vet", Guid.NewGuid().ToString("N").Substring(0, 4));
			Game.Player("click " + CommunityRankLegionTests.LegionWindow + "SearchUI/DetailUI/JoinBtn");
			Game.RunUntil(() => Ixvirex.Tank.UI.V3.U_Legion.Instance.LegionStatus == LegionStatus.WaitForVerifing, 5, "the application");
			Game.Player("press Escape");
			string guest = Client.Instance.SessionInfo.Account;
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_RegisterBtn");
			const string form = "Lobby/UITop/RegisterUI(Clone)/";
			foreach (var (field, text) in new[] { ("m_Password", "password1"), ("m_ConfirmPassword", "password1"), ("m_eMail", "pilot@example.com"), ("m_Year", "1990"), ("m_Month", "5"), ("m_Day", "17") })
				Game.Player("type " + form + field + " " + text);
			Game.Player("click " + form + "m_SignUpBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.Account == guest + "@an", 20, "the new account");
			Assert.Equal(guest + "@an", Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_AccountText"));
			Assert.False(Engine.FindByPath("Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_RegisterBtn").activeSelf);
			Game.Player("press Escape");
			Game.Player("press Escape");
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Game.RunUntil(() => Game.Text(CommunityRankLegionTests.LegionWindow + "VerifyingUI/Countdown")?.StartsWith("23h") == true && !MainGame.IsDisconnect, 5, "the application");
		}

		[Fact]
		public void DroppedConnectionShowsTheDisconnectMessageAndReconnects()
		{
			Game.EnterLobby();
			Game.Server.Lobby.Drop(Client.Instance.SessionInfo.Account);
			Game.RunUntil(() => Game.Text(CheckBox + "m_Message") == Localization2.Localize("cnt011"), 20, "the disconnect message");
			Assert.True(MainGame.IsDisconnect);
			Game.Player("click " + CheckBox + "m_CancelBtn");
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby", 30, "the lobby again");
			Assert.False(MainGame.IsDisconnect);
		}

		// The server's session (session_status) carries the designated sub-weapons as a string array inside its untyped
		// reply, and the experience the next level starts at.
		[Fact]
		public void TheSessionReadsTheDesignatedSubWeaponsAndTheNextLevel()
		{
			var account = Game.Relogin(a => { a.Level = 3; a.Gun2Designate = new[] { "0", "40001", "0" }; });
			account.Gun2Designate = new[] { "40001", "0", "0" };
			Assert.Equal(new[] { "0", "40001", "0" }, Client.Instance.SessionInfo.RecentGun2Id);
			Assert.Equal(3000, Client.Instance.SessionInfo.NextLevelExp);
		}
	}
}
