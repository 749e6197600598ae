using UnityEngine;
using System.Collections.Generic;
using static AchievementLink;
using System.Diagnostics;

public static class GoogleTracker {
	private const string SUPPORT_GAME_ANALYTICS = "SUPPORT_GAME_ANALYTICS";

	private static GoogleAnalyticsV3 mGA = null;

	private static GASpeedMeasure mSpeedMeasure;

	public static bool IsInitial { get { return mGA != null; } }

	private static bool IsBeginner { get {
			if (Client.Instance == null) return false;

			return Client.Instance.SessionStatusCode == (int)ACHIEVEMENT_STATUS.NEWBIE;
		}
	}

	public static void Initial() {
		if (IsInitial) return;

		string id = "UA-00000000-0";

		GameObject obj = new GameObject("GoogleAnalytics");
		mGA = (GoogleAnalyticsV3)obj.AddComponent<GoogleAnalyticsV3>();
			mGA.androidTrackingCode = id;
			mGA.IOSTrackingCode = id;
			mGA.otherTrackingCode = id;

			mGA.productName = "Tank Hit";
			mGA.bundleIdentifier = "com.ixvirex.tank.android";
			mGA.bundleVersion = Platform.getAppVersion();

			mGA.dispatchPeriod = 5;
			mGA.sampleFrequency = 100.0f;
			mGA.logLevel = GoogleAnalyticsV3.DebugMode.WARNING;
			mGA.anonymizeIP = false;
			mGA.dryRun = false;
			mGA.sessionTimeout = 30 * 60;

		mSpeedMeasure = obj.AddComponent<GASpeedMeasure>();

		MonoBehaviour.DontDestroyOnLoad(obj);
	}

	#region Helper methods
	/// <summary>
	/// 啟用廣告追蹤
	/// </summary>
	/// <param name="flag"></param>
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void EnableAdvertisingIdCollection(bool flag) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		//default: true
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass GAClass = new AndroidJavaClass("com.google.android.gms.analytics.GoogleAnalytics");
		AndroidJavaObject GAiObj = GAClass.CallStatic<AndroidJavaObject>("getInstance", currentActivity);			
		AndroidJavaObject newTracker = GAiObj.Call<AndroidJavaObject>("newTracker", mGA.androidTrackingCode);
		newTracker.Call("enableAdvertisingIdCollection", flag);
		
		#else
		
