// Stand-in for the Unity player: the start. It holds the scene table (each scene's root objects and their
// components, as the scenes that the first commit does not ship would hold them), loads the first scene,
// runs the frame loop and reads typed input: click PATH, type PATH TEXT, press KEY [SECONDS], drag PATH DX DY, submit, wait SECONDS, dump, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Ixvirex.Tank.UI.V3;

public static class UnityPlayer
{
	const float FrameSeconds = 1f / 30f;

	// A scene's event system with the input modules a Unity scene of the time held (the mouse's, then the touch screen's).
	static readonly (string, bool, string[]) EventSystemRoot =
		("EventSystem", false, new[] { "UnityEngine.EventSystems.EventSystem", "UnityEngine.EventSystems.StandaloneInputModule", "UnityEngine.EventSystems.TouchInputModule" });

	// Scene name -> its root objects, each with its components (game types named as the scene would hold them).
	static readonly (string scene, (string root, bool persistent, string[] components)[] roots)[] Scenes =
	{
		("NewLoad", new[] {
			("Socket", true, new[] { "Ixvirex.Networking.NetworkManager", "ClientObserver" }),
			EventSystemRoot,
			("Load", false, new[] { "Ixvirex.Tank.UI.V3.Load" }) }),
		("NewLogin", new[] { EventSystemRoot, ("Login", false, new[] { "Ixvirex.Tank.UI.V3.Login" }), ("SwitchServer", false, new[] { "Ixvirex.Tank.UI.V3.SwitchServer" }) }),
		("NewLobby", new[] { EventSystemRoot, ("SceneRoot", false, new[] { "UnityEngine.Animator" }), ("Main Camera", false, new[] { "UnityEngine.Camera", "ScreenOverlay" }),
			("MultiModeUI", false, new[] { "Ixvirex.Tank.UI.V3.MultiModeUI" }),
			("LobbyScene", false, new[] { "Ixvirex.Tank.UI.V3.LobbySceneAnimator", "Ixvirex.Tank.UI.V3.Reborn" }), ("UGuiCamOrbit", false, new[] { "UGuiCamOrbit" }), ("Lobby", false, new[] { "Ixvirex.Tank.UI.V3.Lobby", "Ixvirex.Tank.UI.V3.WaitingProcessManager", "ChatManager", "Ixvirex.Tank.UI.V3.CommunityMenu" }), ("UIPanelManager", false, new[] { "Ixvirex.Tank.UI.V3.UIPanelManager" }), ("SingleModeUI", false, new[] { "Ixvirex.Tank.UI.V3.SingleModeUI" }), ("LobbyAlertUI", false, new[] { "Ixvirex.Tank.UI.V3.LobbyAlertUI" }), ("Lobby2", false, new[] { "Lobby2", "Ixvirex.Tank.UI.V3.Lobby2Blocker", "Ixvirex.Tank.UI.Driver.Filter.DriverFilterBtn" }),
			// The old (DFGUI) lobby's alert, whose messages Lobby2's parts (Driver2, ChatManager) still send.
			("LobbyAlert", false, new[] { "LobbyAlert" }) }),
		("Transition", new[] { ("Transition", false, new[] { "Transition" }) }),
		// The tactics mode: its canvas (the menu and panels), then the war map loaded additively (TacticWorld).
		("Tactics", new[] { EventSystemRoot, ("TacticsCanvas", false, new[] { "TacticsUI" }) }),
		("TacticWorld", new[] { ("TacticWorld", false, new[] { "TacticsMap" }) }),
		// A tactics battle's playback maps (TacticMap001 ..., as the weak_battle's terrain names them): the stage with its camera and areas.
		("TacticMap001", new[] { EventSystemRoot, ("TacticStage", false, new[] { "TacticStage" }) }),
		("TacticMap002", new[] { EventSystemRoot, ("TacticStage", false, new[] { "TacticStage" }) }),
		("Menu", new[] { ("Menu", false, new[] { "MenuUI" }) }),
		// The Judge (battle server): start it in the folder holding Setting.xml, with --scene Judge.
		("Judge", new[] { ("Socket", true, new[] { "Ixvirex.Networking.NetworkManager", "JudgeStart" }) }),
	};

	// The assets that the scenes' serialized fields name: "Type.field" -> a path under data/Resources.
	static readonly System.Collections.Generic.Dictionary<string, string> SceneAssets = new System.Collections.Generic.Dictionary<string, string>
	{
		{ "Job.PromptCsv", "Csv/Prompt" },
		{ "U_NationSelector.textAsset", "Csv/Nation" },
		{ "MyAccountUI.m_NationTextAsset", "Csv/Nation" },
		{ "Login.m_CheckBoxPrefab", "Prefab/Lobby3/CheckBoxUI" },
		{ "LevelLoader.CameraPrefab", "Prefab/TankCamera" },
		{ "LevelLoader.UGUIPrefab", "UGUIPrefab/TankUI" },
		{ "LevelLoader.GameEffectPrefab", "Prefab/GameEffectMgr" },
		{ "GameFlowMgr.NetworkManagerPrefab", "Prefab/NetworkManager" },
		{ "RecruitFlowMgrUGUI.m_AirshipPrefab", "Prefab/RecruitUI/RecruitAirship" },
		// The rows the drivers' filter, skill overview and buff list add: an ability's checkbox, a skill's row, a buff's row.
		{ "DriverFilter.EffectCheckboxPrefab", "Prefab/Lobby3/DriverEffectCheckbox" },
		{ "DriverSkillOverviewUI.m_SkillPrefab", "Prefab/Lobby3/DriverSkillOverviewUI/SkillItem" },
		{ "DriverBuffInfo.m_ItemPrefab", "Prefab/Lobby3/DriverBuffInfoItem" },
	};

	// The prefabs under data/Resources that no file holds, with the game components the shipped prefab carries
	// (where the code does not ask for its root component by GetComponent): path -> components, "Child/Type" for one on its own child.
	static readonly System.Collections.Generic.Dictionary<string, string[]> Prefabs = new System.Collections.Generic.Dictionary<string, string[]>
	{
		{ "Prefab/Lobby3/CheckBoxUI", new[] { "Ixvirex.Tank.UI.V3.CheckBoxUI" } },
		{ "Prefab/Lobby3/ProcessUI/ProcessUI", new[] { "Ixvirex.Tank.UI.V3.ProcessUI" } },
		{ "Prefab/UI/LanucherUIManager", new[] { "LanucherUIManager" } },
		{ "Prefab/Lobby3/RegisterUI/RegisterUI", new[] { "Ixvirex.Tank.UI.V3.RegisterUI" } },
		// The lobby's map download (V3 Lobby adds it to UITop).
		{ "Prefab/Lobby3/MapDownloader", new[] { "Ixvirex.Tank.UI.V3.MapDownloader" } },
		// The battle: the level loader's game flow, camera, HUD and effects, and the network manager the Judge instantiates.
		{ "Prefab/Lobby3/MatchUI/BattleMatchUI", new[] { "Ixvirex.Tank.UI.V3.BattleMatchUI" } },
		{ "Prefab/GameFlowMgr", new[] { "GameFlowMgr" } },
		{ "Prefab/TankCamera", new[] { "TankCamera" } },
		{ "UGUIPrefab/TankUI", new[] { "U_TankUIManager", "U_TankInput", "TankUIMgr", "FrontSight/U_FrontSight", "SpSwitch/U_SpSwitch", "U_BattleAlertManager", "BattleInfoInGame/U_BattleInfoInGame", "ScreenIconContainer/U_ScreenIconContainer", "U_UIHitManager", "U_BattleKillMsgManager", "BattleMsg/U_BattleMsgManager", "ComboHit/U_ComboHitUI", "DfRespawnUI", "U_GameInfoUI", "GamePauseAll/U_GamePauseUI" } },
		// The battle tutorial (BattleTutorialPanel under the HUD's BattleTutorialPanel), its counted steps each on its own child.
		{ "UGUIPrefab/UI/BattleTutorial", new[] { "BattleTutorialPanel", "TurnTurret/BattleTutorial_TurnTurret", "Controller/BattleTutorial_Controller", "Fire/BattleTutorial_Fire", "SpFire/BattleTutorial_SpFire", "SwitchSp/BattleTutorial_SwitchSp" } },
		// The gun's laser sight (U_FrontSight parents it to the barrel and hides its first child).
		{ "Effect/SightDirection", new[] { "UnityEngine.LineRenderer", "Dot/UnityEngine.Transform" } },
		{ "Prefab/GameEffectMgr", new[] { "GameEffectMgr" } },
		{ "Prefab/NetworkManager", new[] { "UnityEngine.NetworkView", "NetworkFoo", "RPCManager", "PowerUpItemManager" } },
		// Garage, battle preparation, drivers and recruit.
		{ "Prefab/Lobby3/GaragePortal", new[] { "Ixvirex.Tank.UI.V3.GaragePortal" } },
		{ "Prefab/Lobby3/TankInfoUI", new[] { "Ixvirex.Tank.UI.V3.TankInfoUI" } },
		{ "Prefab/Lobby3/Garage", new[] { "Ixvirex.Tank.UI.V3.Garage" } },
		{ "Prefab/Lobby3/Upgrade", new[] { "Ixvirex.Tank.UI.V3.Upgrade" } },
		{ "Prefab/Lobby3/FinishUpgradeDialog/FinishUpgradeDialog", new[] { "Ixvirex.Tank.UI.V3.FinishUpgradeDialog" } },
		{ "Prefab/Lobby3/BattlePrepare", new[] { "Ixvirex.Tank.UI.V3.BattlePrepare" } },
		{ "Prefab/Lobby3/DecalPaint", new[] { "Ixvirex.Tank.UI.V3.DecalPaint" } },
		{ "Prefab/Lobby3/SelectTankDriversUI/SelectTankDriversUI", new[] { "Ixvirex.Tank.UI.V3.SelectTankDriversUI" } },
		{ "Prefab/Lobby3/SubWeaponUI/SubWeaponUI", new[] { "Ixvirex.Tank.UI.V3.SubWeaponUI" } },
		{ "Prefab/Lobby3/SubWeaponSelector/SubWeaponSelectorUI", new[] { "Ixvirex.Tank.UI.V3.SubWeaponSelectorUI" } },
		{ "Prefab/Lobby3/SubWeaponSelector/SubWeaponSelectorItem", new[] { "Ixvirex.Tank.UI.V3.SubWeaponItemUI" } },
		{ "Prefab/Lobby3/DriverPortal/DriverPortal", new[] { "Ixvirex.Tank.UI.V3.DriverPortal" } },
		{ "Prefab/Lobby3/DriverListUI/DriverListUI", new[] { "Ixvirex.Tank.UI.V3.DriverListUI" } },
		{ "Prefab/Lobby3/DriverListUI/DriverListDetailUI", new[] { "Ixvirex.Tank.UI.V3.DriverListDetailUI" } },
		{ "Prefab/Lobby3/DriverManagerUI/DriverManagerUI", new[] { "Ixvirex.Tank.UI.V3.DriverManagerUI" } },
		{ "Prefab/Lobby3/DriverCombineUI/DriverCombineUI", new[] { "Ixvirex.Tank.UI.V3.DriverCombineUI" } },
		{ "Prefab/Lobby3/DriverLevelUpUI/DriverLevelUpUI", new[] { "Ixvirex.Tank.UI.V3.DriverLevelUpUI" } },
		{ "Prefab/Lobby3/DriverScoreUpgradeUI/DriverScoreUpgradeUI", new[] { "Ixvirex.Tank.UI.V3.DriverScoreUpgradeUI" } },
		{ "Prefab/Lobby3/DriverGalleryUI/DriverGalleryUI", new[] { "Ixvirex.Tank.UI.V3.DriverGalleryUI" } },
		{ "Prefab/Lobby3/DriverPreviewUI/DriverPreviewUI", new[] { "Ixvirex.Tank.UI.V3.DriverPreviewUI" } },
		{ "Prefab/Lobby3/DriverGalleryDetailUI/DriverGalleryDetailUI", new[] { "Ixvirex.Tank.UI.V3.DriverGalleryDetailUI" } },
		{ "Prefab/Lobby3/DriverFilter", new[] { "Ixvirex.Tank.UI.V3.DriverFilter" } },
		{ "Prefab/Lobby3/DriverEffectCheckbox", new[] { "Ixvirex.Tank.UI.V3.DriverEffectCheckbox" } },
		{ "Prefab/Lobby3/DriverSkillOverviewUI/DriverSkillOverviewUI", new[] { "Ixvirex.Tank.UI.V3.DriverSkillOverviewUI" } },
		{ "Prefab/Lobby3/DriverSkillOverviewUI/SkillItem", new[] { "Ixvirex.Tank.UI.V3.SkillItem" } },
		{ "Prefab/Lobby3/DriverBuffInfo", new[] { "Ixvirex.Tank.UI.V3.DriverBuffInfo" } },
		{ "Prefab/Lobby3/DriverBuffInfoItem", new[] { "Ixvirex.Tank.UI.V3.DriverBuffInfoItem" } },
		{ "Prefab/Lobby3/MakeMoneyTipUI/MakeMoneyTipUI", new[] { "Ixvirex.Tank.UI.V3.MakeMoneyTipUI" } },
		{ "Prefab/Lobby3/PowerUpTipUI/PowerUpTipUI", new[] { "Ixvirex.Tank.UI.V3.PowerUpTipUI" } },
		{ "Prefab/RecruitUI/RecruitMenuUGUI", new[] { "Ixvirex.Tank.UI.V3.RecruitMenuUGUI" } },
		{ "Prefab/RecruitUI/RecruitFlowMgrUGUI", new[] { "Ixvirex.Tank.UI.V3.RecruitFlowMgrUGUI" } },
		{ "Prefab/RecruitUI/RecruitResultUGUI", new[] { "Ixvirex.Tank.UI.V3.RecruitResultUGUI" } },
		{ "Prefab/RecruitUI/RecruitCheckDialogUGUI", new[] { "Ixvirex.Tank.UI.V3.RecruitCheckDialogUGUI" } },
		{ "Prefab/RecruitUI/RecruitAirship", new[] { "Ixvirex.Tank.UI.V3.RecruitStageMgrUGUI" } },
		{ "Prefab/RecruitUI/RecruitDriverView", new[] { "Ixvirex.Tank.UI.V3.RecruitDriverView" } },
		{ "Prefab/Lobby3/NewAnnounceUI/NewAnnounceUI", new[] { "Ixvirex.Tank.UI.V3.NewAnnounceUI" } },
		{ "Prefab/Lobby3/AnnounceUI/AnnounceUI", new[] { "Ixvirex.Tank.UI.V3.AnnounceUI" } },
		{ "Prefab/Lobby3/QuestionnaireUI/QuestionnaireUI", new[] { "Ixvirex.Tank.UI.V3.QuestionnaireUI" } },
		{ "Prefab/Lobby3/DailyBonusUI/DailyBonusUI", new[] { "Ixvirex.Tank.UI.V3.DailyBonusUI" } },
		{ "Prefab/Lobby3/NewUserBonusUI/NewUserBonusUI", new[] { "Ixvirex.Tank.UI.V3.NewUserBonusUI" } },
		{ "Prefab/Lobby3/NewbieLevelRewardUI/NewbieLevelRewardUI", new[] { "Ixvirex.Tank.UI.V3.NewbieLevelRewardUI" } },
		{ "Prefab/Lobby3/NewbiePettyGiftUI/NewbiePettyGiftUI", new[] { "Ixvirex.Tank.UI.V3.NewbiePettyGiftUI" } },
		{ "Prefab/Lobby3/FirstStoreRewardUI/FirstStoreRewardUI", new[] { "Ixvirex.Tank.UI.V3.FirstStoreRewardUI" } },
		{ "Prefab/UI/CouponUGUI", new[] { "Ixvirex.Tank.UI.V3.CouponUGUI" } },
		{ "Prefab/Lobby3/ContentUnlockUI/ContentUnlockUI", new[] { "Ixvirex.Tank.UI.V3.ContentUnlockUI" } },
		{ "Prefab/Lobby3/ItemDetailUI", new[] { "Ixvirex.Tank.UI.V3.ItemDetailUI" } },
		{ "Prefab/Lobby3/LobbyOptionUI/LobbyOptionUI", new[] { "Ixvirex.Tank.UI.V3.LobbyOptionUI" } },
		// The invite window's two pages: the player's own code and its shares, and entering a friend's code.
		{ "Prefab/Lobby3/InviteUI/InviteUI", new[] { "Ixvirex.Tank.UI.V3.InviteUI", "InvitePage1/Ixvirex.Tank.UI.V3.InvitePage1", "InvitePage2/Ixvirex.Tank.UI.V3.InvitePage2" } },
		{ "Prefab/Lobby3/LobbyTutorial/LobbyTutorial", new[] { "Ixvirex.Tank.UI.V3.TeachManager" } },
		{ "Prefab/UI/Iap/uGui/IapUI_uGui", new[] { "Ixvirex.Tank.UI.V3.IapManagerUGUI" } },
		{ "Prefab/Lobby3/SupplementUI/SupplementUI", new[] { "Ixvirex.Tank.UI.V3.SupplementUI" } },
		{ "Prefab/Lobby3/VipUI/VipUI", new[] { "Ixvirex.Tank.UI.V3.VipUI" } },
		{ "UGUIPrefab/UI/Mission", new[] { "Ixvirex.Tank.UI.V3.U_Mission" } },
		{ "UGUIPrefab/UI/U_RewardUI", new[] { "Ixvirex.Tank.UI.V3.U_RewardUI" } },
		{ "Prefab/Lobby3/InboxUI/InboxUI", new[] { "Ixvirex.Tank.UI.V3.InboxLogic" } },
		{ "Prefab/Lobby3/Community/CommunityUI", new[] { "Ixvirex.Tank.UI.V3.CommunityUI" } },
		{ "Prefab/Lobby3/Community/SendMailUI", new[] { "Ixvirex.Tank.UI.V3.SendMailUI" } },
		{ "UGUIPrefab/UI/U_ChatManager", new[] { "U_ChatManager" } },
		{ "Prefab/Lobby3/Leaderboard", new[] { "Ixvirex.Tank.UI.V3.Leaderboard.Leaderboard" } },
		{ "UGUIPrefab/UI/LegionContainer", new[] { "Ixvirex.Tank.UI.V3.U_Legion" } },
		{ "Prefab/Lobby3/BattleModeUI/MultiRoomUI", new[] { "Ixvirex.Tank.UI.V3.MultiRoomUI" } },
		{ "Prefab/Lobby3/BattleModeUI/NumberPadUI", new[] { "Ixvirex.Tank.UI.V3.NumberPadUI" } },
		{ "Prefab/Lobby3/BattleModeUI/RoomKickUI", new[] { "Ixvirex.Tank.UI.V3.RoomKickUI" } },
		{ "Prefab/Lobby3/BattleModeUI/RoomInviteUI", new[] { "Ixvirex.Tank.UI.V3.RoomInviteUI" } },
		{ "Prefab/Lobby3/ExperienceModeUI/ExperienceModeUI", new[] { "Ixvirex.Tank.UI.V3.ExperienceModeUI" } },
		{ "UGUIPrefab/UI/PersonalInfoUI", new[] { "Ixvirex.Tank.UI.V3.U_PersonalInfoUI" } },
		{ "UGUIPrefab/UI/U_CreateProfileUI", new[] { "Ixvirex.Tank.UI.V3.U_CreateProfileUI" } },
		{ "Prefab/Lobby3/AccountBinding/AccountBinding", new[] { "Ixvirex.Tank.UI.V3.AccountBinding" } },
		{ "Prefab/Lobby3/AccountBinding/AccountBindingAction", new[] { "Ixvirex.Tank.UI.V3.AccountBindingAction" } },
		{ "Prefab/Lobby3/AccountBinding/AccountBindingDialog", new[] { "Ixvirex.Tank.UI.V3.AccountBindingDialog" } },
		{ "UGUIPrefab/UI/U_NationSelector", new[] { "Ixvirex.Tank.UI.V3.U_NationSelector" } },
		// The loot game and the tactics mode (its root, kept across the Tactics scenes).
		{ "Prefab/Lobby3/LootGame/LootGame", new[] { "Ixvirex.Tank.UI.V3.LootGame" } },
		{ "Prefab/Lobby3/LootGame/LootGameBuyAP", new[] { "Ixvirex.Tank.UI.V3.LootGameBuyAP" } },
		{ "Prefab/Lobby3/LootGame/LootGameChooseEnemy", new[] { "Ixvirex.Tank.UI.V3.LootGameChooseEnemy" } },
		{ "Prefab/Lobby3/LootGame/LootGameChooseFriend", new[] { "Ixvirex.Tank.UI.V3.LootGameChooseFriend" } },
		{ "Prefab/Lobby3/LootGame/LootGameRank", new[] { "Ixvirex.Tank.UI.V3.LootGameLeaderboard" } },
		{ "Prefab/Lobby3/LootGame/LootGameRedeem", new[] { "Ixvirex.Tank.UI.V3.LootGameRedeem" } },
		{ "Prefab/Lobby3/LootGame/BattleReport/LootGameBattleReport", new[] { "Ixvirex.Tank.UI.V3.LootGameBattleReport" } },
		{ "Tactics/Prefabs/Tactics", new[] { "Tactics" } },
		// A tactics battle's playback: its manager and its canvas.
		{ "Tactics/Prefabs/PerformScript", new[] { "TacticPerformManager" } },
		{ "Tactics/Prefabs/PerformCanvas", new[] { "TacticBattleUIManager" } },
		{ "Tank/TankTII/TankTII", new[] { "TankParts" } },
	};

