using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class RejoinTests
	{
		// A player who quits a battle the Judge still runs (the HUD's setting button, Quit, confirm) is back in the lobby,
		// which offers to go back (session_status 2, inf107); its OK rejoins the same battle on the Judge. The player is the
		// seeded rival, a battle's experience short of level 10: back in the lobby at the end, the level's unlocks show after
		// its announcement.
		[Fact]
		public void APlayerWhoQuitsARunningBattleIsOfferedItAndRejoinsIt()
		{
			bool stat = false;
			Action seen = () => stat = true;
			Client.Instance.OnGameStat += seen;
			using (var judge = BattleTests.JudgeProcess.Start())
			{
				Game.LogIn("rival", "rival");
				judge.WaitUntilRegistered();
				BattleTests.StartDeathMatch();
				// The respawn screen opens before the tank, the HUD around it still faded: a click on a slot picks that sub-weapon at once.
				BattleTests.Play(() => DfRespawnUI.Instance != null && DfRespawnUI.Instance.SelfPanel.IsVisible, 60, "the respawn screen");
				Game.Player("click TankUI(Clone)/m_SelfPanel/m_Slot0");
				Assert.False(DfRespawnUI.Instance.SelfPanel.IsVisible, "the slot's pick");
				BattleTests.Play(() => MainGame.RefTank != null && U_TankUIManager.Instance.IsVisible, 90, "the player's tank from the Judge");
				string gid = Client.Instance.SceneGid, map = Client.Instance.SceneName;
				Game.Player("click TankUI(Clone)/SettingBtn");
				Game.Player("click TankUI(Clone)/GamePauseAll/QuitBtn");
				Game.Player("click TankUI(Clone)/GamePauseAll/QuitPanel/QuitConfirmBtn");
				BattleTests.Play(() => Engine.FindByPath("Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn") != null, 40, "the lobby's offer to go back");
				Assert.Equal(2, Client.Instance.SessionStatusCode);
				Assert.Equal(dfGuiTools.GetLang("inf107"), Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message"));
				Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
				BattleTests.Play(() => Application.loadedLevelName == map && MainGame.RefTank != null && Network.peerType == NetworkPeerType.Client, 60, "the battle again");
				Assert.Equal(gid, Client.Instance.SceneGid);
				BattleTests.Play(() => stat, 240, "the result screen");
				Game.Player("click " + Engine.PathOf(U_ResultComplete.Instance.ContinueBtn.gameObject));
				Game.Player("click " + Engine.PathOf(U_ResultComplete.Instance.QuitBattleBtn.gameObject));
				Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.ANNOUNCE), 40, "the lobby's announcement");
				Game.Player("press Escape");
				Game.RunUntil(() => UIPanelManager.CheckUIExist(UIEnum.UI.CONTENT_UNLOCK), 5, "the level's unlocks");
				Assert.Equal("You reached level 10: First Sergeant!", Game.Text("Lobby/UITop/ContentUnlockUI(Clone)/m_CongratulationText"));
			}
			Client.Instance.OnGameStat -= seen;
		}
	}
}
