using System.IO;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class JoinsTests
	{
		// The account page's binding opens (do_guestID_info); Facebook there hands the sign-in's token to the binding,
		// which sends do_guestID_bind and shows the server's answer.
		[Fact]
		public void FacebookBindingSendsTheBindAndShowsItsAnswer()
		{
			Game.EnterLobby();
			Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account).GuestBindings.Clear();
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_BindingBtn");
			Game.RunUntil(() => AccountBinding.Instance != null && AccountBinding.Instance.BindBtn.interactable, 5, "the binding page");
			Game.Player("click Lobby/UITop/AccountBinding(Clone)/BindBtn");
			Game.Player("click Lobby/UITop/AccountBindingAction(Clone)/FacebookBtn");
			Game.RunUntil(() => AccountBindingAction.Instance.SuccessFullScreenBtn.gameObject.activeSelf, 5, "do_guestID_bind");
			Assert.StartsWith("fb-", AccountBinding.Instance.FacebookAccount.text);
			Assert.True(AccountBinding.Instance.FacebookConnected.gameObject.activeSelf);
			Assert.Contains("fb:" + AccountBinding.Instance.FacebookAccount.text, Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account).GuestBindings);
		}

		// At boot a version the server refuses (check_version.php) shows the APK download screen instead of the tables'
		// download; its button downloads the APK the answer names and then offers to install it.
		[Fact]
		public void ARefusedVersionShowsTheApkDownloadScreen()
		{
			Game.Server.Lobby.ApkVersion = "9.0";
			try
			{
				Game.Restart();
				Game.RunUntil(() => Engine.FindByPath("LanucherUIManager(Clone)/m_ApkDownloadUI/m_LocalDLBtn")?.activeSelf == true, 10, "the APK download screen");
				Assert.Contains("9.0", Game.Text("LanucherUIManager(Clone)/m_ApkDownloadUI/m_ContentText"));
				UnityThreadHelper.EnsureHelper(); // the helper object that the restart took (the file is written on its thread)
				Game.Player("click LanucherUIManager(Clone)/m_ApkDownloadUI/m_LocalDLBtn");
				Game.RunUntil(() => Engine.FindByPath("LanucherUIManager(Clone)/m_ApkDownloadUI/m_ProgressUI/m_SetupBtn").activeSelf, 10, "the downloaded APK");
				Assert.True(File.Exists(Path.Combine(Platform.getPersistentDataPath(), "TankUpgrade", "Tank.apk")));
				Assert.Equal("NewLoad", Application.loadedLevelName);
			}
			finally
			{
				Game.Server.Lobby.ApkVersion = null;
			}
		}

		// An app older than the lobby takes (connect_info 2) gets the login's update message and no session.
		[Fact]
		public void AnOlderAppIsSentToTheUpdateMessageAtLogin()
		{
			Game.Server.Lobby.ClientVersion = "9.0";
			try
			{
				Game.Restart();
				Game.RunUntil(() => Game.Text("Login/m_SelfPanel/CheckBoxUI(Clone)/m_Message") == Localization2.Localize("lgi015"), 20, "the update message");
				Game.Frames(30);
				Assert.Equal("NewLogin", Application.loadedLevelName);
			}
			finally
			{
				Game.Server.Lobby.ClientVersion = null;
			}
		}
	}
}