	// The concrete widget a scene holds where a serialized field names an abstract type.
	static readonly System.Collections.Generic.Dictionary<Type, Type> ConcreteTypes = new System.Collections.Generic.Dictionary<Type, Type>
	{
		{ typeof(DaikonForge.Tween.Components.TweenComponentBase), typeof(DaikonForge.Tween.Components.TweenFloatProperty) },
	};

	// The options' button layout's buttons: the move pad, then the right-hand fire, telescope and sub-weapon ones.
	static readonly string[] LayoutButtons = { "m_MoveBtn", "m_MainFireBtn", "m_TelescopeBtn", "m_SpFirePanel" };

	// Serialized values that the scenes' objects hold beyond blank placeholders: "Type.field" -> the value, made for the component.
	static readonly System.Collections.Generic.Dictionary<string, Func<Component, object>> SceneValues = new System.Collections.Generic.Dictionary<string, Func<Component, object>>
	{
		{ "SingleModeUI.OriginButtonList", ModeCards },
		{ "SingleModeObj.m_Button", card => card.gameObject.AddComponent<UnityEngine.UI.Button>() },
		{ "SingleModeObj.m_Rect", card => card.transform },
		{ "ExperienceModeUI.ModeList", ui => new System.Collections.Generic.List<ExperienceModeItem> { ExperienceLevel(ui, 1), ExperienceLevel(ui, 2), ExperienceLevel(ui, 3) } },
		{ "LobbyAlertUI.Messages", alerts => new System.Collections.Generic.List<Ixvirex.Tank.UI.V3.LobbyAlertMessage> { Child<Ixvirex.Tank.UI.V3.LobbyAlertMessage>(alerts, "Message0"), Child<Ixvirex.Tank.UI.V3.LobbyAlertMessage>(alerts, "Message1"), Child<Ixvirex.Tank.UI.V3.LobbyAlertMessage>(alerts, "Message2"), Child<Ixvirex.Tank.UI.V3.LobbyAlertMessage>(alerts, "Message3") } },
		{ "LobbyAlert.Messages", alerts => new System.Collections.Generic.List<LobbyAlertMessage>(Children<LobbyAlertMessage>(alerts, "Message", 4)) },
		{ "LobbyAlert.IapDialog", alerts => { var dialog = Child<dfControl>(alerts, "IapDialog"); dialog.IsVisible = false; return dialog; } },
		{ "CheckBoxUI.m_CancelBtn", box => InspectorButton(box, "m_CancelBtn", ((Ixvirex.Tank.UI.V3.CheckBoxUI)box).OnCancelBtnClick) },
		{ "CheckBoxUI.m_GotoBtn", box => InspectorButton(box, "m_GotoBtn", ((Ixvirex.Tank.UI.V3.CheckBoxUI)box).OnGotoBtnClick) },
		// The recruit menu's own canvas, on its root, which it turns off to close: a closed menu's buttons take no pointer.
		{ "RecruitMenuUGUI.m_UICanvas", RootCanvas },
		// Its drag panel's two pages: the elite recruit (0) and the normal one (1), which a link opens (AchievementLink).
		{ "DragPanel.m_Panels", drag => Children<RectTransform>(drag, "Page", 2) },
		// The recruit's check dialog's canvas too, and the drivers' hub's canvas group: closed or faded, they take no click.
		{ "RecruitCheckDialogUGUI.m_UICanvas", RootCanvas },
		{ "DriverPortal.RootCanvasGroup", RootGroup },
		{ "RecruitCheckDialogUGUI.m_CardInfo", dialog => new RecruitCheckDialogUGUI.CardInfo { CardGo = Child<Transform>(dialog, "CardGo").gameObject } },
		{ "RecruitDriverView.m_AbilityItems", view => new[] { Ability(view, 1), Ability(view, 2), Ability(view, 3) } },
		// The recruited driver's view: the one canvas on its root, which it opens and closes and whose state the recruit waits on,
		// and its close button (a back button: the recruit locks the back key).
		{ "RecruitDriverView.m_UICanvas", RootCanvas },
		{ "RecruitDriverView.m_Canvas", view => { Child<ReturnButton>(view, "CloseBtn"); return RootCanvas(view); } },
		// The loading screen's download warning starts hidden (a failed download shows it), with its texts.
		{ "Warning.m_CanvasGroup", ClosedGroup },
		{ "Warning.m_TitleLabel", warning => PlainLabel(warning, "m_TitleLabel", "Download failed") },
		{ "Warning.m_MessageLabel", warning => PlainLabel(warning, "m_MessageLabel", "The game data could not be downloaded. Check the connection and try again.") },
		// The drivers' dismiss confirmation starts hidden (a Dismiss opens it).
		{ "DismissCheck.m_CanvasGroup", ClosedGroup },
		// The recruit's unlock bar: its pointer down and up go through a UIEventReceiver to the screen.
		{ "RecruitFlowMgrUGUI.m_Slider", flow => { var slider = Child<UnityEngine.UI.Slider>(flow, "m_Slider"); slider.gameObject.AddComponent<UIEventReceiver>(); return slider; } },
		{ "UIEventReceiver.m_TargetGo", receiver => receiver.transform.parent.gameObject },
		{ "RecruitCheckDialogUGUI.m_CostInfo", dialog => new RecruitCheckDialogUGUI.CostInfo { Icon = Child<UnityEngine.UI.Image>(dialog, "Icon"), CostText = Child<UnityEngine.UI.Text>(dialog, "CostText") } },
		// The achievements' tab and the window's return button carry the lobby tutorial's tags; each tab shows its page (the activities,
		// the achievements, the daily missions) and hides the others.
		{ "U_Mission.TabGroup", mission => { var strip = (UnityEngine.UI.UGUITab)TabStrip(mission, "TabGroup", 3); strip.transform.Find("Tab1").gameObject.tag = "AchievementBtn";
			var window = (Ixvirex.Tank.UI.V3.U_Mission)mission;
			foreach (var tab in strip.Tabs) { int page = tab.PageNum; tab.onValueChanged.AddListener(on => { if (!on) return; window.AcitityPanel.gameObject.SetActive(page == 0);
				window.AchievemnetPanel.gameObject.SetActive(page == 1); window.MissionPanel.gameObject.SetActive(page == 2); }); }
			Tagged<ReturnButton>(mission, "ReturnBtn", "MissionReturnBtn"); return strip; } },
		// The new-user bonus's reward animation, set in the prefab to show that bonus.
		{ "NewUserBonusUI.m_ReceieveAnimate", ui => { var animate = Child<ReceieveAnimate>(ui, "m_ReceieveAnimate"); animate.m_ReceieveType = ReceieveAnimate.ReceieveType.NewUserBonus; return animate; } },
		{ "Garage2.Tweens", garage => new System.Collections.Generic.List<Lobby2TweenPosition> { Child<Lobby2TweenPosition>(garage, "Tween") } },
		{ "Upgrade2.Tweens", upgrade => new System.Collections.Generic.List<Lobby2TweenPosition> { UpgradeTween(upgrade) } },
		// The upgrade page's gold button with the prefab's sprite (Refresh sets only the coin button's); the finish dialog starts closed.
		{ "Upgrade.UpgradeByCashBtn", upgrade => { var image = Child<UnityEngine.UI.Image>(upgrade, "UpgradeByCashBtn"); image.ChangerSprite("Common-btn_use"); return image.gameObject.AddComponent<UnityEngine.UI.Button>(); } },
		{ "FinishUpgradeDialog.m_Canvas", ClosedRootCanvas },
		// The garage's skin slots (a tank holds up to two skins).
		{ "SkinManager.Buttons", skins => skins is Ixvirex.Tank.UI.V3.SkinManager ? new System.Collections.Generic.List<Ixvirex.Tank.UI.V3.SkinButton>(Children<Ixvirex.Tank.UI.V3.SkinButton>(skins, "SkinButton", 2)) : null },
		// The tank's stars: a frame and a fill per star, a tank's Star (1 to 5) and four more for its upgrades.
		{ "TankInfoUI.StarFrames", info => info is global::TankInfoUI ? null : Children<UnityEngine.UI.Image>(info, "StarFrame", 9) },
		{ "TankInfoUI.Stars", info => info is global::TankInfoUI ? null : Children<UnityEngine.UI.Image>(info, "Star", 9) },
		// Its buff list opens the buffs' page on a tap and scrolls on a drag.
		{ "TankInfoUI.DriverBuffs", info => { if (info is global::TankInfoUI) return null; var buffs = Child<UnityEngine.UI.Text>(info, "DriverBuffs"); var trigger = buffs.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
			trigger.delegates.Add(TriggerEntry(UnityEngine.EventSystems.EventTriggerType.PointerClick, data => ((Ixvirex.Tank.UI.V3.TankInfoUI)info).EventTriggerClick()));
			trigger.delegates.Add(TriggerEntry(UnityEngine.EventSystems.EventTriggerType.Drag, ((Ixvirex.Tank.UI.V3.TankInfoUI)info).EventTriggerDrag)); return buffs; } },
		// The drivers' filter is its own root (closed, GetData keeps its last choice); its orders (OrderBy), in one radio group, and its ranks 1 to 5.
		{ "DriverFilter.RootContainer", filter => filter.transform },
		{ "DriverFilter.OrderByCheckboxes", filter => filter is DriverFilter ? FilterOrders(filter) : null },
		{ "DriverFilter.RankCheckboxes", filter => { if (!(filter is DriverFilter)) return null; var ranks = Children<UnityEngine.UI.Toggle>(filter, "Rank", 5);
			for (int i = 0; i < ranks.Length; i++) Child<UnityEngine.UI.Text>(ranks[i], "Label").text = (i + 1).ToString(); return new System.Collections.Generic.List<UnityEngine.UI.Toggle>(ranks); } },
		// An ability's checkbox, its label inside its toggle.
		{ "DriverEffectCheckbox.CheckBox", item => { if (!(item is DriverEffectCheckbox)) return null; var toggle = Child<UnityEngine.UI.Toggle>(item, "CheckBox"); Child<UnityEngine.UI.Text>(toggle, "Label"); return toggle; } },
		// The skill overview's crew figures and a skill row's points, a slot for each of up to four drivers (SkillInfo.PointList).
		{ "DriverSkillOverviewUI.m_DriverImage", ui => Children<UnityEngine.UI.Image>(ui, "m_DriverImage", 4) },
		{ "SkillItem.m_SkillPoint", item => Children<UnityEngine.UI.Text>(item, "m_SkillPoint", 4) },
		// Stars lit by a number: a sub-weapon's detail (its level) and a recruit's rating bar (the driver's rank), five each.
		{ "SubWeaponDetail.m_StarList", detail => Children<UnityEngine.UI.Image>(detail, "Star", 5) },
		{ "RatingBarUGUI.m_Stars", bar => Children<UnityEngine.UI.Image>(bar, "Star", 5) },
		{ "TankInfoUI.Tweens", info => new System.Collections.Generic.List<TweenRectTransformAnchoredPosition> { Child<TweenRectTransformAnchoredPosition>(info, "Tween") } },
		{ "LeaderboardBtn.GroupSprites", button => new Sprite[5] },
		{ "Leaderboard.Tab", board => TabStrip(board, "Tab", 2) },
		{ "U_Legion.Tabstrip", legion => TabStrip(legion, "Tabstrip", 5) },
		{ "U_PersonalInfoUI.Tab", info => TabStrip(info, "Tab", 2) },
		// The flag selector: a button per region (wired to ShowNationsInRegion), the nation list inside the nation page.
		{ "U_NationSelector.RegionPanel", NationRegions },
		{ "U_NationSelector.NationScrollPanel", selector => Child<UnityEngine.UI.ScrollRect>(((U_NationSelector)selector).NationPanel, "NationScrollPanel") },
		// The login's server list: a button per server location, in the list panel that opens hidden; each row's five signal bars and
		// its recommendation's label, the list's ping label; the server button and the list name the current server.
		{ "SwitchServer.ServerBtns", ServerButtons },
		{ "SwitchServerBtn.Signals", row => System.Array.ConvertAll(new[] { 1, 2, 3, 4, 5 }, i => Child<UnityEngine.UI.Image>(row, "Signal" + i)) },
		{ "SwitchServerBtn.Recommendation", row => PlainLabel(row, "Recommendation", "Recommended") },
		{ "SwitchServer.InTesting", switcher => PlainLabel(((SwitchServer)switcher).ServerListPanel.transform, "InTesting", "Testing the connection...") },
		{ "SwitchServer.BtnText", switcher => PlainLabel(((SwitchServer)switcher).SwitchServerBtn, "BtnText", ServerName()) },
		{ "SwitchServer.CurText", switcher => PlainLabel(((SwitchServer)switcher).ServerListPanel.transform, "CurText", ServerName()) },
		// The login's maintenance panel starts closed (session_status 9 shows it).
		{ "Login.m_MaintenancePanel", login => ClosedGroup(Child<RectTransform>(login, "m_MaintenancePanel")) },
		// Buttons whose handler the prefab wires: the inbox's close.
		{ "InboxUI.m_CloseBtn", inbox => Tagged<ReturnButton>(inbox, "m_CloseBtn", "InboxReturnBtn") },
		// The close buttons (m_CloseBtn, under the canvas) of the mail form, the unlock list and the first-purchase gift boxes.
		{ "SendMailUI.m_Canvas", ui => CloseButton(ui, ((SendMailUI)ui).CloseUI) },
		{ "ContentUnlockUI.m_Canvas", ui => CloseButton(ui, ((Ixvirex.Tank.UI.V3.ContentUnlockUI)ui).CloseUI) },
		{ "FirstStoreRewardUI.m_Canvas", ui => CloseButton(ui, ((FirstStoreRewardUI)ui).CloseUI) },
		// The invite window's tabs, each showing its page (the second hidden until its tab is on), and the first page's three reward steps.
		{ "InviteUI.m_Tab", invite => { var strip = (UnityEngine.UI.UGUITab)TabStrip(invite, "m_Tab", 2); invite.transform.Find("InvitePage2").gameObject.SetActive(false);
			foreach (var tab in strip.Tabs) { var page = invite.transform.Find("InvitePage" + (tab.PageNum + 1)).gameObject; tab.onValueChanged.AddListener(page.SetActive); } return strip; } },
		{ "InvitePage1.m_StepList", page => System.Array.ConvertAll(Children<UnityEngine.UI.Image>(page, "m_Step", 3), step => { var reward = new Ixvirex.Tank.UI.V3.InvitePage1.StepReward();
			typeof(Ixvirex.Tank.UI.V3.InvitePage1.StepReward).GetField("m_CheckSp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reward, Child<UnityEngine.UI.Image>(step, "m_CheckSp")); return reward; }) },
		// The coupon's shop button label, a text key the prefab's TextLocalizer turns into its text.
		{ "CouponUGUI.m_RightBtnText", coupon => LocalizedLabel(coupon, "m_RightBtnText", "btn005") },
		// Labels the code turns on whose text the prefab holds as a text key: the register form's errors, the search's and the empty friend
		// list's tips, the room pad's opening tip, the empty inbox's, the troop screen's line shown when the formation goes to battle.
		{ "RegisterUI.m_PasswordError", form => LocalizedLabel(form, "m_PasswordError", "lgi016") },
		{ "RegisterUI.m_ConfirmError", form => LocalizedLabel(form, "m_ConfirmError", "lgi017") },
		{ "RegisterUI.m_eMailError", form => LocalizedLabel(form, "m_eMailError", "lgi018") },
		{ "RegisterUI.m_DateError", form => LocalizedLabel(form, "m_DateError", "lgi019") },
		// The register form's gender (male, female), one radio group.
		{ "RegisterUI.m_Male", form => GroupToggle(form, "m_Male", "SexGroup") },
		{ "RegisterUI.m_Female", form => GroupToggle(form, "m_Female", "SexGroup") },
		// The binding page's line shown once a login is linked, and the update download screen's title (shown before the tables
		// download: the app's own text).
		{ "AccountBinding.AccountIsBound", binding => LocalizedLabel(binding, "AccountIsBound", "inf209") },
		{ "ApkDownloadUI.m_TitleText", ui => LocalizedLabel(ui, "m_TitleText", "lgi014") },
		{ "SearchPage.m_NoPlayerTip", page => LocalizedLabel(page, "m_NoPlayerTip", "F10050") },
		{ "FriendListPage.m_NoFriendTip", page => LocalizedLabel(page, "m_NoFriendTip", "F10051") },
		{ "NumberPadUI.m_TipsText", pad => LocalizedLabel(pad, "m_TipsText", "inf090") },
		{ "InboxUI.m_NoMessageText", inbox => LocalizedLabel(inbox, "m_NoMessageText", "inb004") },
		{ "TroopsArrangeUI.m_ConfirmText", ui => LocalizedLabel(ui, "m_ConfirmText", "war082") },
		// The options' radio groups (quality; move mode), each one ToggleGroup.
		{ "LobbyOptionUI.m_LowToggle", options => GroupToggle(options, "m_LowToggle", "QualityGroup") },
		{ "LobbyOptionUI.m_MediumToggle", options => GroupToggle(options, "m_MediumToggle", "QualityGroup") },
		{ "LobbyOptionUI.m_HighToggle", options => GroupToggle(options, "m_HighToggle", "QualityGroup") },
		{ "LobbyOptionUI.m_SimpleToggle", options => GroupToggle(options, "m_SimpleToggle", "MoveModeGroup") },
		{ "LobbyOptionUI.m_RealisticToggle", options => GroupToggle(options, "m_RealisticToggle", "MoveModeGroup") },
		// The legion create page's join choice (verify, free, closed), one radio group.
		{ "U_Create.VerifyCheckbox", page => GroupToggle(page, "VerifyCheckbox", "JoinGroup") },
		{ "U_Create.FreeCheckbox", page => GroupToggle(page, "FreeCheckbox", "JoinGroup") },
		{ "U_Create.CloseCheckbox", page => GroupToggle(page, "CloseCheckbox", "JoinGroup") },
		// The legion search's own panel (not the legion window) and the search detail's position badge holding its label.
		{ "U_Search.SearchPanel", search => Child<UGUIContainer>(search, "SearchPanel") },
		// The legion editor, which the view hides itself to open: beside the view, not in it.
		{ "U_View.EditorUI", view => Child<U_EditorUI>(view.transform.parent, "EditorUI") },
		{ "U_LegionSearchDetailUI.CurrentPosition", detail => Child<UnityEngine.UI.Text>(Child<UnityEngine.UI.Image>(detail, "Position"), "CurrentPosition") },
		// The chat window's tab buttons (world, legion, invite, report) and its channel list with the row tile.
		{ "ChatManager.Strip", chat => { var strip = Child<dfTabstrip>(((ChatManager)chat).ThisPanel, "Strip"); Children<dfButton>(strip, "Tab", 4); return strip; } },
		{ "ChatManager.ChannelPanel", ChatChannel },
		{ "ChatItem.ThisPanel", item => Engine.Unset },
		// The mail and friend rows' option menu, closed until a row's option button opens it.
		{ "CommunityOptionPanel.m_CanvasGroup", ClosedGroup },
		// The V3 chat's row, hidden, that its scroller copies: the sender, the line and the button opening the option menu.
		{ "U_ChatManager.m_ChatItemCell", chat => { var row = Child<U_ChatItemCell>(chat, "ChatItemCell"); Child<UnityEngine.UI.Text>(row, "NickName"); Child<UnityEngine.UI.Text>(row, "Message");
			Child<UnityEngine.UI.Button>(row, "EditBtn"); row.gameObject.SetActive(false); return row; } },
		// The V3 lobby's friend room is MultiRoomUI: the old (DFGUI) lobby's room, which hears the same replies, is not in it.
		{ "Lobby2.FriendRoom", lobby => Engine.Unset },
		// The friend room (V3): each panel's and seat's canvas group on its root, which hides the panel and stops its clicks; the room's seats
		// (two a side for 2v2, five for 5v5); the number pad's digit buttons (0-9, each labelled with its digit) and the six places of a room number.
		{ "MultiRoomUI.m_CanvasGroup", RootGroup },
		{ "NumberPadUI.m_CanvasGroup", RootGroup },
		{ "RoomKickUI.m_CanvasGroup", RootGroup },
		{ "RoomInviteUI.m_CanvasGroup", RootGroup },
		{ "RoomMemberUI.m_Render", RootGroup },
		{ "RoomMemberUI.m_TweenOpacity", seat => Fade(seat, "m_TweenOpacity") },
		{ "MultiRoomUI.BluePlayers", room => new System.Collections.Generic.List<RoomMemberUI>(Children<RoomMemberUI>(room, "BluePlayer", 2)) },
		{ "MultiRoomUI.RedPlayers", room => new System.Collections.Generic.List<RoomMemberUI>(Children<RoomMemberUI>(room, "RedPlayer", 2)) },
		{ "MultiRoomUI.Blue5Players", room => new System.Collections.Generic.List<RoomMemberUI>(Children<RoomMemberUI>(room, "Blue5Player", 5)) },
		{ "MultiRoomUI.Red5Players", room => new System.Collections.Generic.List<RoomMemberUI>(Children<RoomMemberUI>(room, "Red5Player", 5)) },
		{ "NumberPadUI.m_NumberBtns", DigitButtons },
		// A seat's special-weapon icons (friend_room_info_gun2's three).
		{ "RoomMemberUI.SubWeapons", seat => new System.Collections.Generic.List<UnityEngine.UI.RawImage>(Children<UnityEngine.UI.RawImage>(seat, "SubWeapon", 3)) },
		// The invite's legion page: its pad of digit buttons, the legion ID typed, its clear and invite buttons, hint, error and countdown.
		{ "RoomInviteUI.m_Legion", invite => { var page = Child<RectTransform>(invite, "m_LegionInviteUI"); return new LegionInvite { m_LegionInviteUI = page.gameObject, NumberBtns = DigitButtons(page),
			ClearBtn = Child<UnityEngine.UI.Button>(page, "ClearBtn"), InviteBtn = Child<UnityEngine.UI.Button>(page, "InviteBtn"), InviteHint = Child<UnityEngine.UI.Image>(page, "InviteHint"),
			InviteLegionId = Child<UnityEngine.UI.Text>(page, "InviteLegionId"), InviteError = Child<UnityEngine.UI.Text>(page, "InviteError"), LegionCountdown = Child<CountdownText>(page, "LegionCountdown") }; } },
		// The profile's special-weapon icons (designate_gun2_ids' three).
		{ "MyStateUI2.WeaponIconList", profile => new System.Collections.Generic.List<UnityEngine.UI.RawImage>(Children<UnityEngine.UI.RawImage>(profile, "WeaponIcon", 3)) },
		{ "NumberPadUI.m_NumberLabels", pad => new System.Collections.Generic.List<UnityEngine.UI.Text>(Children<UnityEngine.UI.Text>(pad, "Digit", 6)) },
		// The loot game's tab groups (enemy groups; reports: attack, defense, message; leaderboard: friends, world and three rewards, its own buttons).
		{ "LootGameChooseEnemy.Tab", enemy => TabGroup(enemy, "Tab", 3) },
		{ "LootGameBattleReport.m_Tab", report => TabGroup(report, "m_Tab", 3) },
		{ "LootGameLeaderboard.m_Tab", board => TabGroup(board, "m_Tab", 5) },
		// The community's pages (CommunityUI.TabType: friends, rank, invites, mail, search, blacklist) and the sub-weapon list's (all, remote, short, support).
		{ "CommunityUI.m_Tab", community => TabGroup(community, "m_Tab", 6) },
		{ "SubWeaponUI.m_Tab", weapons => TabGroup(weapons, "m_Tab", 4) },
		// The driver gallery's pages (DriverGalleryUI.TabType but None), battle preparation's tips (MakeMoneyType, PowerUpType).
		{ "DriverGalleryUI.m_Tab", gallery => TabGroup(gallery, "m_Tab", 6) },
		{ "MakeMoneyTipUI.m_Tab", tip => TabGroup(tip, "m_Tab", 5) },
		{ "PowerUpTipUI.m_Tab", tip => TabGroup(tip, "m_Tab", 4) },
		// The shop's tab toggles (Tabstrip.TabType) in the strip's toggle group, the first on.
		{ "Tabstrip.m_Toggles", ShopTabs },
		{ "LootGameLeaderboard.m_FriendRankBtn", board => board.GetComponentInChildren<Tab>().tabButtonList[0] },
		{ "LootGameLeaderboard.m_WorldRankBtn", board => board.GetComponentInChildren<Tab>().tabButtonList[1] },
		{ "LootGameLeaderboard.m_RankRewardBtn", board => board.GetComponentInChildren<Tab>().tabButtonList[2] },
		{ "LootGameLeaderboard.m_RangeRewardBtn", board => board.GetComponentInChildren<Tab>().tabButtonList[3] },
		{ "LootGameLeaderboard.m_PercentRewardBtn", board => board.GetComponentInChildren<Tab>().tabButtonList[4] },
		// The tactics mode: its sprite lists (rank icons 0-23, troops, formations, terrains, flags with the fallback "OT") and its two-team panels.
		{ "Tactics.BattlePowerSprites", tactics => new Sprite[24] },
		{ "Tactics.TroopSprites", tactics => new Sprite[5] },
		{ "Tactics.FormationSprites", tactics => new Sprite[5] },
		{ "Tactics.TerrainSprites", tactics => new Sprite[5] },
		{ "Tactics.Flags", tactics => new[] { new Tactics.FlagSprite { name = "OT" } } },
		// The war map's points (as WarMap's rows, "wm01" ..): each point named by its number, its collider on a child.
		{ "TacticsMap.m_BattlePoints", WarMapPoints },
		{ "TacticsMap.m_FontNumSprites", map => new Sprite[12] },
		{ "TacticsMapPointPanel.m_NumImages", panel => Children<UnityEngine.UI.Image>(panel, "m_NumImage", 3) },
		// The stronghold panel's side panels (the two sides' backgrounds, a troop's five tanks) and the buttons the prefabs wire: the menu's
		// functions, the stronghold's battle, the enemy list's refresh-or-battle button and its competitor toggles.
		{ "TeamInfoPanel.m_BackgroundSprites", panel => new Sprite[2] },
		{ "TeamInfoPanel.m_TankDrivers", panel => Children<TankDriverPanel>(panel, "m_TankDriver", 5) },
		{ "TankDriverPanel.m_TankIcon", panel => Child<uGUILoadTankIcon>(panel, "m_TankIcon") },
		{ "TankDriverPanel.m_DriverFigure", panel => Child<uGUILoadDriverFigure>(panel, "m_DriverFigure") },
		{ "MainMenu.m_MenuFunctionPanel", TacticsFunctions },
		// The menu's exit window (the back key's) beside the menu, which its Show hides: leave goes back to the lobby, stay closes it. The panel
		// shown when the way back to the lobby times out, with its confirm (back to the login).
		{ "FunctionPanel.m_ExitWindowPanel", panel => { var window = Child<ExitWindowPanel>(panel.transform.parent, "m_ExitWindowPanel");
			InspectorButton(window, "m_LeaveButton", panel.GetComponentInParent<MainMenu>().Function_BackButton_OnClicked); InspectorButton(window, "m_StayButton", () => window.Hide()); return window; } },
		{ "MainMenu.m_ToLoginPanel", menu => { var panel = Child<PanelEx>(menu, "m_ToLoginPanel"); InspectorButton(panel, "m_ConfirmButton", ((MainMenu)menu).ToLobby_ConfirmButton_OnClick); return panel; } },
		{ "BattlePointInfo.m_BattleButton", info => InspectorButton(info, "m_BattleButton", ((BattlePointInfo)info).StartBattleButton_OnClicked) },
		// The stronghold's information and detail toggles, one radio group, each showing its page.
		{ "BattlePointInfo.m_InfoToggle", info => { var toggle = GroupToggle(info, "m_InfoToggle", "m_ToggleGroup"); toggle.onValueChanged.AddListener(((BattlePointInfo)info).InformationToggle_OnStageChanged); return toggle; } },
		{ "BattlePointInfo.m_DetailToggle", info => { var toggle = GroupToggle(info, "m_DetailToggle", "m_ToggleGroup"); toggle.onValueChanged.AddListener(((BattlePointInfo)info).DetailToggle_OnStateChanged); return toggle; } },
		{ "MatchPanel.m_BattleButton", match => InspectorButton(match, "m_BattleButton", ((MatchPanel)match).ChangeCompetitorButton_OnClicked) },
		{ "MatchPanel.m_RefreshCompetitorButton", match => InspectorButton(match, "m_RefreshCompetitorButton", ((MatchPanel)match).ChangeCompetitorButton_OnClicked) },
		{ "MatchPanel.m_Competitors", match => System.Array.ConvertAll(Children<Competitor>(match, "m_Competitor", 3), competitor => { var toggle = competitor.gameObject.AddComponent<UnityEngine.UI.Toggle>();
			toggle.group = match.GetComponentInChildren<UnityEngine.UI.ToggleGroup>(); toggle.onValueChanged.AddListener(on => ((MatchPanel)match).CompetitorToggles_CheckChanged()); return competitor; }) },
		{ "PointGroundInfoPanel.m_EffectText", panel => Children<UnityEngine.UI.Text>(panel, "m_EffectText", 2) },
		{ "PointGroundInfoPanel.m_PointZenPanel", panel => Child<PointZenPanel>(panel, "m_PointZenPanel") },
		{ "PointZenPanel.m_ZenPanels", panel => Children<PointZenDetailPanel>(panel, "m_ZenPanel", 5) },
		// The fuel panel's charge button and its confirm window's confirm button.
		{ "ChargeMagnetPanel.m_ChargeButton", panel => InspectorButton(panel, "m_ChargeButton", ((ChargeMagnetPanel)panel).MagnetCharge_ChargeButton_OnClicked) },
		{ "ChargeMagnetPanel.m_ConfirmWindowPanel", panel => { var window = Child<PanelEx>(panel, "m_ConfirmWindowPanel");
			InspectorButton(window, "m_ConfirmButton", ((ChargeMagnetPanel)panel).ConfirmWindow_ConfirmClicked); return window; } },
		// The troop screen: a button per formation (FormationTable's two), the formation's five slots and its confirm button.
		{ "TroopsArrangeUI.m_FormationBtnList", ui => new System.Collections.Generic.List<FormationButtion>(Children<FormationButtion>(ui, "m_FormationBtn", 2)) },
		{ "TroopsArrangeUI.m_FormationSlotList", ui => new System.Collections.Generic.List<FormationSlotItem>(Children<FormationSlotItem>(ui, "m_FormationSlot", 5)) },
		{ "TroopsArrangeUI.m_ConfirmBtn", ui => InspectorButton(ui, "m_ConfirmBtn", ((TroopsArrangeUI)ui).OnConfirmBtnClick) },
		// Its help button; the chosen slot's driver panel, whose button opens the driver picker, and the picker's confirm; a listed tank's detail button.
		{ "TroopsArrangeUI.m_HelpBtn", ui => InspectorButton(ui, "m_HelpBtn", ((TroopsArrangeUI)ui).OnHelpBtnClick) },
		{ "TroopsArrangeUI.m_DriverInfo", ui => { var info = Child<TroopsArrangeDriverInfo>(ui, "m_DriverInfo"); InspectorButton(info, "m_DriverBtn", ((TroopsArrangeUI)ui).OnDriverClick); return info; } },
		{ "TroopsArrangeUI.m_TroopsSelectDriver", ui => { var picker = Child<TroopsSelectDriver>(ui, "m_TroopsSelectDriver"); InspectorButton(picker, "m_ConfirmBtn", ((TroopsArrangeUI)ui).OnDriverSelectConfirmClick); return picker; } },
		// The driver picker and a tank's detail start closed (their canvases off) until their buttons open them.
		{ "TroopsSelectDriver.m_Canvas", ClosedRootCanvas },
		{ "TankDetailInfo.m_Canvas", ClosedRootCanvas },
		{ "TankImageItem.m_NameText", item => { InspectorButton(item, "m_DetailBtn", ((TankImageItem)item).OnDetailClick); return Child<UnityEngine.UI.Text>(item, "m_NameText"); } },
		// Its help and its tank purchase tip start closed (their canvases off): the back key closes an open one before it saves. The tip's Go
		// leaves for the lobby's tank purchase.
		{ "TroopsArrangeUI.m_HelpCanvas", ui => ClosedCanvas(ui, "m_HelpCanvas") },
		{ "TroopsArrangeUI.m_BuyTankTipCanvas", ui => { var tip = ClosedCanvas(ui, "m_BuyTankTipCanvas"); InspectorButton(tip, "m_GoBtn", ((TroopsArrangeUI)ui).OnGoBtnClick); return tip; } },
		// The troop screen itself starts closed: its canvas off, its raycasts and back key off until it opens.
		{ "TroopsArrangeUI.m_Canvas", ClosedRootCanvas },
		{ "TroopsArrangeUI.m_CanvasGroup", panel => { var group = (CanvasGroup)RootGroup(panel); group.blocksRaycasts = false; return group; } },
		{ "TroopsArrangeUI.m_GraphicEvent", ClosedRaycaster },
		// The panels that open over a screen start closed too: the sub-weapon's detail, the inbox's receiving and lucky bag, the options' button layout.
		{ "SubWeaponDetail.m_Canvas", ClosedRootCanvas },
		{ "SubWeaponDetail.m_GraphicEx", ClosedRaycaster },
		{ "InboxReceivingUI.m_Canvas", ClosedRootCanvas },
		{ "InboxReceivingUI.m_GraphicEx", ClosedRaycaster },
		{ "InboxLuckyBagUI.m_Canvas", ClosedRootCanvas },
		{ "InboxLuckyBagUI.m_GraphicEx", ClosedRaycaster },
		// The button layout, a screen of its own, spans the screen (its buttons are kept inside it).
		{ "OptionButtonPosition.m_Canvas", layout => { ((RectTransform)layout.transform).sizeDelta = new Vector2(Screen.width, Screen.height); return ClosedRootCanvas(layout); } },
		{ "OptionButtonPosition.m_GraphicEx", ClosedRaycaster },
		// Each of its buttons drags; the fire, telescope and sub-weapon ones (the sub-weapon panel kept in by its right edge) on the right, where none may cover another.
		{ "OptionButtonPosition.m_CheckSpFire", layout => layout.transform.Find("m_SpFirePanel").gameObject },
		{ "OptionButtonPosition.m_EventBtnList", layout => new System.Collections.Generic.List<PointerEventEx>(System.Array.ConvertAll(LayoutButtons,
			name => layout.transform.Find(name).gameObject.AddComponent<PointerEventEx>())) },
		{ "OptionButtonPosition.m_RightList", layout => new System.Collections.Generic.List<RectTransform>(System.Array.ConvertAll(LayoutButtons[1..],
			name => (RectTransform)layout.transform.Find(name))) },
		// Each of its buttons fades with its own canvas group as the opacity slider previews.
		{ "OptionButtonPosition.m_BtnCanvasGroupList", layout => new System.Collections.Generic.List<CanvasGroup>(System.Array.ConvertAll(LayoutButtons,
			name => (CanvasGroup)RootGroup(layout.transform.Find(name)))) },
		// The tip shown instead of the confirm button when the formation holds no tank, a text key the prefab's TextLocalizer turns into its text.
		{ "TroopsArrangeUI.m_ConfirmTipText", ui => LocalizedLabel(ui, "m_ConfirmTipText", "war081") },
		// The war record's pages (world status, ranking, rewards, power; the previous war's status and ranking on the first two) and their toggles.
		{ "TacticsBattleRecord.m_Toggles", WarRecordToggles },
		{ "TacticsBattleRecord.m_TogglePages", record => new PanelEx[] { Child<TacticsBattleResult>(record, "m_WorldStatusPage"), Child<TacticsBattleRanking>(record, "m_RankingPage"),
			Child<TacticsBattleReward>(record, "m_RewardPage"), Child<TacticsBattlePower>(record, "m_PowerPage") } },
		// Each power tier's row with its tier in its m_Index.
		{ "TacticsBattlePower.m_BattlePowerElements", power => IndexedChildren<BattlePowerElement>(power, "m_BattlePowerElement", 24, "m_Index") },
		// A tier's highlight, off until the player's tier turns it on.
		{ "BattlePowerElement.m_BackgroundImage", element => Off(Child<UnityEngine.UI.Image>(element, "m_BackgroundImage")) },
		{ "TacticsBattleRanking.m_RankingElementPrefab", ranking => Child<BattleRecordRankingPanel>(ranking, "m_RankingElementPrefab").gameObject },
		// The pages' own retry windows and tip: each page hides them when it is switched off, and the record above is none of them.
		{ "TacticsBattleResult.m_RetryWindow", page => Child<PanelEx>(page, "m_RetryWindow") },
		{ "TacticsBattleRanking.m_RetryWindow", page => Child<PanelEx>(page, "m_RetryWindow") },
		{ "TacticsBattleReward.m_TipPanel", page => Child<PanelEx>(page, "m_TipPanel") },
		// A reward row's win and loss rewards: three slots each, an icon holding its text and tip marker (off until a tip gift turns it on).
		{ "BattleRecordRewardPanel.m_WinRewardPanel", row => RewardSlots(row, "m_WinRewardPanel") },
		{ "BattleRecordRewardPanel.m_LoseRewardPanel", row => RewardSlots(row, "m_LoseRewardPanel") },
		// The respawn screen's sub-weapon slots (SubWeaponSlotBtn0 to 2 in the lobby), its countdown and its tip, inside its panel.
		{ "DfRespawnUI.m_SlotList", ui => Children<dfPanel>(((DfRespawnUI)ui).SelfPanel, "m_Slot", 3) },
		{ "DfRespawnUI.m_TimerLabel", ui => Child<dfLabel>(((DfRespawnUI)ui).SelfPanel, "m_TimerLabel") },
		{ "DfRespawnUI.m_TipLabel", ui => Child<dfLabel>(((DfRespawnUI)ui).SelfPanel, "m_TipLabel") },
		// Each slot's item lights its own highlight when picked (not the item itself, which stays shown).
		{ "RespawmItem.HighLight", item => Child<dfControl>(item, "HighLight") },
		{ "InBattleInfoPanel.m_TeamProgresses", panel => Children<UnityEngine.UI.Slider>(panel, "m_TeamProgress", 2) },
		{ "InBattleInfoPanel.m_TeamProgressText", panel => Children<UnityEngine.UI.Text>(panel, "m_TeamProgressText", 2) },
		{ "InBattleInfoPanel.m_TeamInfoPanels", panel => Children<InBattleTeamInfoPanel>(panel, "m_TeamInfoPanel", 2) },
		// The help's page toggles, one radio group, its pages (the second's and third's texts the prefab's, text keys), and its action button.
		{ "Secretary.m_Toggles", help => System.Array.ConvertAll(new[] { InspectorToggle(help, "HelpToggle1", ((Secretary)help).HelpToggle1_OnStateChanged), InspectorToggle(help, "HelpToggle2", ((Secretary)help).HelpToggle2_OnStateChanged),
			InspectorToggle(help, "HelpToggle3", ((Secretary)help).HelpToggle3_OnStateChanged), InspectorToggle(help, "HelpToggle4", ((Secretary)help).HelpToggle4_OnStateChanged) },
			toggle => { toggle.group = help.transform.Find("m_ToogleGroup").GetComponent<UnityEngine.UI.ToggleGroup>(); return toggle; }) },
		{ "Secretary.m_Pages", help => Children<SecretaryPageBase>(help, "m_Page", 4) },
		{ "SecretaryPageBase.m_Text", page => page.name == "m_Page1" ? LocalizedLabel(page, "m_Text", "war017") : page.name == "m_Page2" ? LocalizedLabel(page, "m_Text", "war019") : PlainLabel(page, "m_Text", "") },
		{ "Secretary.m_ActionButton", help => InspectorButton(help, "m_ActionButton", ((Secretary)help).ActionButton_OnClicked) },
		// The war menu's final result: its result images (all won, won, draw, lost, all lost), and its close button, which hides it.
		{ "TacticsFinalResult.m_ResultSprites", result => { InspectorButton(result, "m_CloseButton", () => ((PanelEx)result).Hide()); return new Sprite[5]; } },
		// Its titles beside the experience bonus, the coins and the coin bonus.
		{ "TacticsFinalResult.m_ExpBonusTitleText", result => LocalizedLabel(result, "m_ExpBonusTitleText", "war124") },
		{ "TacticsFinalResult.m_RewardTitleText", result => LocalizedLabel(result, "m_RewardTitleText", "coin") },
		{ "TacticsFinalResult.m_RewardBonusTitleText", result => LocalizedLabel(result, "m_RewardBonusTitleText", "war125") },
		// A tactics battle's stage: the camera (its animator moves it between the areas), the areas (each side's intro, the battle,
		// the last blow) with each side's spawn points, and the playback canvas's panels for each side (0, 1).
		{ "TacticStage.m_CamAni", stage => { var camera = Child<Animator>(stage, "Camera"); camera.gameObject.AddComponent<Camera>(); return camera; } },
		{ "TacticStage.m_Area", stage => Children<TacticArea>(stage, "Area", 4) },
		{ "TacticArea.m_TeamSpawns", TacticSpawns },
		{ "TacticBattleUIManager.m_TeamControlUI", ui => TeamPanels<TeamControlUI>(ui, "m_TeamControlUI") },
		{ "TacticTeamInfoUI.m_PowerRTs", info => Children<RectTransform>(info, "m_PowerRT", 2) },
		{ "TacticTeamInfoUI.m_DriverRTs", info => Children<RectTransform>(info, "m_DriverRT", 2) },
		{ "TacticTeamInfoUI.m_TeamPowerUIs", info => TeamPanels<TeamPowerUI>(info, "m_TeamPowerUI") },
		{ "TacticTeamInfoUI.m_TeamDriverUIs", info => TeamPanels<TeamDriverUI>(info, "m_TeamDriverUI") },
		{ "StagePositions.mRespawn", TeamSpawns },
		{ "StagePositions.mMeleeRespawn", MeleeSpawns },
		// The battle HUD's score panels (each side's, the bloody battle's team reserves), each its own object that its mode shows or hides.
		{ "U_GameInfoUI.MyGameInfo", ui => GameInfoPanel(ui, "MyGameInfo") },
		{ "U_GameInfoUI.OtherGameInfo", ui => GameInfoPanel(ui, "OtherGameInfo") },
		{ "U_GameInfoUI.TeamUI", ui => { var bars = Child<UGUIContainer>(ui, "TeamUI"); return new U_GameInfoUI.TeamHPUI { Container = bars, MyTeamUI = Child<U_TeamHPUILayout>(bars, "MyTeamUI"),
			EnemyTeamUI = Child<U_TeamHPUILayout>(bars, "EnemyTeamUI"), TweenPos = Child<DaikonForge.Tween.Components.TweenVector3Property>(bars, "TweenPos") }; } },
		// The player's tank, which the battle gives the camera (SetTank); the prefab holds none.
		{ "TankCamera.MyTank", camera => Engine.Unset },
		// The camera rig's agent is the battle's main camera (the drag turns the rig, the gun aims where its centre ray hits).
		{ "TankCamera.m_AgentTs", camera => { var main = Child<Camera>(camera, "Main Camera"); main.tag = "MainCamera"; return main.transform; } },
		// The camera manager added at run time (CameraMgr.Initialize) holds no orbits: SetCamOrbit takes the scene's.
		{ "CameraMgr.m_UGuiCamOrbit", manager => Engine.Unset },
		{ "CameraMgr.m_CamOrbit", manager => Engine.Unset },
		// A tank made at run time (NetworkFoo.CreatePlayerTank) holds no body, buffs or effects: TankReplacer adds them.
		{ "Tank.Rigid", tank => Engine.Unset },
		{ "Tank.BuffSystem", tank => Engine.Unset },
		{ "Tank.TankEffectMgr", tank => Engine.Unset },
		{ "TankParts.mParts", TankModel },
		{ "TankPlugin.mGroundSensors", plugin => new[] { Child<GroundSensor>(plugin, "Left_Front"), Child<GroundSensor>(plugin, "Right_Front"), Child<GroundSensor>(plugin, "Left_Back"), Child<GroundSensor>(plugin, "Right_Back") } },
		// The battle tutorial's tip toggle and steps start hidden (each step shows its own panel), and the controls they point at carry the tags they find them by.
		{ "BattleTutorialPanel.m_ShowTipBtn", panel => { var tips = Child<UnityEngine.UI.Toggle>(panel, "m_ShowTipBtn"); tips.gameObject.SetActive(false); return tips; } },
		{ "BattleTutorial_TurnTurret.m_SelfPanel", HiddenGroup },
		{ "BattleTutorial_Controller.m_SelfPanel", HiddenGroup },
		{ "BattleTutorial_Fire.m_SelfPanel", HiddenGroup },
		{ "BattleTutorial_SpFire.m_SelfPanel", HiddenGroup },
		{ "BattleTutorial_SwitchSp.m_SelfPanel", HiddenGroup },
		{ "U_TankInput.MovePanel", input => Tagged<RectTransform>(input, "MovePanel", "BattleController") },
		{ "U_TankInput.FireBtn", input => Tagged<UnityEngine.UI.Button>(input, "FireBtn", "BattleFire") },
		{ "U_TankInput.SpFireBtn", input => Tagged<UnityEngine.UI.Button>(input, "SpFireBtn", "BattleSpFire") },
		{ "U_TankInput.SpSwitchBtn", input => Tagged<UnityEngine.UI.Button>(input, "SpSwitchBtn", "BattleSwitchSp") },
		{ "U_TankInput.SettingBtn", input => Tagged<UnityEngine.UI.Button>(input, "SettingBtn", "BattleSetting") },
		// The petty gift pack's button fades with its own canvas group while the pack is not on sale.
		{ "Info.PettyGiftpackBtnVisible", info => RootGroup(info.transform.Find("PettyGiftpackBtn")) },
		// The lobby tutorial's targets carry the tags it finds them by (TeachScript's steps).
		{ "Info.HomeBtn", info => Tagged<UnityEngine.UI.Button>(info, "HomeBtn", "HomeBtn") },
		// The home button's animator, on the button: its end trigger fades it out of the pointer's reach (the home page hides it), its start trigger back.
		{ "Info.HomeBtnAnimator", info => { var home = ((Info)info).HomeBtn.gameObject; home.AddComponent<CanvasGroup>(); var animator = home.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { FadeClip("startTrigger", 1f), FadeClip("endTrigger", 0f) } }; return animator; } },
		{ "Info.LevelRewardBtn", info => Tagged<UnityEngine.UI.Button>(info, "LevelRewardBtn", "LevelReward_Btn") },
		{ "NewbieLevelRewardUI.m_GetBtn", reward => Tagged<UnityEngine.UI.Button>(reward, "m_GetBtn", "LevelReward_ReceiveBtn") },
		{ "NewbieLevelRewardUI.m_CloseBtn", reward => Tagged<UnityEngine.UI.Button>(reward, "m_CloseBtn", "LevelReward_CloseBtn") },
		{ "Info.MissionBtn", info => Tagged<UnityEngine.UI.Button>(info, "MissionBtn", "MissionBtn") },
		{ "Info.RewardBtn", info => Tagged<UnityEngine.UI.Button>(info, "RewardBtn", "RewardBtn") },
		// The home page's top rank panel holds the lobby's mini ranking (the group ranking's top five).
		{ "TopInfoManager.m_RankAni", top => { var rank = Child<Animator>(top, "m_RankAni"); Child<Ixvirex.Tank.UI.V3.MiniRank>(rank, "MiniRank"); return rank; } },
		{ "MiniRank.Ranks", rank => Children<UnityEngine.UI.Text>(rank, "Rank", 5) },
		{ "MiniRank.Flags", rank => Children<UnityEngine.UI.Image>(rank, "Flag", 5) },
		{ "MiniRank.Names", rank => Children<UnityEngine.UI.Text>(rank, "Name", 5) },
		{ "Info.NewUserBonusBtn", info => Tagged<UnityEngine.UI.Button>(info, "NewUserBonusBtn", "NewUserBonus_Btn") },
		{ "NewUserBonusUI.m_ReceieveRewardBtn", bonus => Tagged<UnityEngine.UI.Button>(bonus, "m_ReceieveRewardBtn", "NewUserBonus_ReceiveBtn") },
		// The new-user bonus's completion text, shown once the last day is taken.
		{ "NewUserBonusUI.m_MissionCompleteTxt", bonus => { var done = LocalizedLabel(bonus, "m_MissionCompleteTxt", "sign027"); done.gameObject.SetActive(false); return done; } },
		{ "NewUserBonusUI.m_CloseBtn", bonus => Tagged<UnityEngine.UI.Button>(bonus, "m_CloseBtn", "NewUserBonus_CloseBtn") },
		{ "ExperienceModeItem.m_GoBattleBtn", item => item.name == "Level1" ? Tagged<UnityEngine.UI.Button>(item, "m_GoBattleBtn", "ExpLevel1Btn") : Child<UnityEngine.UI.Button>(item, "m_GoBattleBtn") },
		{ "U_RewardUI.Img", reward => { Tagged<ReturnButton>(reward, "CloseBtn", "RewardCloseBtn"); return Child<UnityEngine.UI.Image>(reward, "Img"); } },
		{ "SubWeaponSelectorUI.m_UnEquipSubWeaponButton", selector => Tagged<UnityEngine.UI.Button>(selector, "m_UnEquipSubWeaponButton", "SbSelector_UnEquipBtn") },
		{ "SubWeaponSelectorUI.m_EquipSubWeaponButton", selector => Tagged<UnityEngine.UI.Button>(selector, "m_EquipSubWeaponButton", "SbSelector_EquipBtn") },
		{ "SubWeaponSelectorUI.m_CloseBtn", selector => Tagged<UnityEngine.UI.Button>(selector, "m_CloseBtn", "SbSelector_BackBtn") },
		// The HUD's pause screen starts closed, its quit dialog (holding its confirm and cancel) and its wait for the lobby too, its settings its own panel (the setting button opens it).
		{ "U_GamePauseUI.QuitPanel", pause => { ((UGUIContainer)pause).Hide(); return HiddenPanel(pause, "QuitPanel"); } },
		{ "U_GamePauseUI.QuitConfirmBtn", pause => Child<UnityEngine.UI.Button>(((U_GamePauseUI)pause).QuitPanel, "QuitConfirmBtn") },
		{ "U_GamePauseUI.QuitCancelBtn", pause => Child<UnityEngine.UI.Button>(((U_GamePauseUI)pause).QuitPanel, "QuitCancelBtn") },
		{ "U_GamePauseUI.WaitingForQuit", pause => HiddenPanel(pause, "WaitingForQuit") },
		{ "U_GamePauseUI.SettingPanel", pause => Child<UGUIContainer>(pause, "SettingPanel") },
		// The pause screen's move mode (realistic, simple), one radio group as the options' pair.
		{ "U_GamePauseUI.RealisticToggle", pause => GroupToggle(pause, "RealisticToggle", "MoveModeGroup") },
		{ "U_GamePauseUI.SimpleToggle", pause => GroupToggle(pause, "SimpleToggle", "MoveModeGroup") },
		// The HUD's battle messages: each its own panel (expressions, rewards, messages, the loudspeaker's broadcasts), not the HUD.
		{ "U_BattleMsgManager.Expression_Container", manager => Child<UGUIContainer>(manager, "Expression_Container") },
		{ "U_BattleMsgManager.Reward_Container", manager => Child<UGUIContainer>(manager, "Reward_Container") },
		{ "U_BattleMsgManager.Message_Container", manager => Child<UGUIContainer>(manager, "Message_Container") },
		{ "U_BattleMsgManager.BroadcastContainer", manager => Child<UGUIContainer>(manager, "BroadcastContainer") },
		// The HUD's other panel, which closing the battle controls leaves open (U_ResultComplete.CloseAllTankInputUI): the result screen, closed until the result opens it.
		{ "U_TankUIManager.OtherPanel", manager => { var panel = Child<RectTransform>(manager, "OhterPanel"); ClosedGroup(panel.gameObject.AddComponent<U_ResultComplete>()); return panel; } },
		// The result's knockout show: its animator on its own object, whose clip calls AnimationComplete at its end (the prefab's animation event).
		{ "U_BattleKOShow.Animat", show => { var clip = new AnimationClip { name = "KO", length = 2f }; clip.AddEvent(new AnimationEvent { functionName = "AnimationComplete", time = 2f });
			var animator = show.gameObject.AddComponent<Animator>(); animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } }; return animator; } },
		// The result screen's own row, with its normal panel and the loot battle's zones as its own children.
		{ "U_ResultComplete.MyPerformancePanel", screen => { var row = Child<U_MyPerformancePanel>(screen, "MyPerformancePanel"); row.NormalPanel = Child<UGUIContainer>(row, "NormalPanel");
			row.LootGamePanel.CrystalZone = Child<UGUIContainer>(row, "CrystalZone"); row.LootGamePanel.PointZone = Child<UGUIContainer>(row, "PointZone"); return row; } },
		// Labels the prefabs held and the code never sets (it only moves, colours or shows them): battle preparation's battle button,
		// the special-weapon selector's tag on a weapon not owned, the merge's tag on a card of the chosen driver's own kind (it raises
		// the level cap), the special weapon's upgrade button, each experience level's Go and the cards it needs (the server's
		// open_need_num_arr), the result's colon between the scores.
		{ "BattlePrepare.BattleBtnText", prepare => LocalizedLabel(prepare, "BattleBtnText", "btn053") },
		{ "SubWeaponItemUI.m_UnOwnLabel", item => LocalizedLabel(item, "m_UnOwnLabel", "wpn013") },
		{ "DriverCombineItem.m_CombineTip", item => LocalizedLabel(item, "m_CombineTip", "drv105") },
		{ "SubWeaponActionButton.m_UpgradeBtnTitle", button => LocalizedLabel(button, "m_UpgradeBtnTitle", "btn033") },
		{ "ExperienceModeItem.m_BattleText", item => LocalizedLabel(item, "m_BattleText", "war022") },
		{ "ExperienceModeItem.m_NeedCardNumText", item => PlainLabel(item, "m_NeedCardNumText", new[] { "0", "3", "6" }[item.name[item.name.Length - 1] - '1']) },
		{ "U_ResultComplete.ColonText", screen => PlainLabel(screen, "ColonText", ":") },
		// Battle preparation's crew seats and sub-weapon slots.
		{ "BattlePrepare.DriverBtns", prepare => new System.Collections.Generic.List<GarageDriverBtn>(Children<GarageDriverBtn>(prepare, "DriverBtn", 3)) },
		{ "BattlePrepare.SubWeaponBtns", prepare => { var slots = Children<GarageSubWeaponBtn>(prepare, "SubWeaponBtn", 3);
			slots[2].SubWeaponBtn.tag = "SubWeaponSlotBtn2"; return new System.Collections.Generic.List<GarageSubWeaponBtn>(slots); } },
		// The scrolling lists' row template and a grid row's cells (the row's own children).
		{ "UGUIClipHelpper.AddPrefabItem", RowTemplate },
		{ "ScrollItemRow.m_RowList", row => row.transform },
		// The old lobby's sub-weapon panels, hidden until opened.
		{ "SubWeapon2.Control", HiddenControl },
		{ "SubWeaponSelector.Control", HiddenControl },
	};

	// The chat's channel list and its row tile, whose own panel is added after its layers got theirs (so that they are not the tile).
	static object ChatChannel(Component chat)
	{
		var panel = Child<dfScrollPanel>(((ChatManager)chat).ThisPanel, "ChannelPanel");
		var tile = new GameObject("ChatItem");
		tile.AddComponent<ChatItem>().ThisPanel = tile.AddComponent<dfPanel>();
		tile.transform.SetParent(panel.transform, false);
		return panel;
	}

	// An event trigger's entry, wired in the inspector.
	static UnityEngine.EventSystems.EventTrigger.Entry TriggerEntry(UnityEngine.EventSystems.EventTriggerType id, UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData> call)
	{
		var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id };
		entry.callback.AddListener(call);
		return entry;
	}

