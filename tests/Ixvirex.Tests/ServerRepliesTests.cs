using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	// The server stand-in's replies as the client reads them, from the account's state and data/.
	public class ServerRepliesTests
	{
		// A battle played since the last gift opens the new-user bonus of the day (flag 2): its Receive button takes it; the days' counted rewards read as counts.
		[Fact]
		public void TheNewUserBonusOfTheDayIsTakenAfterABattle()
		{
			var account = Game.Relogin(a => { a.TeachStep = -2; a.Battles = 1; a.BattlesAtLoginGift = 0; a.LoginGiftDays = 0; a.LastLoginGift = DateTime.MinValue; });
			int gmoney = account.GMoney;
			Game.RunUntil(() => Engine.FindByPath("Lobby/m_Info/NewUserBonusBtn").activeInHierarchy, 5, "the bonus button");
			Game.Player("click Lobby/m_Info/NewUserBonusBtn");
			Game.Frames(10);
			// Day 1's reward (InboxTable's first counted row, M03, Time -1) reads as a count, and its claim pays it.
			Assert.Equal("X 500", Game.Text("Lobby/UITop/NewUserBonusUI(Clone)/m_ScrollContainer/NewUserBonusItem(Clone)[1]/m_ObjNameText"));
			Game.Player("click Lobby/UITop/NewUserBonusUI(Clone)/m_ReceieveRewardBtn");
			Game.RunUntil(() => Client.Instance.SessionInfo.GMoney == gmoney + 500, 5, "the gift");
			Assert.Equal(1, account.LoginGiftDays);
		}

		// The lobby opens on data/LobbyAnnounce.json's announcement (which the back key closes) and lists the prompts of the
		// account's state; from the eighth battle on, the questionnaire, whose page the stand-in serves, is offered next: answered
		// (the page's submit), it is done on the server and thanked for.
		[Fact]
		public void TheLobbyShowsTheAnnouncementThePromptsAndTheQuestionnaire()
		{
			var account = Game.Relogin(a => { a.TeachStep = -2; a.Battles = 8; a.QuestionnaireDone = false; a.Inbox.Add(new GameServer.Gift { Bid = 9002, RewardNo = "M01", Num = 10 }); });
			Assert.Equal("New maps", Game.Text("Lobby/UITop/AnnounceUI(Clone)/m_Title"));
			Assert.Contains(Job.PromptData, p => p.Type == PromptType.gift_box);
			Game.RunUntil(() => Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.Localize("inf145"), 10, "the questionnaire");
			Game.Player("click Lobby/UITop/CheckBoxUI(Clone)/m_GotoBtn");
			Game.Player("submit");
			Game.RunUntil(() => Game.Text("Lobby/UITop/CheckBoxUI(Clone)/m_Message") == Localization2.Localize("inf146"), 10, "the thanks");
			Assert.True(account.QuestionnaireDone);
		}

		// A gift in the inbox gives the job bar its prompt (gift_box), which tells of the gift; its Go opens the inbox.
		[Fact]
		public void TheGiftPromptTellsOfTheInboxGiftAndGoesToTheInbox()
		{
			Game.Relogin(a => { a.TeachStep = -2; a.Battles = 0; a.Inbox.Clear(); a.Inbox.Add(new GameServer.Gift { Bid = 9003, RewardNo = "M01", Num = 10 }); });
			int row = 0;
			Game.RunUntil(() => (row = 1 + Array.FindIndex(Engine.FindByPath("Lobby/m_Job/m_ScrollContent").GetComponentsInChildren<JobBtn>(true), b => b.Prompt?.Type == PromptType.gift_box)) > 0, 10, "the prompt");
			Game.Player("click Lobby/m_Job/m_ScrollContent/m_JobBtnPrefab(Clone)[" + row + "]/m_Btn");
			Assert.Equal(Client.Instance.SessionInfo.Nickname + ", a gift waits in your inbox.", Game.Text("Lobby/m_Job/m_UpperText"));
			Game.Player("click Lobby/m_Job/m_GotoBtn");
			Game.RunUntil(() => Game.Text("Lobby/UITop/InboxUI(Clone)/m_InboxUI/m_ClipHelpper/DragPanel/m_Content/Item : 0/m_Title") == Localization2.Localize("inb001"), 5, "the inbox's gift");
		}
	}
}
