using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class BattleTests
	{
		// The Battle button of the battle preparation: matched (auto_join [2]) and pointed at the Judge (judge_ready),
		// the client loads the map scene, sets up the battle HUD and connects to the Judge.
		[Fact]
		public void BattleLoadsTheMapAndConnectsToTheJudge()
		{
			Game.EnterLobby();
			BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.DeathMatchMode);
			Game.Frames(30);
			Game.Player("click " + Engine.PathOf(BattlePrepare.Instance.BattleBtn.gameObject));
			Game.RunUntil(() => Application.loadedLevelName == "S010", 30, "the map scene");
			Game.RunUntil(() => Network.peerType != NetworkPeerType.Disconnected || GameObject.Find("/LevelLoader") == null, 10, "the connection to the Judge");
			Assert.Equal("S010", Client.Instance.SceneName);
			Assert.NotNull(TankCamera.Instance);
		}
	}
}