	// The drivers' filter's orders, each labelled with its text key (drv025 to drv029) and in one toggle group.
	static object FilterOrders(Component filter)
	{
		var group = Child<UnityEngine.UI.ToggleGroup>(filter, "OrderGroup");
		var keys = new[] { "drv025", "drv026", "drv027", "drv028", "drv029" };
		var orders = new System.Collections.Generic.List<DriverOrderByCheckbox>();
		foreach (OrderBy order in Enum.GetValues(typeof(OrderBy)))
		{
			var box = Child<DriverOrderByCheckbox>(filter, order.ToString());
			box.OrderByOption = order;
			box.CheckBox.group = group;
			LocalizedLabel(box.CheckBox, "Label", keys[(int)order]);
			orders.Add(box);
		}
		return orders;
	}

	// Rank and level stars (a driver's rank, a sub-weapon's level, 1 to 5) in a star panel, which uGUITools.SetStar lights by their number.
	static readonly string[] StarPanels = { "SelectDriver.m_StarPanel", "SelectDriverDetail.m_StarPanel", "GalleryItem.m_RankStarPanel", "DriverLevelUpUI.m_StarPanel",
		"DriverPreviewItem.m_RankStarPanel", "DriverCombineDetail.m_StarPanel", "DriverCombineItem.m_StarPanel", "DriverManagerItem.m_StarPanel", "DriverGalleryDetailUI.m_StarPanel",
		"DriverListItem.m_StarPanel", "DriverListLeftDetail.m_StarPanel", "ScoreUpgradeInfo.m_StarPanel", "SubWeaponItem.m_StarPanel", "Driver_View.StarList", "U_RecruitCardItem.StarPanel",
		"DriverListDetailUI.m_StarPanel" };

