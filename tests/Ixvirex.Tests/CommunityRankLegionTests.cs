using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// Leaderboards (job 18), legions (19) and friend rooms (20) against the server stand-in.
	public class CommunityRankLegionTests
	{
		// The player's server account, set up and then logged in again so the client reads it.
		static GameServer.Account Relogin(Action<GameServer.Account> setUp)
		{
			Game.EnterLobby();
			var account = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			setUp(account);
			Game.Load("NewLoad");
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby" && Client.Instance.SessionInfo.Level == account.Level, 40, "the lobby");
			Game.Frames(30);
			return account;
		}

		[Fact]
		public void Explore()
		{
			Relogin(a => { a.Level = 10; a.GMoney = 50000; });
			Console.WriteLine("=== RANKING");
			Game.Player("click Lobby/m_MainMenu/RankingBtn");
			Game.Frames(30);
			Console.WriteLine("=== HIGHSCORE");
			Game.Player("click Lobby/UIRoot/Leaderboard(Clone)/HighScoreLeaderboardBtn/SelectBtn");
			Game.Frames(60);
			UnityPlayer.Execute("dump");
		}
	}
}
