/*
 * Sends hit-judge analytics to a dedicated Google Analytics tracker. Initial creates the tracker
 * once on a persistent GameObject and sets its tracking codes, dispatch period, sampling and
 * session settings. The logging methods send screen views through that tracker, so Initial must
 * run before any of them. Custom dimensions are sent as a screen view under HASH.SCREEN_NAME, and
 * HASH.ID holds the dimension indices used as keys. Every logging method is marked Conditional, so
 * its calls are dropped from builds that do not define SUPPORT_JUDGE_ANALYTICS.
 */
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// 自訂的Hit統計
/// </summary>
public static class JudgeTracker {

    private const string SUPPORT_JUDGE_ANALYTICS = "SUPPORT_JUDGE_ANALYTICS";

    // ============================================================

    /// <summary>
    /// 客製化參數
    /// </summary>
    public static class HASH {

        public const string SCREEN_NAME = "客製化參數";

        public static class ID {
            public const int DEVICE_NAME  = 1;
            public const int ROOM_UID = 2;
        }
    }

    /// <summary>
    /// GA中的分類
    /// </summary>
    public static class Screen {
        public const string LAUNCHER = "LAUNCHER 畫面";
        public const string LOAD = "LOAD 畫面";
        public const string LOGIN = "LOGIN 畫面";

        public const string GAME_BEGIN = "遊戲開始";
        public const string GAME_END = "遊戲結束";
    }
    

    // ============================================================

    private static bool mIsStartupRoom;

    // ===========================================================

    private static GoogleAnalyticsV3 mGA = null;
    /// <summary>
    /// A non-null tracker means Initial has already run. Later calls to Initial return without
    /// creating a second GameObject.
    /// </summary>
    private static bool IsInitial {
        get { return mGA != null; }
    }

    // ============================================================

    public static void Initial()
    {
        if ( IsInitial ) {
            return;
        }
        
        string trackingCode = "UA-XXXXXXXX-X";
        
        // The tracker lives as a component on its own named GameObject.
        GameObject go = new GameObject( "JudgeAnalytics" );
        {
            mGA = go.AddComponent<GoogleAnalyticsV3>();

            mGA.androidTrackingCode = trackingCode;
            mGA.IOSTrackingCode = trackingCode;
            mGA.otherTrackingCode = trackingCode;
            
            mGA.productName = "Tank Hit Judge";            // 名稱
            mGA.bundleIdentifier = "com.ixvirex.tank.android";
            mGA.bundleVersion = Platform.getAppVersion();
            
            mGA.dispatchPeriod = 3;                     // 每個多少時間發送
            mGA.sampleFrequency = 100;                  // [0-100]，頻率，將資料發送給GA的機率
            mGA.logLevel = GoogleAnalyticsV3.DebugMode.WARNING;       // 顯示Debug信息等級
            mGA.anonymizeIP = false;                    // [是否將IP資訊加上匿名遮蔽]
            mGA.dryRun = false;                         // [是否進行測試]
            mGA.sessionTimeout = 1800;                  // Session的timeout時間
        }
        // Keeps the tracker alive across scene loads, so one instance serves the whole session.
        GameObject.DontDestroyOnLoad( go );
    }

    /// <summary>
    /// Calls to this method are removed unless SUPPORT_JUDGE_ANALYTICS is defined where it is
    /// called.
    /// </summary>
    [Conditional( SUPPORT_JUDGE_ANALYTICS )]
    public static void LogCustomDimension( int key, string value ) {
        AppViewHitBuilder builder = new AppViewHitBuilder()
            .SetScreenName( HASH.SCREEN_NAME ).SetCustomDimension( key, value );
        // Uses mGA directly, so calling this before Initial leaves mGA null.
        mGA.LogScreen( builder );
    }
    
    [Conditional( SUPPORT_JUDGE_ANALYTICS )]
    public static void LogScreen( string screen ) {
        AppViewHitBuilder builder = new AppViewHitBuilder()
           .SetScreenName( screen );
        mGA.LogScreen( builder );
    }

    [Conditional( SUPPORT_JUDGE_ANALYTICS )]
    public static void LogDimensionDeviceName()
    {
    }
    
    [Conditional( SUPPORT_JUDGE_ANALYTICS )]
    public static void LogDimensionRoomID( string roomID ) {
        // Only the first call sets the flag. Every later call returns at once.
        if ( mIsStartupRoom ) {
            return;
        }

        mIsStartupRoom = true;
    }
}