	static object StarPanel(Component owner, string name)
	{
		var panel = Child<RectTransform>(owner, name);
		Children<UnityEngine.UI.Image>(panel, "Star", 5);
		return panel;
	}

	// A clip that fades its object's canvas group to alpha (and its raycasts with it) in 0.3 s.
	static AnimationClip FadeClip(string name, float alpha)
	{
		var clip = new AnimationClip { name = name, length = 0.3f };
		clip.SetCurve("", typeof(CanvasGroup), "alpha", new AnimationCurve(new Keyframe(0.3f, alpha)));
		clip.SetCurve("", typeof(CanvasGroup), "blocksRaycasts", new AnimationCurve(new Keyframe(0.3f, alpha)));
		return clip;
	}

	// A panel's canvas group on its own root.
	static object RootGroup(Component panel) => panel.GetComponent<CanvasGroup>() ?? panel.gameObject.AddComponent<CanvasGroup>();

	// A screen's own canvas, its raycaster and its canvas group (m_Canvas, m_GraphicEx or m_EventRaycaster, m_CanvasGroup) are on its root,
	// as its prefab held them: turning one off closes the screen to the pointer; a PanelEx's show-hide tween fades that group.
	static object RootWidget(Component screen, string field) => field switch
	{
		"m_Canvas" => screen.GetComponent<Canvas>() ?? screen.gameObject.AddComponent<Canvas>(),
		"m_GraphicEx" or "m_EventRaycaster" => screen.GetComponent<UnityEngine.UI.GraphicRaycasterEx>() ?? screen.gameObject.AddComponent<UnityEngine.UI.GraphicRaycasterEx>(),
		"m_CanvasGroup" => RootGroup(screen),
		"m_ShowHideTween" when screen is PanelEx => Fade(screen, field),
		_ => null,
	};

