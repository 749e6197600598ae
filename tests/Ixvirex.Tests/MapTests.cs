using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class MapTests
	{
		// The maps' bundles (tableCRC.csv's Map/ rows) stay in the engine's cache once downloaded: the lobby's have_map names
		// the four maps, the server stand-in puts the battle on the first of them (judge_ready), and the player loads it from
		// its bundles.
		[Fact]
		public void TheBattleGoesOnADownloadedMap()
		{
			Game.EnterLobby();
			Assert.Equal(new[] { "S011", "S013", "S014", "S015" }, AssetLoader.GetOwnMaps());
			BattleTests.StartDeathMatch();
			Game.RunUntil(() => Application.loadedLevelName == "S011", 30, "the battle's map");
			Assert.Equal("S011", Client.Instance.SceneName);
			Network.Disconnect();
		}
	}
}
