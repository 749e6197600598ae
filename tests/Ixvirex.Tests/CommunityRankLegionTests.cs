using System;
using System.Linq;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// Leaderboards, legions and friend rooms against the server stand-in.
	public class CommunityRankLegionTests
	{
		internal const string LegionWindow = "Lobby/UITop/LegionContainer(Clone)/";

		// The create page's name and tag, and its choice of who may join (choice: its toggle, else the page's own).
		static void CreateLegion(string name, string tag, string choice = null)
		{
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Game.Player("click " + LegionWindow + "Tabstrip/Tab0");
			if (choice != null)
				Game.Player("click " + LegionWindow + "CreateUI/" + choice);
			Game.Player("type " + LegionWindow + "CreateUI/NameTextbox " + name);
			Game.Player("type " + LegionWindow + "CreateUI/TagTextbox " + tag);
			Game.Player("click " + LegionWindow + "CreateUI/CreateBtn");
		}

		// A player at the legions' level with the money, in no legion, founds a legion named after the tag returned.
		static string FoundLegion(string choice = null)
		{
			string tag = Guid.NewGuid().ToString("N").Substring(0, 4);
			Game.Relogin(a => { a.Level = 10; a.GMoney = 20000; a.LegionId = "0"; });
			CreateLegion("Legion" + tag, tag, choice);
			Game.RunUntil(() => Client.Instance.SessionInfo.LegionID != "0", 5, "the legion");
			return tag;
		}

		// The legion's rank page (legion_rank_content_page, legion_rank_show_message) and its tournament page (legion_rank_explain_page) show the player's legion.
		[Fact]
		public void TheLegionsRankAndTournamentPagesShowThePlayersLegion()
		{
			string tag = FoundLegion();
			Game.Player("click " + LegionWindow + "Tabstrip/Tab1");
			Game.RunUntil(() => Game.Text(LegionWindow + "RankManager/MyLegionInfo/LegionName") == "Legion" + tag, 5, "the rank page");
			Assert.Contains(Engine.FindByPath(LegionWindow + "RankManager/ClipHelpper").GetComponentsInChildren<U_LegionRankItem>(), row => row.LegionName.text == "Raiders");
			string score = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account).BestScore.ToString();
			Game.Player("click " + LegionWindow + "Tabstrip/Tab2");
			Game.RunUntil(() => Game.Text(LegionWindow + "Tournament/MyLegionScore") == score, 5, "the tournament page");
		}

		// The legion's missions page lists every legion's missions (data/LegionMissions.json); one its members reached pays its reward.
		[Fact]
		public void TheLegionsMissionsPageListsItsMissionsAndPaysAReachedOne()
		{
			FoundLegion();
			var account = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			account.Battles = 5;
			account.DoneMissions.Clear();
			int money = account.GMoney;
			const string Row = LegionWindow + "MissionClip/DragPanel/m_Content/Item : 0/";
			Game.Player("click " + LegionWindow + "Tabstrip/Tab3");
			Game.RunUntil(() => Game.Text(Row + "TitleText") == "Legion: fight 5 battles together", 5, "the legion's missions");
			Assert.Equal("5/5", Game.Text(Row + "ProgressText"));
			Game.Player("click " + Row + "Button");
			Game.RunUntil(() => account.GMoney == money + 1500, 5, "the mission's money");
		}

		[Fact]
		public void TheHighScoreRankingShowsThePlayersPlaceAndScore()
		{
			string rival = "rival" + Guid.NewGuid().ToString("N").Substring(0, 6);
			Game.Server.Lobby.Add(rival, "password1", rival);
			Game.Server.Lobby.FindAccount(rival).BestScore = 2000000;
			Game.Relogin(a => { a.Level = 10; a.BestScore = 1900000; });
			Game.Player("click Lobby/m_MainMenu/RankingBtn");
			Game.Player("click Lobby/UIRoot/Leaderboard(Clone)/HighScoreLeaderboardBtn/SelectBtn");
			var information = UnityEngine.Object.FindObjectOfType<Ixvirex.Tank.UI.V3.Leaderboard.Information>();
			Game.RunUntil(() => information.ScoreLabel.text == "1900000", 5, "the player's score");
			Assert.Equal("#2", information.RankLabel.text);
			Assert.Equal("50", Game.Text("Lobby/UIRoot/Leaderboard(Clone)/InformationTab/Group1/m_Amount"));
		}

		// A player's row of the global ranking opens his profile (rank_player_info), whose world rank is his place there.
		[Fact]
		public void AProfileOpenedFromTheGlobalRankingShowsItsPlace()
		{
			Game.Relogin(a => a.Level = 10);
			const string Board = "Lobby/UIRoot/Leaderboard(Clone)/";
			Game.Player("click Lobby/m_MainMenu/RankingBtn");
			Game.Player("click " + Board + "GlobalLeaderboardBtn/SelectBtn");
			Game.Player("click " + Board + "Tab/Tab1");
			Ixvirex.Tank.UI.V3.Leaderboard.RankScrollItem row = null;
			Game.RunUntil(() => (row = Engine.FindByPath(Board + "RankTab").GetComponentsInChildren<Ixvirex.Tank.UI.V3.Leaderboard.RankScrollItem>().FirstOrDefault(r => r.Name.text.EndsWith("Rival"))) != null, 5, "rival's row");
			Game.Player("click " + Engine.PathOf(row.gameObject));
			Game.RunUntil(() => Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/MyStateUI/NickNameText") == "Rival", 5, "rival's profile");
			Assert.Equal(row.Rank.text, "#" + Game.Text("Lobby/UITop/PersonalInfoUI(Clone)/MyStateUI/WorldRankText"));
		}

		[Fact]
		public void CreatingALegionMakesThePlayerItsLeader()
		{
			string tag = FoundLegion();
			Assert.Equal((int)LegionMemberData.LegionPosition.Leader, Client.Instance.SessionInfo.LegionPosition);
			Assert.Equal("[" + tag + "] Legion" + tag, Game.Text(LegionWindow + "DetailUI/Name"));
		}

		[Fact]
		public void CreatingALegionWithoutEnoughMoneyShowsTheError()
		{
			Game.Relogin(a => { a.Level = 10; a.GMoney = 100; a.LegionId = "0"; });
			CreateLegion("Poor" + Guid.NewGuid().ToString("N").Substring(0, 4), "PR");
			Game.RunUntil(() => Game.Alerted("Not enough coins to found a legion."), 5, "the error");
			Assert.Equal("0", Client.Instance.SessionInfo.LegionID);
		}

		// A free legion (its Free choice at the founding) takes a player who applies at once; the leader's member list shows the member,
		// whose manage button and promotion (legion_personnel_changes) make them co-leader.
		[Fact]
		public void AMemberOfAFreeLegionIsPromotedInTheMemberList()
		{
			FoundLegion("FreeCheckbox");
			using var applicant = new OtherPlayer();
			applicant.Send("apply_legion", "[\"" + Client.Instance.SessionInfo.LegionID + "\",\"3\",\"" + applicant.Account + "\"]");
			Game.RunUntil(() => Game.Server.Lobby.FindAccount(applicant.Account).LegionId == Client.Instance.SessionInfo.LegionID, 5, "the new member");
			Game.Player("press Escape");
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			U_LegionMemberItem row = null;
			Game.RunUntil(() => (row = U_Legion.Instance.DetailUI.GetComponentsInChildren<U_LegionMemberItem>().FirstOrDefault(i => i.Name.text == applicant.Nick)) != null, 5, "the member's row");
			Game.Player("click " + Engine.PathOf(row.ManageBtn.gameObject));
			Game.Player("click " + Engine.PathOf(U_MemberManagement.Instance.PromotionBtn.gameObject));
			Game.RunUntil(() => row.Position.text == Localization2.GetLang("lgn038"), 5, "the co-leader");
		}

		// The other player founds a legion of the type (0 free, 1 vetting its applicants); the player, out of a legion, finds it
		// by name in the legion window's search and opens its detail.
		internal static void OpenOthersLegion(OtherPlayer other, string type, string name, string tag)
		{
			Game.Server.Lobby.FindAccount(other.Account).GMoney = 20000;
			other.Ask("create_legion", "[\"" + type + "\",\"" + name + tag + "\",\"" + tag + "\",\"\"]");
			Game.Relogin(a => { a.Level = 10; a.LegionId = "0"; });
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Game.Player("type " + LegionWindow + "SearchUI/SearchTextbox " + name + tag);
			Game.Player("click " + LegionWindow + "SearchUI/SearchBtn");
			U_LegionSearchItem row = null;
			Game.RunUntil(() => (row = U_Legion.Instance.SearchUI.GetComponentsInChildren<U_LegionSearchItem>().FirstOrDefault(i => i.Name.text.EndsWith(name + tag))) != null, 5, "the legion found");
			Game.Player("click " + Engine.PathOf(row.Btn.gameObject));
		}

		// A search that finds no legion, typed over the recommended list (recommend_legion), leaves none of that list's rows on screen.
		[Fact]
		public void ASearchFindingNoLegionLeavesNoRowsOnScreen()
		{
			string keyword = "None" + Guid.NewGuid().ToString("N").Substring(0, 6);
			Game.Relogin(a => { a.Level = 10; a.LegionId = "0"; });
			Game.Player("click Lobby/m_MainMenu/GuildBtn");
			Game.RunUntil(() => U_Legion.Instance.SearchUI.GetComponentsInChildren<U_LegionSearchItem>().Length > 0, 5, "the recommended legions");
			Game.Player("type " + LegionWindow + "SearchUI/SearchTextbox " + keyword);
			Game.Player("click " + LegionWindow + "SearchUI/SearchBtn");
			Game.RunUntil(() => Game.Text(LegionWindow + "SearchUI/TipLabel") == string.Format(Localization2.GetLang("lgn034"), keyword, 0), 5, "the search's answer");
			Game.Frames(5);
			Assert.Empty(U_Legion.Instance.SearchUI.GetComponentsInChildren<U_LegionSearchItem>());
		}

		// A player who found a free legion and joined it (the search detail's join) and opens the legion tab sees the legion, not the search.
		[Fact]
		public void AJoinedFreeLegionOpensOnItsOwnTab()
		{
			string tag = Guid.NewGuid().ToString("N").Substring(0, 4);
			using var other = new OtherPlayer();
			var founder = Game.Server.Lobby.FindAccount(other.Account);
			OpenOthersLegion(other, "0", "Free", tag);
			Game.Player("click " + LegionWindow + "SearchUI/DetailUI/JoinBtn");
			Game.Player("click " + LegionWindow + "Tabstrip/Tab0");
			Game.RunUntil(() => Client.Instance.SessionInfo.LegionID == founder.LegionId, 5, "the legion");
			Assert.Equal(0, U_Legion.Instance.Tabstrip.NowOpenPage);
			Assert.Equal("[" + tag + "] Free" + tag, Game.Text(LegionWindow + "DetailUI/Name"));
		}

		// A player who applies to a legion that vets its applicants waits on the application's countdown, and asks for the legion once.
		[Fact]
		public void AnApplicationWaitsOnItsCountdown()
		{
			using var other = new OtherPlayer();
			OpenOthersLegion(other, "1", "Vet", Guid.NewGuid().ToString("N").Substring(0, 4));
			int asked = 0;
			Client.DelegateGetLegionInfo seen = (code, error, data) => asked++;
			Client.Instance.OnGetLegionInfo += seen;
			Game.Player("click " + LegionWindow + "SearchUI/DetailUI/JoinBtn");
			Game.Frames(60);
			Client.Instance.OnGetLegionInfo -= seen;
			Assert.Equal(1, asked);
			Assert.StartsWith("23h", Game.Text(LegionWindow + "VerifyingUI/Countdown"));
			Assert.Empty(TextsTests.RawKeys());
			Game.Player("click " + LegionWindow + "VerifyingUI/CancelBtn");
			Game.RunUntil(() => U_Legion.Instance.LegionStatus == LegionStatus.NoLegion, 5, "the application withdrawn");
		}

		[Fact]
		public void ALegionBattleRoomNeedsALegion()
		{
			ChatRoomTests.OpenMultiMode(a => a.LegionId = "0");
			Game.Player("click MultiModeUI/m_LegionBattleBtn");
			Game.RunUntil(() => Game.Alerted(Localization2.Localize("inf138")), 5, "the alert");
			Assert.Equal("", Game.Text("Lobby/UITop/MultiRoomUI(Clone)/m_RoomId"));
		}
	}
}