	// A panel's fade in (backwards: out), its root canvas group's alpha from 0 to 1.
	static object Fade(Component panel, string name)
	{
		var fade = Child<DaikonForge.Tween.Components.TweenFloatProperty>(panel, name);
		fade.StartValue = 0f; fade.EndValue = 1f; fade.Duration = 0.3f;
		fade.Target = (Component)RootGroup(panel); fade.MemberName = "alpha";
		return fade;
	}

	// A closed panel's canvas group: faded, taking no clicks.
	static object ClosedGroup(Component panel)
	{
		var group = (CanvasGroup)RootGroup(panel);
		group.alpha = 0f;
		group.interactable = group.blocksRaycasts = false;
		return group;
	}

	// A panel's canvas on its own root.
	static object RootCanvas(Component panel) => RootWidget(panel, "m_Canvas");

	// A closed panel's canvas and raycaster on its root: off until the panel opens them.
	static object ClosedRootCanvas(Component panel)
	{
		var canvas = (Canvas)RootCanvas(panel);
		canvas.enabled = false;
		return canvas;
	}

	static object ClosedRaycaster(Component panel)
	{
		var raycaster = (UnityEngine.UI.GraphicRaycasterEx)RootWidget(panel, "m_GraphicEx");
		raycaster.handleRaycast = false;
		return raycaster;
	}