		#endif
	}

	/// <summary>
	/// 客製化各參數
	/// </summary>
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void LogCustomDimension(int key, string value) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		AppViewHitBuilder hit = new AppViewHitBuilder()
		.SetScreenName(HASH.SCREEN_NAME)
		.SetCustomDimension(key, value);
		mGA.LogScreen(hit);
		
		#else
		
		#endif
	}
	#endregion Helper methods

	#region Screen
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void LogScreen(string screen) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		
		string screenName = screen;
		if (IsBeginner)
			screenName = string.Format("[{0}]{1}", "新手", screen);

		AppViewHitBuilder hit = new AppViewHitBuilder().SetScreenName(screenName);
		mGA.LogScreen(hit);
		
		#else
		
		#endif
	}
	#endregion Screen

	#region Event - Assistant
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void AssistantLogEvent(int linkId) {
		LogEvent(Assistant.Category, Assistant.GetLinkName((Link)linkId));
	}
	#endregion Event - Assistant

	#region Event - Main Menu
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void MainMenuLogEvent(string menuId) {
	}
	#endregion Event - Main Menu

	#region Event - Disconnect
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void DisconnectLogEvent(string action, string errMsg) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		
		string label = string.Format("[{0}]{1}", SceneMgr.InGame?"遊戲":"大廳", errMsg);
		LogEvent(Disconnect.Category, action, label);
		
		#else
		
		#endif
	}
	#endregion Event - Disconnect

	[Conditional(SUPPORT_GAME_ANALYTICS)]
	private static void LogEvent(string category, string action = "", string label = "") {
		#if UNITY_IOS

		#elif UNITY_ANDROID
		
		EventHitBuilder hit = new EventHitBuilder();
		hit.SetEventCategory(category);
		hit.SetEventAction(action);
		hit.SetEventLabel(label);
		mGA.LogEvent(hit);
		
		#else
		
		#endif
	}

	#region Event - New User Login Bonus
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void NewUserLoginLogEvent(string action, string label) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(NewUserLoginBonus.Category, action, label);
		#else
		
		#endif
	}
	#endregion Event - New User Login Bonus

	#region Event - New Bie Level
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void NewBieLevelEvent(string action, string label) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(NewBieLevel.Category, action, label);
		#else
		
		#endif
	}
	#endregion Event - New Bie Level

	#region Event - New Bie Giftpack
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void NewBieGiftpackEvent(string action, string label) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(NewbieGiftpack.Category, action, label);
		#else
		
		#endif
	}
	#endregion Event - New Bie Giftpack

	#region Event - Mission
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void MissionEvent(string action, string label) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(Mission.Category, action, label);
		#else
		
		#endif
	}
	#endregion Event - Mission

	#region Event - Play Mode
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void PlayModeEvent(string action, string label) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(PlayMode.Category, action, label);
		#else
		
		#endif
	}
	#endregion Event - Play Mode

	#region Event - Into Game Scene
	/// <summary>The steps from the lobby into a battle (asset, sound and effect loading).</summary>
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void IntoGameSceneEvent(string action, string label) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(IntoGameScene.Category, action, label);
		#else
		
		#endif
	}
	#endregion Event - Into Game Scene

	#region Timing - Measure Speed
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void StartMeasureSpeed() {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		mSpeedMeasure.StartMeasure();
		#else
		
		#endif
	}
	#endregion Timing - Measure Speed

	#region Timing - Asset load timing
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void AssetLoadTiming(float interval, string name = "", string label = "") {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogTiming(Timing.Category.ASSET_LOADING, interval * 1000.0f, name, label);
		#else
		
		#endif
	}
	#endregion Timing - Asset load timing

	#region Log Timing
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void LogTiming(string category, float interval, string name = "", string label = "") {
		#if UNITY_IOS

		#elif UNITY_ANDROID
		TimingHitBuilder hit = new TimingHitBuilder();
		hit.SetTimingCategory(category);
		hit.SetTimingInterval((long)interval);
		hit.SetTimingName(name);
		hit.SetTimingLabel(label);
		mGA.LogTiming(hit);
		#else
		
		#endif
	}
	#endregion Log Timing

	#region Issue
	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void IssueDL(string errType, string ip, string errMsg) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent(errType, ip, errMsg);
		#else
		
		#endif
	}

	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void Issue(string errType, string errMsg) {
		#if UNITY_IOS

		#elif UNITY_ANDROID
		LogEvent("其它錯誤", errType, errMsg);
		#else
		
		#endif
	}

	[Conditional(SUPPORT_GAME_ANALYTICS)]
	public static void GameIssue(string errType, string errMsg) {
		#if UNITY_IOS
		
		#elif UNITY_ANDROID
		LogEvent("遊戲錯誤", errType, errMsg);
		#else
		
		#endif
	}
	#endregion Issue

	#region Transaction
	public static void TransactionAction(string transactionID, string affiliation, double revenue, string code = "Gold", double tax = 0.0f, double shipping = 0.0f) {
		#if UNITY_IOS

		#elif UNITY_ANDROID
		mGA.LogTransaction(new TransactionHitBuilder()
			    .SetTransactionID(transactionID)
			    .SetAffiliation(affiliation)
			    .SetRevenue(revenue)
			    .SetTax(tax)
			    .SetShipping(shipping)
			   );
		#else
		
		#endif
	}

	public static void TransactionItem(string itemID, string itemName, string itemSKU, string itemCategory, double price, long quantity = 1, string code = "Gold") {
		#if UNITY_IOS

		#elif UNITY_ANDROID
		mGA.LogItem(new ItemHitBuilder()
			    .SetTransactionID(itemID)
			    .SetName(itemName)
			    .SetSKU(itemSKU)
			    .SetCategory(itemCategory)
			    .SetPrice(price)
			    .SetQuantity(quantity)
			   );
		#else
		
		#endif
	}
	#endregion Transaction

	[Conditional("SHOW_TRACK")]
	public static void Log(string format, params object[] args) {
		UnityEngine.Debug.Log("<color=#BBFF00>" + string.Format(format, args) + "</color>");
	}

	public static void MyTest() {
	}

	public static class Assistant {
		#region Define
		public const string Category = "小秘書";

		private static readonly Dictionary<Link, string> JOB_MAP = new Dictionary<Link, string> {
			{ Link.Garage,    		    "車庫" },
			{ Link.TankUpgrade,   	  	"坦克升級" },
			{ Link.Decal, 	    		"貼紙" },
			{ Link.Paint,     	  	    "迷彩" },
			{ Link.Weapon,    		    "特殊武器" },
			{ Link.Ranking,   		    "排行榜" },
			{ Link.Magnet,    		    "補充磁鐵" },
			{ Link.Iap,       		    "儲值頁" },
			{ Link.DriverEquip,   		"裝備駕駛員" },
			{ Link.NormalRecruit,  	    "一般抽駕駛員" },
			{ Link.EliteRecruit,   	    "菁英抽駕駛員" },
			{ Link.PlayerInfo, 		    "個人資訊" },
			{ Link.Legion,     			"軍團" },
			{ Link.Mission,     		"任務" },
			{ Link.Url,       		    "外連網站" },
			{ Link.Coupon,    		    "優待卷" },
			{ Link.Battle,				"戰鬥" },
			{ Link.WeakBattle,  	    "弱連網" },
			{ Link.Inbox,  			    "禮物盒" },
			{ Link.LegionChatChannel,   "軍團頻道" },
			{ Link.ContentUnlock,   	"升級解鎖提示" },
			{ Link.MissionAchievement,  "成就任務" },
			{ Link.RandomMission,   	"每日任務" },
			{ Link.DriverList,   	    "駕駛員清單" }
		};
		#endregion Define

		public static string GetLinkName(Link link) {
			string job = string.Empty;
			if (!JOB_MAP.TryGetValue(link, out job))
				job = link.ToString();
			return job;
		}
	}

	public static class Timing {
		public static class Category {
			public static string GAME_FPS = "Game FPS";
			public static string SOCKET_FPS = "Socket Ping";
			public static string JUDGE_FPS = "Judge Ping";
			public static string ASSET_LOADING = "資源下載速度";
		}

		public static class Name {
			public const string MATCH_DOWNLOAD = "配桌資源下載";
			public const string MAP_DOWNLOAD = "地圖資源下載";
		}
	}
		
	public static class Disconnect {
		public const string Category = "斷線事件";

		public static class Action {
			public const string SOCKET = "Socket";
			public const string NETWORK = "Network";
		}
	}

	public static class HASH {
		public const string SCREEN_NAME = "客製化參數";

		public static class ID {
			public const int UUID = 2;
			public const int ACCOUNT = 3;
			public const int DEVICE_CPU = 4;
			public const int DEVICE_MEMORY = 5;
			public const int LEVEL = 6;
		}
	}

	public static class Item {
		public static class Category {
			public const string DRIVER = "駕駛員";
			public const string TANK = "坦克";
			public const string SUBWEAPON = "副武器";
			public const string DECAL = "徽章";
			public const string PAINT = "迷彩";
			public const string SKIN = "塗裝";
			public const string DRIVER_BOX = "駕駛員倉庫";
			public const string UPGRADE_TANK = "強化坦克";
			public const string UPGRADE_SUBWEAPON = "強化副武器";
			public const string BOOST_UPGRADE_TANK = "加速強化坦克";
			public const string BOOST_UPGRADE_SUBWEAPON = "加速強化副武器";
		}

		public static class ID {
			public const string ELITE_DRIVER = "[菁英駕駛員]";
			public const string TANK = "[坦克]";
			public const string SUBWEAPON = "[副武器]";
			public const string DECAL = "[徽章]";
			public const string PAINT = "[迷彩]";
			public const string SKIN = "[塗裝]";
			public const string DRIVER_BOX = "[駕駛員倉庫]";
			public const string UPGRADE_TANK = "[強化坦克]";
			public const string UPGRADE_SUBWEAPON = "[強化副武器]";
			public const string BOOST_UPGRADE_TANK = "[加速強化坦克]";
			public const string BOOST_UPGRADE_SUBWEAPON = "[加速強化副武器]";
		}
	}

	public static class MainMenu {
		public const string Category = "下方選單";

		public static class Action {
			public const string MISSION = "任務";
			public const string GARAGE = "車庫";
			public const string RECRUIT = "駕駛員招募";
			public const string RANKING = "排行榜";
			public const string LEGION = "軍團";
			public const string IAP = "儲值";
			public const string BATTLE = "開戰";
			public const string CHAT = "聊天";
		}
	}

	#region Event - New Bie Level
	public static class NewBieLevel {
		public const string Category = "新手衝等禮包事件";

		/// <summary>
		/// 用String.Format的填寫方式，傳入衝等等級做填滿
		/// </summary>
		public static class Action {
			//打開新手衝等UI : Level
			public const string OPEN_NEWBIELEVEL_UI = "打開新手衝等UI : Level : {0}";
			//領取新手衝等獎勵: Level : 1, 2
			public const string GET_REWARD = "領取新手衝等獎勵 : Level : {0}";
			//關閉新手衝等UI
			public const string CLOSE_UI = "關閉新手衝等UI : Level : {0}";
		}

		public static class Label {
			public const string CAN_GET_REWARD = "可以領取獎勵";
			public const string HAVE_GET_REWARD = "已領取獎勵";
		}

		public static class Screen {
			public const string REWARD_VIEW = "新手衝等畫面";
			public const string REWARDTIPS_VIEW = "衝等獎勵說明畫面";
		}
	}
	#endregion Event - New Bie Level

	#region Event - New User Login Bonus
	public static class NewUserLoginBonus {
		public const string Category = "新手戰鬥簽到事件";

		public static class Action {
			public const string OPEN_NEWUSERLOGINBONUS_UI = "[打開戰鬥簽到UI]";
			public const string GET_REWARD = "[領取戰鬥簽到獎勵]";
			public const string DIRECT_PLAY = "[馬上玩]";
			public const string CLOSE_UI = "[關閉戰鬥簽到UI]";
		}

		public static class Label {
			public const string CAN_GET_REWARD = "已簽到，可以領取獎勵";
			public const string CAN_DIRECT_PLAY = "已達簽到時間，可以馬上玩";
			public const string WAIT = "未達簽到時間";
		}

		public static class Screen {
			public const string REWARD_VIEW = "戰鬥簽到畫面";
			public const string REWARDTIPS_VIEW = "戰鬥簽到獎勵說明畫面";
		}
	}
	#endregion Event - New User Login Bonus

	#region Event - Newbie Gift pack
	/// <summary>
	/// 請搭配Funnel Node之畫面統計資料做判讀
	/// </summary>
	public static class NewbieGiftpack {
		public const string Category = "新手首儲禮包事件";

		public static class Action {
			public const string IS_NEWBIE_GIFTPACK_SHOW = "是否顯示新手首儲禮包 : Level : {0}, Show : {1}";
			//打開新手首儲禮包UI : Level : {0}
			public const string OPEN_NEWBIE_GIFTPACK_UI = "打開新手首儲禮包UI : Level : {0}";
			//購買新手首儲禮包 : 購買類型 : ('600', '1300', '3500')
			public const string BUY_GIFTPACK = "購買新手首儲禮包 : 購買類型 : {0}";
		}
	}
	#endregion Event - Newbie Gift pack

	#region Event - Play Mode
	public static class Mission {
		public const string Category = "任務事件";
	}

	public static class IntoGameScene {
		public const string Category = "大廳進入遊戲流程事件";
	}

	public static class PlayMode {
		public const string Category = "模式選擇事件";

		public static class Action {
			public const string GO_DEATHMATCH_MODE = "進入殲滅模式";
			public const string GO_TEAMMATCH_MODE = "進入亂鬥模式";
			public const string GO_BLOODYBATTLE_MODE = "進入血戰模式";
			public const string GO_MULTI_MODE = "進入組隊模式";
			public const string GO_TACTIC_MODE = "進入戰役模式";
			public const string GO_EXPERIENCE_MODE = "進入升級模式";

			public const string SUCCESS_IN_DEATHMATCH_MODE = "成功入桌，進入殲滅模式";
			public const string SUCCESS_IN_TEAMMATCH_MODE = "成功入桌，進入亂鬥模式";
			public const string SUCCESS_IN_MULTI_MODE = "成功入桌，進入組隊模式";
			public const string SUCCESS_IN_BLOODYBATTLE_MODE = "成功入桌，進入血戰模式";
			public const string SUCCESS_IN_TACTIC_MODE = "成功入桌，進入戰役模式";
			public const string SUCCESS_IN_EXPERIENCE_MODE = "成功入桌，進入升級模式";

			//選擇 {0}級磁卡關卡
			public const string CHOICE_EXPERIENCE_MODE = "選擇 {0}級磁卡關卡";
		}
	}
	#endregion Event - Play Mode

	#region Screen
	public static class Screen {
		public const string LAUNCHER = "LAUNCHER 畫面";
		public const string LOAD = "LOAD 畫面";
		public const string LOGIN = "LOGIN 畫面";
		public const string LOBBY = "大廳場景";
		public const string MATCHUI = "配桌畫面";
		public const string GAME = "遊戲場景";
		public const string RESULT_SMALL = "遊戲小結算";
		public const string RESULT_BIG = "遊戲大結算";
		public const string TACTICS_BATTLE = "戰役模式-觸發戰鬥";
	}
	#endregion Screen

	public static class Transaction {
		public static class ID {
			public const string GACHA = "轉蛋機";
			public const string TANK = "解鎖坦克";
			public const string SUBWEAPON = "解鎖副武器";
			public const string DECAL = "解鎖徽章";
			public const string PAINT = "解鎖迷彩";
			public const string SKIN = "解鎖塗裝";
			public const string ADD_DRIVER_BOX = "擴充駕駛員倉庫";
			public const string UPGRADE_TANK = "強化坦克";
			public const string UPGRADE_SUBWEAPON = "強化副武器";
			public const string BOOST_UPGRADE_TANK = "加速強化坦克";
			public const string BOOST_UPGRADE_SUBWEAPON = "加速強化副武器";
		}
		public static class TransactionFrom {
			public const string GACHA = "轉蛋機";
			public const string DRIVERBOX = "轉蛋機";
			public const string GARAGE = "車庫";
		}
	}
}
