using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	// The loot game (job 23) and the tactics war (job 24). In the live lobby no screen opens either
	// (UnRealTimeModeUI, the loot game's only opener, is opened by nothing), so they start from their own entries.
	public class LootTacticsTests
	{
		static LootGame OpenLootGame()
		{
			Game.EnterLobby();
			LootGame.Initial(Lobby.Instance.UITop);
			Game.RunUntil(() => LootGame.Instance.LootGameInfo != null, 10, "the loot game status");
			return LootGame.Instance;
		}

		[Fact]
		public void LootGameShowsTheSeasonAndTheAPOfAGame()
		{
			var loot = OpenLootGame();
			Assert.Equal(5, loot.LootGameInfo.APNow);
			Assert.True(loot.BattleBtn.enabled);
			Assert.Equal(string.Format(Localization2.GetLang("loot015"), 1), loot.BattleBtn.GetComponentInChildren<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void BuyingAPIsNotOfferedWhenTheAPIsFull()
		{
			var loot = OpenLootGame();
			LootGameBuyAP.Initial(loot.LootGameInfo);
			Game.Frames(2);
			Assert.False(LootGameBuyAP.Instance.BuyBtn.gameObject.activeSelf);
			Assert.Equal("0", LootGameBuyAP.Instance.Cost.text);
		}
	}
}
