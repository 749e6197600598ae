/*
 * Opens the lobby screen that a link value points to. OpenLink(Link) casts the value to int and
 * forwards it to OpenLink(int). That method first asks CheckUIUnlock.CheckUnlock whether the
 * target is unlocked and stops if it is not. Otherwise a switch picks the screen. Some cases store
 * the link in Lobby.Instance.ActionWhenOpenGarage or ActionWhenOpenPrepareBattle and then open the
 * garage or the single-mode screen. Others call a panel's own open method. Values with no case,
 * including every 900-range member, do nothing once the check passes.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Tank.UI.V3;

public class AchievementLink : MonoBehaviour
{
	
	/// <summary>
	/// Members from None through NewbieLevelReward are numbered implicitly from 0 upward. Inserting
	/// a member among them shifts every later value, which matters because OpenLink also accepts
	/// raw ints. The last group carries explicit values from 900.
	/// </summary>
	public enum Link
	{
		None = 0,
		Garage,
		TankUpgrade,
		Decal,
		Paint,
		Weapon,
		Ranking,
		Magnet,
		Iap,
		
		DriverEquip,		//     = 9,
		NormalRecruit,		//    = 10,
		EliteRecruit,		//    = 11,
		PlayerInfo,			//   = 12,
		Legion,				//  	= 13,
		Mission,			//   = 14,	每日基地任務
		Battle,				//   = 15,	
		Url,				//    = 16,	先保留，有需要弄在開發
		Coupon,				// = 17,
		WeakBattle,			// = 18,
		Inbox,				// = 19,   郵件
		LegionChatChannel,	// = 20,   公會聊天頻道
		ContentUnlock,		// = 21,	內容解鎖
		MissionAchievement, // = 22,   每日基地任務成就目標
		RandomMission,      // = 23,  每日基地突發任務
		DriverList,			// =24, 車長列表
		Questionnaire,		//25, 問卷 
		DriverUpgrade,	//可連結到該車長界面(不同於Tank Upgrade)
		NewbieLevelReward,	//27 菜鳥坦克領取介面
		TeamMatchMode         = 900, //900 團隊戰
		BloodyBattleMode      = 901, //901 殺伐之戰
		MutliMode             = 902, //902 多人戰
		BeginnerFirstStoreReward = 903, //903 開通菜鳥一階段商城彈窗
		ExperienceMode        = 904, //904 體驗戰
		TacticModeDirectGO    = 905, //905 tactic mode opened directly (MainMode)
		LootMode              = 906, //906 loot game (MainMode)
		Skin                  = 907, //907 skin painting (Lobby2 unlock check)
	}

	public static void OpenLink(Link link)
	{
		// The typed overload only supplies the enum's numeric value; all checking and dispatch
		// happen in the int overload.
		OpenLink((int)link);
	}
	
	/// <summary>
	/// Because this overload takes raw ints, a number outside the enum is still cast to Link for
	/// the unlock check and then matches no case.
	/// </summary>
	public static void OpenLink(int link)
	{
		int level;
		//return system message
		if (!CheckUIUnlock.CheckUnlock((Link)link, out level, true)) return;

		switch (link)
		{
		case (int)Link.Garage:
			// Garage, TankUpgrade, Weapon, DriverList and DriverUpgrade all make the same garage
			// button call. They differ only in the value stored here first.
			Lobby.Instance.ActionWhenOpenGarage = link;
			Lobby.Instance.MainMenu.GaragaBtn_Click();
			break;
		case (int)Link.TankUpgrade:
			Lobby.Instance.ActionWhenOpenGarage = link;
			Lobby.Instance.MainMenu.GaragaBtn_Click();
			break;
		case (int)Link.Decal:
			// Decal, Paint and DriverEquip likewise differ only in the value stored in
			// ActionWhenOpenPrepareBattle before the single-mode screen opens.
			Lobby.Instance.ActionWhenOpenPrepareBattle = link;
			SingleModeUI.OpenAfterRemoveAll();
			break;
		case (int)Link.Paint:
			Lobby.Instance.ActionWhenOpenPrepareBattle = link;
			SingleModeUI.OpenAfterRemoveAll();
			break;
		case (int)Link.Weapon:
			Lobby.Instance.ActionWhenOpenGarage = link;
			Lobby.Instance.MainMenu.GaragaBtn_Click();
			break;
		case (int)Link.Ranking:
			Lobby.Instance.MainMenu.RankingBtn_Click();
			break;
		case (int)Link.Magnet:
			Ixvirex.Tank.UI.V3.SupplementUI.OpenUI(Ixvirex.Tank.UI.V3.SupplementUI.SupplementType.Magnet);
			break;
		case (int)Link.Iap:
			IapManagerUGUI.Open();
			break;
		case (int)Link.NormalRecruit:
			// NormalRecruit passes 1 and EliteRecruit passes 0. Both cases then show the home
			// button.
			RecruitMenuUGUI.OpenAfterRemoveAll(1);
			Lobby.Instance.Info.ShowHomeBtn(true);
			break;
		case (int)Link.EliteRecruit:
			RecruitMenuUGUI.OpenAfterRemoveAll(0);
			Lobby.Instance.Info.ShowHomeBtn(true);
			break;
		case (int)Link.DriverEquip: //招募完車長
			Lobby.Instance.ActionWhenOpenPrepareBattle = link;
			SingleModeUI.OpenAfterRemoveAll();
			break;
		case (int)Link.PlayerInfo:
			U_PersonalInfoUI.Open(U_PersonalInfoUI.PageType.Account);
			break;
		case (int)Link.Legion:
			U_Legion.Open(true);
			break;
		case (int)Link.Mission:
			// Mission, MissionAchievement and RandomMission open the same panel with 0, 1 and 2
			// respectively.
			U_Mission.Open(0);
			break;
		case (int)Link.Battle:
			// The Open call is skipped when SingleModeUI already reports IsOpen.
			if (!MonoSingleton<SingleModeUI>.Instance.IsOpen)
			{
				UIPanelManager.Open(MonoSingleton<SingleModeUI>.Instance);
			}
			break;
		// Url passes the unlock check like the others but opens nothing.
		case (int)Link.Url:
			break;
		case (int)Link.Coupon:
			CouponUGUI.Open(true);
			break;
		case (int)Link.WeakBattle: //弱勢戰役
			SingleModeUI.DirectOpenTacticMode();
			break;
		case (int)Link.Inbox: //郵件
			Ixvirex.Tank.UI.V3.InboxLogic.OpenUI();
			break;
		case (int)Link.LegionChatChannel: //公會聊天泡泡
			U_ChatManager.Open(U_ChatManager.SendChannel.Legion);
			break;
		case (int)Link.ContentUnlock: //內容解鎖
			Ixvirex.Tank.UI.V3.ContentUnlockUI.OpenUI();
			break;
		case (int)Link.MissionAchievement: //每日基地成就
			U_Mission.Open(1);
			break;
		case (int)Link.RandomMission: //每日突發任務
			U_Mission.Open(2);
			break;
		case (int)Link.DriverList://車長列表
			// This writes the enum constant rather than link, but the two are equal inside this
			// case.
			Lobby.Instance.ActionWhenOpenGarage = (int)Link.DriverList;
			Lobby.Instance.MainMenu.GaragaBtn_Click();
			break;
		case (int)Link.Questionnaire:
			Lobby.Instance.GetQuestionnaire();
			break;
		case (int)Link.DriverUpgrade:
			Lobby.Instance.ActionWhenOpenGarage = link;
			Lobby.Instance.MainMenu.GaragaBtn_Click();
			break;
		case (int)Link.NewbieLevelReward:
			NewbieLevelRewardUI.OpenUI();
			break;
		}
	}
}