	// A label with the text the prefab holds.
	static UnityEngine.UI.Text PlainLabel(Component owner, string name, string text)
	{
		var label = Child<UnityEngine.UI.Text>(owner, name);
		label.text = text;
		return label;
	}

	// An old (DFGUI) panel's root control, hidden as the scene leaves it.
	static object HiddenControl(Component panel)
	{
		var control = Child<dfControl>(panel, "Control");
		control.IsVisible = false;
		return control;
	}

	// Screen -> the tile its scrolling list copies per row, and the cells a grid row holds (0: the row is the tile).
	static readonly System.Collections.Generic.Dictionary<string, (string tile, int cells)> RowTiles = new System.Collections.Generic.Dictionary<string, (string, int)>
	{
		{ "SelectTankDriversUI", ("Ixvirex.Tank.UI.V3.SelectDriver", 4) },
		{ "DriverListUI", ("Ixvirex.Tank.UI.V3.DriverListItem", 4) },
		{ "InboxUI", ("Ixvirex.Tank.UI.V3.InboxItem", 0) },
		{ "Rank", ("Ixvirex.Tank.UI.V3.Leaderboard.RankScrollItem", 0) },
		{ "U_Search", ("Ixvirex.Tank.UI.V3.U_LegionSearchItem", 0) },
		{ "U_LegionDetailUI", ("Ixvirex.Tank.UI.V3.U_LegionMemberItem", 0) },
		{ "U_LegionSearchDetailUI", ("Ixvirex.Tank.UI.V3.U_LegionMemberItem", 0) },
		{ "FriendListPage", ("Ixvirex.Tank.UI.V3.FriendListitem", 0) },
		{ "MailboxPage", ("Ixvirex.Tank.UI.V3.MailItem", 0) },
		{ "LootGameChooseEnemy", ("Ixvirex.Tank.UI.V3.LootGameEnemyItem", 0) },
		{ "LootGameChooseFriend", ("Ixvirex.Tank.UI.V3.LootGameFriendItem", 0) },
		{ "LootGameRankPage", ("Ixvirex.Tank.UI.V3.LootGameRankItem", 0) },
		{ "LootGameRedeem", ("Ixvirex.Tank.UI.V3.LootGameRedeemItem", 4) },
		{ "BattleReportPage", ("Ixvirex.Tank.UI.V3.BattleReportItem", 0) },
		{ "FriendRankPage", ("Ixvirex.Tank.UI.V3.FriendRankItem", 0) },
		{ "FriendInvitePage", ("Ixvirex.Tank.UI.V3.FriendInviteItem", 0) },
		{ "BlacklistPage", ("Ixvirex.Tank.UI.V3.BlacklistItem", 0) },
		{ "SubWeaponUI", ("Ixvirex.Tank.UI.V3.SubWeaponItem", 0) },
		{ "U_Mission", ("Ixvirex.Tank.UI.V3.U_MissionItem", 0) },
		{ "U_Legion", ("Ixvirex.Tank.UI.V3.U_MissionItem", 0) },
		{ "U_LegionRankManager", ("Ixvirex.Tank.UI.V3.U_LegionRankItem", 0) },
		{ "DriverCombineUI", ("Ixvirex.Tank.UI.V3.DriverCombineItem", 4) },
		{ "DriverManagerUI", ("Ixvirex.Tank.UI.V3.DriverManagerItem", 5) },
		{ "DriverPreviewUI", ("Ixvirex.Tank.UI.V3.DriverPreviewItem", 5) },
		{ "DriverGalleryUI", ("Ixvirex.Tank.UI.V3.GalleryItem", 5) },
	};

