/*
 * Bridges Unity C# code to the Android Java side through JNI wrappers. Most UI, login, web view,
 * purchase-routing and alarm requests are not carried out here: each is packed into a message
 * code, two ints and one object, and handed to a static postMessage on one cached Java class. That
 * makes the meaning of arg1, arg2 and the payload order a contract with the Java receiver. Queries
 * such as screen size, language, storage, memory and install source call Android framework APIs
 * directly through the current Unity activity. View changes go to the UI thread through
 * runOnUiThread, using a small runnable class that holds the argument.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AndroidFunction
{
	/// <summary>
	/// Message codes sent as the first postMessage argument. The cast to int in
	/// GameInstancePostMessage means these numeric values are exactly what crosses to Java, so
	/// renumbering a member changes what the receiver gets. Groups sit in separate high ranges; for
	/// example, web view codes start at 0x1000000 and login codes at 0x10000000.
	/// </summary>
	enum UnityMessages
	{
		// Generic messages
		GAME_SHOW_DIALOG = 0,
		GAME_SHOW_RATING_DIALOG = 1,
		GAME_SHOW_PHOTOUPLOAD_MENU = 2,
		GAME_SHOW_EXITGAME_DIALOG = 3,
		GAME_SHOW_DATE_DIALOG = 4,
		GAME_SHOW_LOGOUT_DIALOG = 5,

		GAME_EXITGAME_CONFIRM = 0x103,
		GAME_LOGOUT_CONFIRM = 0x105,
        GAME_SHOW_SERVICE = 0x106,

        GAME_SHOW_BIGBANNER = 0x107,
        GAME_SETUP_BIGBANNER = 0x108,
        
		GAME_SHOW_ANNOUNCE = 0x109,
        GAME_SETUP_ANNOUNCE = 0x10A,

        GAME_SET_ITEM_ALARM = 0x10B,
        GAME_CANCEL_ITEM_ALARM = 0x10C,
        
		// WebView Messages
		WEBVIEW_REFRESH = 0x1000000,
		WEBVIEW_SET_VISIBILITY = 0x1000001,
		WEBVIEW_SET_MARGINS = 0x1000002,
		WEBVIEW_SET_FRAMES = 0x1000003,
		
		// Oauth Messages
		FACEBOOK_LOGIN = 0x10000000,
		FACEBOOK_LOGOUT = 0x10000001,
		YAHOO_LOGIN = 0x10000010,
        TWITTER_LOGIN = 0x10000020,
        TWITTER_LOGOUT = 0x10000021,

		// Purchase Messages 
		PURCHASE_START = 0x20000000,

		//Launch
		LAUNCH_APP = 0x30000000,
		
		// Game center message
		SHOW_QUARITEC_GAMECENTER = 0x40000000,

		TAPJOY_QUICKPLAY = 0x50000000,
		TALKINGDATA_TRACKING = 0X50000001,

		PURCHASE_2_MEASY = 0X60000001,
		PURCHASE_2_WEB = 0X60000002,
	};

	/// <summary>
	/// Created once by the static constructor and reused by every posted message and every
	/// GameInstance lookup.
	/// </summary>
	static readonly AndroidJavaClass GameInstanceClass;

    /// <summary>
    /// Runs once, before the first member of AndroidFunction is used, so the Java class lookup
    /// happens on the first call into this class.
    /// </summary>
    static AndroidFunction()
    {
		GameInstanceClass = new AndroidJavaClass("com/quaritec/unity/GameInstance");
    }
    
	/// <summary>
	/// Fetches the Java shared instance again on each access, with no caching on the C# side, so
	/// each getter that uses it makes two JNI calls.
	/// </summary>
	private static AndroidJavaObject GameInstance {
		get {
			return GameInstanceClass.CallStatic<AndroidJavaObject>("getSharedInstance");
		}
	}

	/// <summary>
	/// Every posted message passes through here. what becomes an int, arg1 and arg2 pass through
	/// unchanged, and obj carries the payload. In this class the payload is null, a string, an int
	/// array or a string array, depending on the message.
	/// </summary>
	static void GameInstancePostMessage(UnityMessages what, int arg1, int arg2, object obj)
    {
		GameInstanceClass.CallStatic("postMessage", (int)what, arg1, arg2, obj);
    }

	public static void getFBButtonClick()
	{
		GameInstancePostMessage(UnityMessages.FACEBOOK_LOGIN, 0, 0, null);
	}
	
	public static void logoutFB()
	{
		GameInstancePostMessage(UnityMessages.FACEBOOK_LOGOUT, 0, 0, null);
	}
	
	public static void getTwitterButtonClick () 
	{
		GameInstancePostMessage(UnityMessages.TWITTER_LOGIN, 0, 0, null);
	}
	
	public static void logoutTwitter () 
	{
		GameInstancePostMessage(UnityMessages.TWITTER_LOGOUT, 0, 0, null);
	}

	public static void getYHButtonClick()
	{
		GameInstancePostMessage(UnityMessages.YAHOO_LOGIN, 0, 0, null);
	}
	
	public static void showDatePickerDialog(int unixtime)
	{
		// The time travels as a decimal string in the payload, so 86400 becomes "86400"; both ints
		// stay 0.
		GameInstancePostMessage(UnityMessages.GAME_SHOW_DATE_DIALOG, 0, 0, unixtime.ToString());
	}
	
	public static string getUUID()
	{
		return GameInstance.Call<string>("getDeviceUUID");
	}
	
	public static void showGGCenter(string session, int view)
	{
		// view goes in arg1 and the session string in the payload.
		GameInstancePostMessage(UnityMessages.SHOW_QUARITEC_GAMECENTER, view, 0, session);
	}
	
	public static void showRating()
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_RATING_DIALOG, 0, 0, null);
	}

    /// <summary>
    /// Opens the app's own store details page by parsing a market URI, wrapping it in a VIEW intent
    /// and starting it from the current Unity activity. This runs on the calling thread, unlike the
    /// runnable-based methods.
    /// </summary>
    public static void showAppPage()
    {
        AndroidJavaClass jcu = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
        AndroidJavaObject objActivity = jcu.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass classUri = new AndroidJavaClass("android/net/Uri");
        AndroidJavaObject objUri = classUri.CallStatic<AndroidJavaObject>("parse", "market://details?id=com.ixvirex.tank.android");
        AndroidJavaObject objIntent = new AndroidJavaObject("android/content/Intent", "android.intent.action.VIEW", objUri);
        objActivity.Call("startActivity", objIntent);
	}
	
	public static void changePhotoClick(string s)
	{
        GameInstancePostMessage(UnityMessages.GAME_SHOW_PHOTOUPLOAD_MENU, 0, 0, s);
	}
	
	public static string getAppVersion()
	{
		return GameInstance.Call<string>("getVersionName");
	}
	
	public static void webViewLoadUrl(string url)
	{
		// Shares WEBVIEW_REFRESH with webViewLoadContent; arg1 set to 0 marks the payload as a
		// URL.
		GameInstancePostMessage(UnityMessages.WEBVIEW_REFRESH, 0, 0, url);
	}
	
	public static void webViewLoadContent(string content)
	{
		// arg1 set to 1 marks the payload as raw content rather than a URL.
		GameInstancePostMessage(UnityMessages.WEBVIEW_REFRESH, 1, 0, content);
	}
	
	public static void webViewSetVisibility(bool b)
	{
		// Sends 0 in arg1 to show and 8 to hide; no other values are produced.
		GameInstancePostMessage(UnityMessages.WEBVIEW_SET_VISIBILITY, b ? 0 : 8, 0, null);
	}
	
	public static void webViewSetMargins(int left, int top, int right, int bottom)
	{
		// Edges are packed in left, top, right, bottom order, and the receiver reads them by
		// position.
		GameInstancePostMessage(UnityMessages.WEBVIEW_SET_MARGINS, 0, 0, new int[]{left, top, right, bottom});
	}

	public static void webViewSetFrames(int x, int y, int width, int height)
	{
		// Packed in x, y, width, height order, read by position like the margins array.
		GameInstancePostMessage(UnityMessages.WEBVIEW_SET_FRAMES, 0, 0, new int[]{x, y, width, height});
	}

	public static void buyByProductId(string session, int drt, string productId, int type)
	{
		// type goes in arg1 and drt in arg2, and the payload is session then productId, so the
		// message layout does not follow the parameter order.
		GameInstancePostMessage(UnityMessages.PURCHASE_START, type, drt, new string[]{session, productId});
	}

	public static void showServicePage(string session)
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_SERVICE, 0, 0, session);
	}
	
	public static void setupLobbyAnnounce(string value)
	{
		GameInstancePostMessage(UnityMessages.GAME_SETUP_ANNOUNCE, 0, 0, value);
	}

	public static void showLobbyAnnounce()
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_ANNOUNCE, 0, 0, null);
	}

	public static void setupLobbyBigBanner(string serial, string click, string image, string url)
	{
		// The array order serial, click, image, url is the positional contract for the banner
		// setup.
		GameInstancePostMessage(UnityMessages.GAME_SETUP_BIGBANNER, 0, 0, new string[] {serial, click, image, url });
	}

	public static void showLobbyBigBanner()
	{
		GameInstancePostMessage(UnityMessages.GAME_SHOW_BIGBANNER, 0, 0, null);
	}
	
	public static string getGCMRegistrationId()
	{
		// Gets the push registration id by passing the current activity to the registrar's static
		// getRegistrationId.
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaClass gcm = new AndroidJavaClass ("com/google/android/gcm/GCMRegistrar");
		AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		return gcm.CallStatic<string>("getRegistrationId", objActivity);
	}
	
	public static string getGSNotificationId()
	{
		return GameInstance.Call<string>("getNotificationId");
	}
	
	public static void removeGSNotificationId()
	{
		GameInstance.Call("clearNotificationId");
	}
	
	public static string getEnc()
	{
		return GameInstance.Call<string>("getEnc");
	}

	public static void logFunnel(int node)
	{
		// A new class handle is created on every funnel call; the three funnel methods share no
		// state.
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/GSFunnel");
		jc.CallStatic("logEvent", node);
	}

	public static void setFunnelUserId(string userId)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/GSFunnel");
		jc.CallStatic("setUserId", userId);
	}
	
	public static void setFunnelMemorySize(int size)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/GSFunnel");
		jc.CallStatic("setMemorySize", size);
	}

    public static void logEvent(string name, bool isTimedEvent)
	{
    }

    public static void logEvent(string name, Dictionary<string, string> param, bool isTimedEvent)
	{
		// Builds a Java HashMap from param through raw JNI calls; if param is null the map stays
		// empty.
		AndroidJavaObject map = new AndroidJavaObject("java/util/HashMap", new object[0]);
		if (param != null) 
		{
			// The put method id is looked up once per call and reused for every entry.
			System.IntPtr putMethodId = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			// The two-slot array is reused on each pass. CreateJNIArgArray converts it into a new
			// JNI argument array for every put, so overwriting the slots afterwards does not
			// affect earlier entries.
			object[] args = new object[2];

			foreach (KeyValuePair<string, string> kvp in param) 
			{
				// Keys and values are wrapped as java.lang.String objects to match put's Object
				// parameters.
				args[0] = new AndroidJavaObject("java/lang/String", kvp.Key);
				args[1] = new AndroidJavaObject("java/lang/String", kvp.Value);
				AndroidJNI.CallObjectMethod(map.GetRawObject(), putMethodId, AndroidJNIHelper.CreateJNIArgArray(args));
			}
		}
    }

    public static void endLogTimedEvent(string name, Dictionary<string, string> param)
    {
		AndroidJavaObject map = null;
		
        if (param != null)
        {
			// Unlike logEvent, the map is created only when param is non-null, so a call without
			// parameters leaves map null.
			map = new AndroidJavaObject("java/util/HashMap", new object[0]);
			System.IntPtr putMethodId = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];

			foreach (KeyValuePair<string, string> kvp in param) 
			{
				args[0] = new AndroidJavaObject("java/lang/String", kvp.Key);
				args[1] = new AndroidJavaObject("java/lang/String", kvp.Value);
				AndroidJNI.CallObjectMethod(map.GetRawObject(), putMethodId, AndroidJNIHelper.CreateJNIArgArray(args));
			}
        }
    }

	/// <summary>
	/// Conditional means calls to this method are removed at compile time unless ENABLE_FLURRY is
	/// defined; the same applies to the two methods below.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_FLURRY")]
	static void logFlurryEvent(string name, bool isTimedEvent)
	{
		AndroidJavaClass jc = new AndroidJavaClass ("com/flurry/android/FlurryAgent");
		jc.CallStatic ("logEvent", name, isTimedEvent);
	}
	
	[System.Diagnostics.Conditional("ENABLE_FLURRY")]
	static void logFlurryEvent(string name, AndroidJavaObject map, bool isTimedEvent)
	{
		AndroidJavaClass jc = new AndroidJavaClass ("com/flurry/android/FlurryAgent");
		jc.CallStatic ("logEvent", name, map, isTimedEvent);
	}
	
	[System.Diagnostics.Conditional("ENABLE_FLURRY")]
	static void endLogFlurryTimedEvent(string name, AndroidJavaObject map)
	{
		// Picks the Java overload by whether a parameter map exists: with a map, both name and map
		// are passed; otherwise only name.
		if (map != null) 
		{
			AndroidJavaClass jc = new AndroidJavaClass ("com/flurry/android/FlurryAgent");
			jc.CallStatic ("endTimedEvent", name, map);
		}
		else 
		{
			AndroidJavaClass jc = new AndroidJavaClass ("com/flurry/android/FlurryAgent");
			jc.CallStatic ("endTimedEvent", name);
		}
	}

	/// <summary>
	/// Classifies the screen as 0, 7 or 10. Below API 13 only the layout check applies, so the
	/// result is 0 or 10. From API 13 on, smallestScreenWidthDp decides: 540 gives 0, 720 gives 7
	/// and 900 gives 10.
	/// </summary>
	public static int getScreenSize()
	{
		AndroidJavaClass resClass = new AndroidJavaClass("android/content/res/Resources");
		AndroidJavaObject resSystem = resClass.CallStatic<AndroidJavaObject>("getSystem");
		AndroidJavaObject conf = resSystem.Call<AndroidJavaObject>("getConfiguration");
		AndroidJavaClass buildClass = new AndroidJavaClass("android/os/Build$VERSION");

		if (buildClass.GetStatic<int>("SDK_INT") < 13) 
		{
			// Keeps the low four bits of screenLayout; any value other than 4 returns 0.
			int screenLayout = conf.Get<int>("screenLayout") & 15;
			if (screenLayout != 4)
			{
				return 0;
			}
		}
		else
		{
			int width = conf.Get<int>("smallestScreenWidthDp");
			if (width < 600)
			{
				return 0;
			}
			if (width < 800)
			{
				return 7;
			}
		}

		return 10;
	}

	public static string getSystemLanguage()
	{
		AndroidJavaClass resClass = new AndroidJavaClass("android/content/res/Resources");
		AndroidJavaObject resSystem = resClass.CallStatic<AndroidJavaObject>("getSystem");
		AndroidJavaObject conf = resSystem.Call<AndroidJavaObject>("getConfiguration");
		// Locale.toString joins language and country with an underscore, as in en_US, or gives
		// only the language when no country is set.
		AndroidJavaObject locale = conf.Get<AndroidJavaObject>("locale");
		return locale.Call<string>("toString");
	}

	public static string getDeviceDetail()
	{
		AndroidJavaClass buildClass = new AndroidJavaClass("android/os/Build");
		AndroidJavaClass versionClass = new AndroidJavaClass("android/os/Build$VERSION");
		AndroidJavaClass encodeClass = new AndroidJavaClass("java/net/URLEncoder");

		// Manufacturer, model and release are joined with single spaces and then URL-encoded, so
		// spaces become plus signs: "Acme X1 9" turns into "Acme+X1+9".
		return encodeClass.CallStatic<string>("encode", string.Format("{0} {1} {2}", 
			buildClass.GetStatic<string>("MANUFACTURER"), 
			buildClass.GetStatic<string>("MODEL"), 
			versionClass.GetStatic<string>("RELEASE")));
	}

	public static long getExternalStorageFreeSpace()
	{
		AndroidJavaClass environment = new AndroidJavaClass("android/os/Environment");
		AndroidJavaObject externalStorageDirectory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
		string path = externalStorageDirectory.Call<string>("getAbsolutePath");
		AndroidJavaObject statFs = new AndroidJavaObject("android/os/StatFs", path);
		// restat refreshes the file system statistics for the path before the block counts are
		// read.
		statFs.Call("restat", path);
		// Block counts arrive as int and are widened to long before the multiply, so large volumes
		// do not overflow. For example, 1,000,000 blocks of 4096 bytes give 4,096,000,000, which
		// is beyond int range.
		long available = statFs.Call<int>("getAvailableBlocks");
		long size = statFs.Call<int>("getBlockSize");
		long freeSpace = available * size;
		return freeSpace;
	}

	public static string getPersistentDataPath()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaObject filesDir = null;
		string path = string.Empty;
		
		// Tries the external files dir first and falls back to the internal files dir if that call
		// throws or returns null. The path is read in finally, so it runs after either branch.
		try
		{
			filesDir = objActivity.Call<AndroidJavaObject>("getExternalFilesDir", string.Empty);
		}
		catch (System.Exception)
		{
			filesDir = objActivity.Call<AndroidJavaObject>("getFilesDir");
		}
		finally
		{
			if (filesDir == null)
			{
				filesDir = objActivity.Call<AndroidJavaObject>("getFilesDir");
			}
			path = filesDir.Call<string>("toString");
		}
		
		return path;
	}

	public static long getAvailableMemorySize()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		// getMemoryInfo fills in the object passed to it, so MemoryInfo is built first and
		// availMem is read only after that call; the value is in bytes.
		AndroidJavaObject memInfo = new AndroidJavaObject("android/app/ActivityManager$MemoryInfo");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject am = activity.Call<AndroidJavaObject>("getSystemService", "activity");
		am.Call("getMemoryInfo", memInfo);
		return memInfo.Get<long>("availMem");
	}

	public static int getAppVersionCode()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		string packageName = activity.Call<string>("getPackageName");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		// Flag value 0 asks for the basic package info, which already contains versionCode.
		AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
		return packageInfo.Get<int>("versionCode");
	}

	public static void setItemAlarm(int time, string account, string id, string message, string title)
    {
		// time goes in arg1, and the payload holds account, id, message, title by position.
		string[] args = new string[4];
        args[0] = account;
        args[1] = id;
        args[2] = message;
        args[3] = title;

        GameInstancePostMessage(UnityMessages.GAME_SET_ITEM_ALARM, time, 0, args);
	}

    public static void cancelItemAlarm(string id)
    {
		// A null id is replaced by an empty string so the payload is never null.
		GameInstancePostMessage(UnityMessages.GAME_CANCEL_ITEM_ALARM, 0, 0, id != null ? id : "");
    }

    public static void setFullScreen(bool enabled)
    {
		AndroidJavaClass buildClass = new AndroidJavaClass("android/os/Build$VERSION");

		// Acts only when SDK_INT is 19 or higher; on older versions the call does nothing.
		if (buildClass.GetStatic<int>("SDK_INT") > 18)
		{
            AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
            AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The change is posted to the UI thread because Android allows view changes only
            // there; the runnable object keeps the flag until it runs.
            objActivity.Call("runOnUiThread", new AndroidJavaRunnable(new SetFullScreenRunnable(enabled).Run));
		}
    }
    
    /// <summary>
    /// Holds the requested flag so Run can apply it later on the UI thread.
    /// </summary>
    class SetFullScreenRunnable
    {
		private bool mEnabled;

		public SetFullScreenRunnable(bool enabled)
        {
			mEnabled = enabled;
        }

		public void Run()
        {
			AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Reads the activity's mUnityPlayer field to reach the view whose system UI visibility
			// is set; 0x1706 is sent when enabled and 0 when disabled.
			AndroidJavaObject objView = objActivity.Get<AndroidJavaObject>("mUnityPlayer");
			objView.Call("setSystemUiVisibility", mEnabled ? 0x1706 : 0);
        }
    }    


    public static int getPaymentBits()
    {
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass versionClass = new AndroidJavaClass("android/os/Build$VERSION");
		AndroidJavaObject objTelephonyManager = objActivity.Call<AndroidJavaObject>("getSystemService", "phone");
        
		// Returns 0x0D only when the telephony service reports a SIM state of 5 and SDK_INT is
		// above 10; any other combination returns 1.
		if (	objTelephonyManager.Call<int>("getSimState") == 5 && 
                versionClass.GetStatic<int>("SDK_INT") > 10)
        {
			return 0x0D;
        }
		return 1;
    }
    
	public static void initGoogleIabHelper(AndroidJavaProxy iab_listener)
    {
		// Fetches the helper's shared instance and passes the proxy, through which the Java side
		// can call back into C#; initMeasyBillingHelper follows the same pattern with its extra
		// settings.
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/purchase/v3/GoogleIabHelper");
		AndroidJavaObject objInstance = jc.CallStatic<AndroidJavaObject>("getSharedInstance");
		objInstance.Call("initialize", iab_listener);
    }

	public static void initMeasyBillingHelper(AndroidJavaProxy listener, string account, string appkey, string service, bool require_ui)
    {
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/purchase/v3/MeasyBillingHelper");
		AndroidJavaObject objInstance = jc.CallStatic<AndroidJavaObject>("getSharedInstance");
		objInstance.Call("initialize", listener, account, appkey, service, require_ui);
    }
	
	public static void buyGooglePlayItem(string productId, string payload)
    {
		// Calls the helper's shared instance directly instead of going through postMessage, as
		// consumeProductByProductID also does.
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/purchase/v3/GoogleIabHelper");
		AndroidJavaObject objInstance = jc.CallStatic<AndroidJavaObject>("getSharedInstance");
		objInstance.Call("startPurchase", productId, payload);
	}
	
	public static void consumeProductByProductID(string token)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/ixvirex/purchase/v3/GoogleIabHelper");
		AndroidJavaObject objInstance = jc.CallStatic<AndroidJavaObject>("getSharedInstance");
		objInstance.Call("consumePurchase", token);
	}

	public static void buyWebItem(string url)
	{
		GameInstancePostMessage(UnityMessages.PURCHASE_2_WEB, 0, 0, url);
	}

	public static void buyMeasyItem(string param)
	{
		GameInstancePostMessage(UnityMessages.PURCHASE_2_MEASY, 0, 0, param);
	}
	
	public static bool isAppDownloadFromStore()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");
		string packageName = objActivity.Call<string>("getPackageName");
		string installer = objPackageManager.Call<string>("getInstallerPackageName", packageName);

		// string.Equals accepts a null installer, which Android reports for apps not installed by
		// a store, and returns false in that case.
		if (string.Equals("com.android.vending", installer))
        {
			return true;
        }
		return false;
	}

	/// <summary>
	/// Run is invoked on the UI thread through installAppUpdateFile and opens the package installer
	/// view for the file at mApkPath.
	/// </summary>
	class UpdateApkRunnable
	{
		private string mApkPath;

		public UpdateApkRunnable(string apk_path)
		{
			mApkPath = apk_path;
		}

		public void Run()
		{
			AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject objFile = new AndroidJavaObject("java/io/File", mApkPath);
			AndroidJavaObject objUri = new AndroidJavaClass("android/net/Uri").CallStatic<AndroidJavaObject>("fromFile", objFile);
			AndroidJavaObject objIntent = new AndroidJavaObject("android/content/Intent", "android.intent.action.VIEW");
			// The APK MIME type set together with the file URI routes the VIEW intent to the
			// package installer.
			objIntent.Call<AndroidJavaObject>("setDataAndType", objUri, "application/vnd.android.package-archive");
			// setFlags replaces any flags the intent already had rather than adding to them.
			objIntent.Call<AndroidJavaObject>("setFlags", 0x10000000);
			objActivity.Call("startActivity", objIntent);
		}
	}
   
	public static void installAppUpdateFile(string apk_path)
    {
		AndroidJavaClass jc = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject objActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// Posting to the UI thread means this method returns before the install screen appears.
		objActivity.Call("runOnUiThread", new AndroidJavaRunnable(new UpdateApkRunnable(apk_path).Run));
    }
}
