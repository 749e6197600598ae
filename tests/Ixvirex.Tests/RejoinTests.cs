using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class RejoinTests
	{
		// A player who quits a battle the Judge still runs (the HUD's setting button, Quit, confirm) is back in the lobby,
		// which offers to go back (session_status 2, inf107); its OK rejoins the same battle on the Judge.
		[Fact]
		public void APlayerWhoQuitsARunningBattleIsOfferedItAndRejoinsIt()
		{
			using (var judge = BattleTests.JudgeProcess.Start())
			{
				Game.EnterLobby();
				judge.WaitUntilRegistered();
				BattleTests.StartDeathMatch();
				BattleTests.Play(() => MainGame.RefTank != null && U_TankUIManager.Instance.IsVisible, 90, "the player's tank from the Judge");
				string gid = Client.Instance.SceneGid, map = Client.Instance.SceneName;
				Game.Player("click TankUI(Clone)/SettingBtn");
				Game.Player("click TankUI(Clone)/GamePauseAll/QuitBtn");
				Game.Player("click TankUI(Clone)/GamePauseAll/QuitConfirmBtn");
				BattleTests.Play(() => Engine.FindByPath("Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn") != null, 40, "the lobby's offer to go back");
				Assert.Equal(2, Client.Instance.SessionStatusCode);
				Assert.Equal(dfGuiTools.GetLang("inf107"), Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
				Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
				BattleTests.Play(() => Application.loadedLevelName == map && MainGame.RefTank != null && Network.peerType == NetworkPeerType.Client, 60, "the battle again");
				Assert.Equal(gid, Client.Instance.SceneGid);
			}
		}
	}
}