	// A scrolling list's row template, by the screen holding the list: a hidden child the list copies, sized by its LayoutElement.
	static object RowTemplate(Component list)
	{
		var screen = list.transform.parent == null ? null : System.Array.Find(list.transform.parent.GetComponents<MonoBehaviour>(), c => RowTiles.ContainsKey(c.GetType().Name));
		if (screen == null) return null;
		var (tile, cells) = RowTiles[screen.GetType().Name];
		var row = new GameObject("RowTemplate");
		row.SetActive(false);
		row.transform.SetParent(list.transform, false);
		var size = row.AddComponent<UnityEngine.UI.LayoutElement>();
		size.minWidth = size.minHeight = 100f;
		if (cells == 0)
			row.AddComponent(FindType(tile));
		else
		{
			row.AddComponent<ScrollItemRow>();
			for (int i = 0; i < cells; i++)
			{
				var cell = new GameObject("Cell" + i);
				cell.transform.SetParent(row.transform, false);
				cell.AddComponent(FindType(tile));
			}
		}
		return row;
	}

	// A tactics area's spawn points: six a side (seat 0 to 5), the sides 40 apart facing each other.
	static object TacticSpawns(Component area)
	{
		var spawns = new TacticArea.TeamSpawn[2];
		for (int team = 0; team < spawns.Length; team++)
			spawns[team] = new TacticArea.TeamSpawn { SpawnPoints = FacingSpots(area, "Spawn" + team + "_", 6, 8f, team == 0 ? -20f : 20f), Team = team };
		return spawns;
	}

	// A prefab's list of like children (name0, name1, ...), each one's place set in its field before it and its parts wake.
	static T[] IndexedChildren<T>(Component owner, string name, int count, string field) where T : Component
	{
		var panels = new T[count];
		for (int i = 0; i < panels.Length; i++)
		{
			var go = new GameObject(name + i);
			go.SetActive(false);
			go.transform.SetParent(owner.transform, false);
			panels[i] = go.AddComponent<T>();
			typeof(T).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(panels[i], i);
			go.SetActive(true);
		}
		return panels;
	}

	static T Off<T>(T behaviour) where T : Behaviour { behaviour.enabled = false; return behaviour; }

	static BattleRecordRewardPanel.WinLoseRewardPanel RewardSlots(Component row, string name) => new BattleRecordRewardPanel.WinLoseRewardPanel
	{
		Elements = System.Array.ConvertAll(Children<UnityEngine.UI.RawImage>(Child<RectTransform>(row, name), "m_Reward", 3), icon => new BattleRecordRewardPanel.RewardElement
			{ RewardIconImage = icon, RewardText = Child<UnityEngine.UI.Text>(icon, "RewardText"), RewardTipImage = Off(Child<UnityEngine.UI.Image>(icon, "RewardTipImage")) }),
	};

	// A side's panel for each of the two sides (name0, name1), its side in its m_Team.
	static T[] TeamPanels<T>(Component owner, string name) where T : Component => IndexedChildren<T>(owner, name, 2, "m_Team");

	// A map's spawn spots: three per team (0 and 1), the teams 100 apart facing each other.
	static object TeamSpawns(Component positions)
	{
		var field = typeof(StagePositions.RepawnPositions).GetField("mPositions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		var teams = new StagePositions.RepawnPositions[2];
		for (int team = 0; team < teams.Length; team++)
		{
			teams[team] = new StagePositions.RepawnPositions();
			field.SetValue(teams[team], FacingSpots(positions, "Respawn" + team + "_", 3, 10f, team == 0 ? -50f : 50f));
		}
		return teams;
	}

	// A map's spots for the team match, where each player is a side of its own (the first spawn takes its side's spot, a revival any): six around
	// the map's middle, 50 from it and facing it, each odd one across from the one before.
	static Transform[] MeleeSpawns(Component positions)
	{
		var spots = Children<Transform>(positions, "MeleeRespawn", 6);
		for (int i = 0; i < spots.Length; i++)
		{
			spots[i].rotation = Quaternion.Euler(0f, i / 2 * 60f + i % 2 * 180f, 0f);
			spots[i].position = spots[i].rotation * Vector3.back * 50f;
		}
		return spots;
	}

	// A side's score panel of the battle HUD: its title, score and rank icon, and the base's energy bar.
	static U_GameInfoUI.InfoUI GameInfoPanel(Component ui, string name)
	{
		var panel = Child<UGUIContainer>(ui, name);
		return new U_GameInfoUI.InfoUI { Container = panel, ScoreText = Child<UnityEngine.UI.Text>(panel, "ScoreText"), TitleText = Child<UnityEngine.UI.Text>(panel, "TitleText"),
			RankIcon = Child<UnityEngine.UI.Image>(panel, "RankIcon"), BaseEnergyImage = Child<UnityEngine.UI.Image>(panel, "BaseEnergyImage") };
	}

	// A side's spots in a row across (spacing apart) at z, facing the other side (the one at -z).
	static Transform[] FacingSpots(Component owner, string name, int count, float spacing, float z)
	{
		var spots = Children<Transform>(owner, name, count);
		for (int i = 0; i < spots.Length; i++)
		{
			spots[i].position = new Vector3((i - (count - 1) / 2f) * spacing, 0f, z);
			spots[i].rotation = Quaternion.Euler(0f, z < 0f ? 0f : 180f, 0f);
		}
		return spots;
	}

	// The upgrade page's tween: its control (the page) starts hidden, as the page is closed until opened.
	static Lobby2TweenPosition UpgradeTween(Component upgrade)
	{
		var tween = Child<Lobby2TweenPosition>(upgrade, "Tween");
		tween.Control = Child<dfPanel>(upgrade, "Page");
		tween.Control.IsVisible = false;
		return tween;
	}

	// A panel's canvas group, faded out as the prefab leaves it.
	static object HiddenGroup(Component owner)
	{
		var group = Child<CanvasGroup>(owner, "m_SelfPanel");
		group.alpha = 0f;
		return group;
	}

	// A closed uGUI panel of the prefab.
	static object HiddenPanel(Component owner, string name)
	{
		var panel = Child<UGUIContainer>(owner, name);
		panel.Hide();
		return panel;
	}

	// The name of the server the login connects to, as SwitchServer.SelectServer names it.
	static string ServerName() => Localization2.GetLang(SwitchServer.Location == PingTester.Location.RU ? "inf178" : "inf177");

	// A child with the tag that the code finds it by.
	static T Tagged<T>(Component owner, string name, string tag) where T : Component
	{
		var child = Child<T>(owner, name);
		child.gameObject.tag = tag;
		return child;
	}

	// A label whose text the prefab holds as a text key, which its TextLocalizer turns into the text.
	static UnityEngine.UI.Text LocalizedLabel(Component owner, string name, string key)
	{
		var label = PlainLabel(owner, name, key);
		label.gameObject.AddComponent<UnityEngine.UI.TextLocalizer>();
		return label;
	}

	// The war menu's function panel with its buttons (troops, war record, fuel, secretary, back to the lobby), wired to the menu.
	static object TacticsFunctions(Component menu)
	{
		var main = (MainMenu)menu;
		var panel = Child<FunctionPanel>(menu, "m_MenuFunctionPanel");
		InspectorButton(panel, "m_TroopButton", main.Function_TroopButton_OnClicked);
		InspectorButton(panel, "m_BattleRecordButton", main.Function_BattleRecordButton_OnClicked);
		InspectorButton(panel, "m_MagnetButton", main.Function_MagnetButton_OnClicked);
		InspectorButton(panel, "m_SecretaryButton", main.Function_SecretaryButton_OnClicked);
		InspectorButton(panel, "m_BackButton", main.Function_BackButton_OnClicked);
		return panel;
	}

	// The war record's toggles in its toggle group, each wired to its page.
	static object WarRecordToggles(Component panel)
	{
		var record = (TacticsBattleRecord)panel;
		var changes = new UnityEngine.Events.UnityAction<bool>[] { record.WorldStatusToggle_OnStateChanged, record.TeamRankingToggle_OnStateChanged, record.RewardToggle_OnStateChanged,
			record.PowerToggle_OnStateChanged, record.PrevBattleResultToggle_OnStateChanged, record.PrevBattleRankingToggle_OnStateChanged };
		var names = new[] { "WorldStatusToggle", "TeamRankingToggle", "RewardToggle", "PowerToggle", "PrevBattleResultToggle", "PrevBattleRankingToggle" };
		var group = panel.GetComponentInChildren<UnityEngine.UI.ToggleGroup>();
		var toggles = new UnityEngine.UI.Toggle[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			toggles[i] = InspectorToggle(panel, names[i], changes[i]);
			toggles[i].group = group;
		}
		return toggles;
	}

	// The war map's points (TacticsMap's private BattlePoint): the point "01", "02" .. with an animator, and a collider child that is clicked.
	static object WarMapPoints(Component map)
	{
		var type = map.GetType().GetField("m_BattlePoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).FieldType.GetElementType();
		var points = System.Array.CreateInstance(type, 2);
		for (int i = 0; i < points.Length; i++)
		{
			var point = Child<Animator>(map, (i + 1).ToString("00"));
			var entry = Activator.CreateInstance(type, true);
			type.GetField("transform").SetValue(entry, point.transform);
			type.GetField("animator").SetValue(entry, point);
			type.GetField("collider").SetValue(entry, Child<BoxCollider>(point, "Collider"));
			points.SetValue(entry, i);
		}
		return points;
	}

	// A child object holding a component that a prefab's list names.
	static T Child<T>(Component owner, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		return go.AddComponent<T>();
	}

	static Canvas ClosedCanvas(Component owner, string name)
	{
		var canvas = Child<Canvas>(owner, name);
		canvas.enabled = false;
		return canvas;
	}

	// The tank model's parts, which TankParts finds by name (so the field stays empty): hull, turret, launch points, effects, tracks, collider.
	static object TankModel(Component parts)
	{
		foreach (var path in new[] { "Body/TurretPivot/Turret/MainLaunchPoint", "Body/TurretPivot/Turret/2ndLaunchPoint", "Body/TurretPivot/Turret/LaunchPivot",
			"Effect/Smoker", "Effect/Track", "TrackRoot/Track", "TrackRoot/WheelFoward", "TrackRoot/WheelBack", "Collider" })
		{
			Transform t = parts.transform;
			foreach (var name in path.Split('/'))
			{
				Transform next = t.Find(name);
				if (next == null) { next = new GameObject(name).transform; next.SetParent(t, false); }
				t = next;
			}
		}
		parts.transform.Find("Collider").gameObject.AddComponent<BoxCollider>();
		return Engine.Unset;
	}

	// One of RecruitDriverView's three ability rows: its name and value texts.
	static RecruitDriverView.AbilityItem Ability(Component view, int n) =>
		new RecruitDriverView.AbilityItem { NameText = Child<UnityEngine.UI.Text>(view, "Ability" + n + "Name"), ValueText = Child<UnityEngine.UI.Text>(view, "Ability" + n + "Value") };

	// A number pad's digit buttons (Number0 to Number9), each labelled with its digit.
	static System.Collections.Generic.List<UnityEngine.UI.Button> DigitButtons(Component pad) => new System.Collections.Generic.List<UnityEngine.UI.Button>(System.Array.ConvertAll(
		Children<UnityEngine.UI.Button>(pad, "Number", 10), button => { Child<UnityEngine.UI.Text>(button, "Text").text = button.name.Substring(6); return button; }));

	// A prefab's list of like children (name0, name1, ...).
	static T[] Children<T>(Component owner, string name, int count) where T : Component
	{
		var children = new T[count];
		for (int i = 0; i < count; i++)
			children[i] = Child<T>(owner, name + i);
		return children;
	}

	// A tab strip with its page buttons (Tab0, Tab1, ...), as the prefab lays them out.
	static object TabStrip(Component owner, string name, int pages)
	{
		var strip = Child<UnityEngine.UI.UGUITab>(owner, name);
		for (int page = 0; page < pages; page++)
			Child<UnityEngine.UI.UGUITabButton>(strip, "Tab" + page).SetTabGroup(strip);
		return strip;
	}

	// The shop's tab toggles, named by Tabstrip.TabType, in the strip's own toggle group; the first is on.
	static object ShopTabs(Component strip)
	{
		var group = strip.GetComponentInChildren<UnityEngine.UI.ToggleGroup>();
		var toggles = System.Array.ConvertAll(Enum.GetNames(typeof(Tabstrip.TabType)), name => Child<UnityEngine.UI.Toggle>(strip, name));
		foreach (var toggle in toggles)
			toggle.group = group;
		toggles[0].isOn = true;
		return toggles;
	}

	// A tab group (the scroll rect of tab buttons) with its buttons (Tab0, Tab1, ...) registered as pages.
	static Tab TabGroup(Component owner, string name, int pages)
	{
		var tab = Child<Tab>(owner, name);
		for (int page = 0; page < pages; page++)
			tab.RegisterTab(Child<TabButton>(tab, "Tab" + page));
		return tab;
	}

	// The nation selector's region buttons, each showing its region's nations (the regions of Csv/Nation).
	static object NationRegions(Component selector)
	{
		var panel = Child<RectTransform>(selector, "RegionPanel");
		foreach (var region in new[] { "ASIA", "EUROPE", "AMERICA", "OCEANIA", "AFRICA", "OTHERS" })
			InspectorButton(panel, region, () => ((U_NationSelector)selector).ShowNationsInRegion(region));
		return panel;
	}

	// The server list's buttons (TW, RU) inside the list panel, which starts hidden.
	static object ServerButtons(Component switcher)
	{
		var list = ((SwitchServer)switcher).ServerListPanel;
		list.SetActive(false);
		var buttons = new[] { Child<SwitchServerBtn>(list.transform, "TW"), Child<SwitchServerBtn>(list.transform, "RU") };
		buttons[0].Location = PingTester.Location.TW;
		buttons[1].Location = PingTester.Location.RU;
		return buttons;
	}

	// A toggle of a radio group: the group (a child of the owner, made once) switches the others off.
	static UnityEngine.UI.ToggleEx GroupToggle(Component owner, string name, string group)
	{
		var holder = owner.transform.Find(group);
		var toggle = Child<UnityEngine.UI.ToggleEx>(owner, name);
		toggle.group = holder != null ? holder.GetComponent<UnityEngine.UI.ToggleGroup>() : Child<UnityEngine.UI.ToggleGroup>(owner, group);
		return toggle;
	}

	// A screen's close button, wired to its CloseUI, under the screen's canvas (its root) that the field names.
	static object CloseButton(Component screen, UnityEngine.Events.UnityAction close)
	{
		InspectorButton(screen, "m_CloseBtn", close);
		return RootWidget(screen, "m_Canvas");
	}

	// A button whose click the prefab wires in the inspector.
	static object InspectorButton(Component owner, string name, UnityEngine.Events.UnityAction click)
	{
		var go = new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		var button = go.AddComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(click);
		return button;
	}

	// A toggle whose change the prefab wires in the inspector.
	static UnityEngine.UI.Toggle InspectorToggle(Component owner, string name, UnityEngine.Events.UnityAction<bool> change)
	{
		var toggle = Child<UnityEngine.UI.Toggle>(owner, name);
		toggle.onValueChanged.AddListener(change);
		return toggle;
	}

	// The lobby's mode carousel: a card per mode id (SingleModeUI.GameMode 0 to 5), named as SingleModeUI finds it, each card its own button.
	static object ModeCards(Component modeUI)
	{
		var links = new[] { SingleModeObj.LinkID.DeathMatch, SingleModeObj.LinkID.TeamMatchMode, SingleModeObj.LinkID.WeakBattle,
			SingleModeObj.LinkID.BloodyBattleMode, SingleModeObj.LinkID.MutliMode, SingleModeObj.LinkID.ExperienceMode };
		var cards = new System.Collections.Generic.List<GameObject>();
		for (int id = 0; id < links.Length; id++)
		{
			var card = new GameObject("Button_" + (SingleModeUI.GameMode)id);
			card.transform.SetParent(modeUI.transform, false);
			var mode = card.AddComponent<SingleModeObj>();
			mode.Id = id;
			mode.ObjLinkID = links[id];
			if (id == 0) card.tag = "DeathMathcMode"; // as the lobby tutorial finds the death match and experience cards
			if (id == 5) card.tag = "ExperienceMode";
			cards.Add(card);
		}
		return cards;
	}

	// The experience mode's level card (Level1 to Level3), its level set before it wakes.
	static ExperienceModeItem ExperienceLevel(Component modeUI, int level)
	{
		var go = new GameObject("Level" + level);
		go.SetActive(false);
		go.transform.SetParent(modeUI.transform, false);
		var item = go.AddComponent<ExperienceModeItem>();
		item.StageLevel = (ExperienceModeItem.Level)level;
		go.SetActive(true);
		return item;
	}

	static readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();
	static volatile bool inputEnded;

	/// <summary>Gives the engine the scene table and the scenes' assets.</summary>
	public static void RegisterScenes()
	{
		Engine.ConcreteType = type => ConcreteTypes.TryGetValue(type, out var concrete) ? concrete : null;
		Engine.SceneAsset = (type, field, fieldType) =>
			SceneAssets.TryGetValue(type.Name + "." + field, out var path) ? Resources.Load(path, fieldType) : null;
		foreach (var key in StarPanels)
			SceneValues[key] = owner => StarPanel(owner, key.Substring(key.IndexOf('.') + 1));
		// A special weapon's upgraded figures, each on its image (shown only where the upgrade changes the stat), which hides it with it.
		foreach (var plus in new[] { "m_DamagePlus", "m_ReloadPlus", "m_AmountPlus" })
		{
			SceneValues["SubWeaponItem." + plus] = item => Child<UnityEngine.UI.Text>(Child<UnityEngine.UI.Image>(item, plus + "Image"), plus);
			SceneValues["SubWeaponItem." + plus + "Image"] = item => item.transform.Find(plus + "Image").gameObject;
		}
		Engine.SceneValue = (component, field) => SceneValues.TryGetValue(component.GetType().Name + "." + field, out var make) ? make(component) : RootWidget(component, field);
		Engine.PrefabComponents = path => Prefabs.TryGetValue(path, out var names)
			? System.Array.ConvertAll(names, name => (name.Contains('/') ? name.Split('/')[0] : null, FindType(name.Substring(name.IndexOf('/') + 1)))) : null;
		foreach (var (scene, roots) in Scenes)
			Engine.RegisterScene(scene, () => Build(roots));
		// The map scenes (S010, ...): the spawn positions and the stage root; the level loader (Prefab/LevelLoaderV3) comes with the match, the main camera with its camera rig.
		foreach (var map in new[] { "S001", "S010", "S011", "S013", "S014", "S015" })
			Engine.RegisterScene(map, () => Build(new[] { EventSystemRoot, ("Position", false, new string[0]), ("SceneRoot", false, new[] { "Stage" }) }));
	}

	public static int Main(string[] args)
	{
		RegisterScenes();
		string first = "NewLoad";
		TextReader input = Console.In;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scene" && i + 1 < args.Length) first = args[++i];
			else input = new StreamReader(args[i]);
		}
		var reader = new Thread(() =>
		{
			string line;
			while ((line = input.ReadLine()) != null) Commands.Enqueue(line);
			inputEnded = true;
		}) { IsBackground = true };
		reader.Start();

		Application.LoadLevel(first);
		return Run();
	}

	static void Build((string root, bool persistent, string[] components)[] roots)
	{
		foreach (var (name, persistent, components) in roots)
		{
			if (persistent && GameObject.Find("/" + name) != null)
				continue;
			var go = new GameObject(name);
			if (name == "Main Camera") go.tag = "MainCamera"; // as Unity tags a scene's main camera
			if (persistent)
				UnityEngine.Object.DontDestroyOnLoad(go);
			foreach (var typeName in components)
			{
				var type = FindType(typeName);
				if (type == null)
					Console.WriteLine("player: " + typeName + " is not in the build");
				else
					go.AddComponent(type);
			}
		}
	}

	static System.Type FindType(string typeName)
	{
		return System.Type.GetType(typeName + ", Ixvirex") ?? System.Type.GetType(typeName + ", UnityEngine");
	}

	static int Run()
	{
		var clock = Stopwatch.StartNew();
		double waitUntil = 0;
		while (true)
		{
			if (clock.Elapsed.TotalSeconds >= waitUntil)
			{
				if (Commands.TryDequeue(out var line))
				{
					if (line.Trim() == "quit") return 0;
					if (line.Trim().StartsWith("wait "))
						waitUntil = clock.Elapsed.TotalSeconds + double.Parse(line.Trim().Substring(5), System.Globalization.CultureInfo.InvariantCulture);
					else
						Execute(line);
					continue;
				}
				if (inputEnded || Engine.QuitRequested) return 0;
			}
			var start = clock.Elapsed.TotalSeconds;
			Engine.Tick(FrameSeconds);
			var left = FrameSeconds - (clock.Elapsed.TotalSeconds - start);
			if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
		}
	}

	/// <summary>Runs one typed command: click PATH, type PATH TEXT, press KEY [SECONDS] (a KeyCode name, held for the seconds),
	/// drag PATH DX DY (a drag on the object by DX, DY pixels), submit (the web view's page) or dump.</summary>
	public static void Execute(string line)
	{
		// As in Unity, what was added since the last frame has started before the input is read.
		Engine.CallStarts();
		var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#")) return;
		switch (parts[0])
		{
			case "dump": Dump(); break;
			case "click": Click(string.Join(" ", parts, 1, parts.Length - 1)); break;
			case "type": TypeText(parts[1], parts.Length > 2 ? parts[2] : ""); break;
			case "press": Input.Press(Enum.Parse<KeyCode>(parts[1]), parts.Length > 2 ? float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture) : 0f); break;
			case "drag": Drag(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
			case "submit": AndroidHost.SubmitPage(); break;
			default: Console.WriteLine("player: unknown command " + parts[0]); break;
		}
	}

	static GameObject Target(string path)
	{
		var go = Engine.FindByPath(path);
		if (go == null) Console.WriteLine("player: no object at " + path);
		return go;
	}

	// The object a pointer's raycast hits: active, its own collider (NGUI's, a 3D object's) on, under no canvas group that lets
	// raycasts through (up to one ignoring its parents or an overriding canvas), no canvas off up to its nearest canvas, and its canvas's raycaster handling them.
	static GameObject PointerTarget(string path)
	{
		var go = Target(path);
		if (go == null) return null;
		if (!TakesPointer(go)) Console.WriteLine("player: the object at " + path + " takes no pointer");
		else if (!ModuleLetsThrough(go)) Console.WriteLine("player: the input module lets no press through to " + path);
		else return go;
		return null;
	}

	// As in Unity, a press reaches the object through the event system's current input module (none on, none goes through), which
	// may let fewer through (the lobby tutorial's, only its targets); DFGUI's own input does not go through it.
	static bool ModuleLetsThrough(GameObject go)
	{
		if (Own<dfControl>(go.transform) != null) return true;
		var module = EventSystem.current == null ? null : EventSystem.current.currentInputModule;
		return module != null && module.LetsPressThrough(go);
	}

	static bool TakesPointer(GameObject go)
	{
		var collider = Own<Collider>(go.transform);
		if (!go.activeInHierarchy || (collider != null && !collider.enabled)) return false;
		// A DFGUI control is hit by DFGUI's own input, which no uGUI canvas group, canvas or raycaster reaches (the respawn screen
		// takes its pick while the faded HUD around it waits for the tank).
		if (Own<dfControl>(go.transform) != null) return true;
		bool groups = true, raycaster = false, drawn = false;
		for (var t = go.transform; t != null; t = t.parent)
		{
			foreach (var group in t.GetComponents<CanvasGroup>())
				if (groups && !group.blocksRaycasts) return false;
				else if (group.ignoreParentGroups) groups = false;
			// As in Unity, the object draws on its nearest canvas that is on and is hit by that canvas's raycaster: a canvas turned off
			// above them (a closed screen holding a screen of its own, as the options hold their button layout) hides it no more.
			var canvas = Own<Canvas>(t);
			if (canvas != null && !canvas.enabled && !drawn) return false;
			if (canvas != null && canvas.overrideSorting) groups = false;
			var caster = raycaster ? null : Own<UnityEngine.UI.GraphicRaycaster>(t);
			if (caster != null && (!caster.enabled || (caster is UnityEngine.UI.GraphicRaycasterEx ex && !ex.handleRaycast))) return false;
			raycaster |= caster != null;
			drawn |= canvas != null && raycaster;
		}
		return true;
	}

	// The component the object holds (a placeholder's GetComponent would add one).
	static T Own<T>(Transform t) where T : Component => t.GetComponents<T>() is { Length: > 0 } own ? own[0] : null;

	static void Click(string path)
	{
		var go = PointerTarget(path);
		if (go == null) return;
		ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current) { pointerPress = go }, ExecuteEvents.pointerClickHandler);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	// drag PATH DX DY: the path may hold spaces; the last two words are the drag in pixels.
	static void Drag(string[] words)
	{
		var go = PointerTarget(string.Join(" ", words, 1, words.Length - 3));
		if (go == null) return;
		var delta = new Vector2(float.Parse(words[^2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(words[^1], System.Globalization.CultureInfo.InvariantCulture));
		// Pressed on the object's place on the screen, released DX, DY away.
		var press = new Vector2(go.transform.position.x, go.transform.position.y);
		var data = new PointerEventData(EventSystem.current) { pointerPress = go, pointerDrag = go, dragging = true, delta = delta, pressPosition = press, position = press + delta };
		// As Unity sends them: the press, the drag, the release, then the drag's end.
		ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
		ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
	}

	static void TypeText(string path, string text)
	{
		var go = PointerTarget(path);
		if (go == null) return;
		foreach (var handler in go.GetComponents<ITypeTextHandler>())
			handler.OnTypeText(text);
	}

	static void Dump()
	{
		foreach (var root in Engine.Roots())
			Dump(root.transform, "");
	}

	static void Dump(Transform t, string indent)
	{
		var text = "";
		foreach (var c in t.GetComponents<Component>())
		{
			var prop = c == null ? null : c.GetType().GetProperty("text") ?? c.GetType().GetProperty("Text");
			// A game component's own text property may read a label it only finds when it wakes (a hidden one has not).
			try { if (prop != null && prop.PropertyType == typeof(string)) text += " \"" + prop.GetValue(c) + "\""; }
			catch (System.Reflection.TargetInvocationException) { }
			if (c is UnityEngine.UI.Toggle toggle) text += toggle.isOn ? " [on]" : " [off]";
			if (c is TabButton tab) text += tab.isOn ? " [on]" : " [off]";
			if (c is UnityEngine.UI.Graphic graphic && !graphic.enabled) text += " (off)";
			// An image or label drawn see-through, as a star not reached (uGUITools.SetStar).
			else if (c is UnityEngine.UI.Graphic seen && seen.color.a < 1f) text += " (alpha " + seen.color.a.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
		}
		var alpha = System.Array.ConvertAll(t.GetComponents<CanvasGroup>(), group => group.alpha);
		var faded = System.Array.Exists(alpha, a => a == 0f);
		var seeThrough = System.Array.Find(alpha, a => a > 0f && a < 1f);
		var closed = Own<Canvas>(t) is Canvas canvas && !canvas.enabled;
		Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (hidden)") + (faded ? " (faded)" : "") + (seeThrough > 0f ? " (alpha " + seeThrough.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" : "")
			+ (closed ? " (closed)" : "") + text);
		for (int i = 0; i < t.childCount; i++)
			Dump(t.GetChild(i), indent + "  ");
	}
}
