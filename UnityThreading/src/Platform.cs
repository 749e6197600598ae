/*
 * Platform-neutral facade that the game calls. Nearly every method forwards to AndroidFunction
 * unchanged, so each method's threading and side effects are those of the Android bridge. A few
 * adapt values on the way: margins are truncated from float to int, the version code becomes a
 * string, and the tablet and device-type checks are derived from the screen-size class.
 * logoutYahoo and the four-argument showRating have empty bodies, and getAppBundleId returns a
 * fixed string.
 */
using System.Collections.Generic;

public static class Platform
{
	/// <summary>Names of the analytics events logged by name through logEvent.</summary>
	public enum AnalyticTag
	{
		gamestart,
		AIgamestart,
	}

	public static void getFBButtonClick()
	{
        AndroidFunction.getFBButtonClick();
    }

	public static void logoutFB()
	{
        AndroidFunction.logoutFB();
	}

	public static void getTwitterButtonClick()
	{
		AndroidFunction.getTwitterButtonClick();
	}

	public static void logoutTwitter()
	{
		AndroidFunction.logoutTwitter();
	}

	public static void getYHButtonClick()
	{
        AndroidFunction.getYHButtonClick();
    }

	public static void logoutYahoo()
	{

	}
	
	public static string getUUID()
	{
		return AndroidFunction.getUUID();
    }
	
	public static void showGGCenter(string session, int view)
	{
		AndroidFunction.showGGCenter(session, view);
	}
	
	public static void showRating()
	{
		AndroidFunction.showRating();
	}
	
	public static void showRating(string content, string button1, string button2, string cancel)
	{

	}

    public static void showAppPage()
    {
		AndroidFunction.showAppPage();
    }
	
	public static void changePhotoClick(string s)
	{
		AndroidFunction.changePhotoClick(s);
	}

	public static void showDatePickerDialog(int unixtime)
	{
		AndroidFunction.showDatePickerDialog(unixtime);
	}
	
	public static string getAppVersion()
	{
		return AndroidFunction.getAppVersion();
	}
	
	public static string getAppBundleId()
	{
		return "com.ixvirex.tank.android";
	}
	
	public static string getDeviceType()
	{
		// Screen classes 7 and 10 count as a pad and 0 as a phone, the same threshold getIsTablet
		// uses, so the two always agree.
		return AndroidFunction.getScreenSize() >= 7 ? "AndroidPad" : "AndroidPhone";
	}
	
	public static void webViewLoadUrl(string url)
	{
		AndroidFunction.webViewLoadUrl(url);
	}

	public static void webViewLoadContent(string content)
	{
		AndroidFunction.webViewLoadContent(content);
	}
	
	public static void webViewSetVisibility(bool b)
	{
		AndroidFunction.webViewSetVisibility(b);
	}

	public static void webViewSetMargins(float left, float top, float right, float bottom)
	{
		// Casting truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0 before the margins
		// are sent.
		AndroidFunction.webViewSetMargins((int)left, (int)top, (int)right, (int)bottom);
	}

	public static void webViewSetFrames(int x, int y, int width, int height)
	{
		AndroidFunction.webViewSetFrames(x, y, width, height);
	}
	
	public static void setupLobbyAnnounce(string value)
	{
		AndroidFunction.setupLobbyAnnounce(value);
	}

	public static void showLobbyAnnounce()
    {
		AndroidFunction.showLobbyAnnounce();
	}

	public static void setupLobbyBigBanner(string serial, string click, string image, string url)
    {
		AndroidFunction.setupLobbyBigBanner(serial, click, image, url);
	}

	public static void showLobbyBigBanner()
	{
		AndroidFunction.showLobbyBigBanner();
	}
	
	public static void showServicePage(string session)
	{
		AndroidFunction.showServicePage(session);
	}
	
	public static string getPushNotificationId()
	{
		// The push id comes from the registrar lookup, not from the shared game instance that
		// getGSNotificationId reads.
		return AndroidFunction.getGCMRegistrationId();
	}
	
	public static string getGSNotificationId()
	{
		return AndroidFunction.getGSNotificationId();
	}
	
	public static void removeGSNotificationId()
	{
		AndroidFunction.removeGSNotificationId();
	}
	
	public static string getEnc()
	{
		return AndroidFunction.getEnc();
	}

	public static void logFunnel(int node)
	{
		AndroidFunction.logFunnel(node);
	}

	public static void setFunnelUserId(string userId)
	{
		AndroidFunction.setFunnelUserId(userId);
	}

	public static void setFunnelMemorySize(int size)
	{
		AndroidFunction.setFunnelMemorySize(size);
	}

	public static void logEvent(string name, bool isTimedEvent = false)
	{
		// isTimedEvent defaults to false, so a plain call logs an untimed event.
		AndroidFunction.logEvent(name, isTimedEvent);
	}
	
	public static void logEvent(string name, Dictionary<string, string> param, bool isTimedEvent = false)
	{
		AndroidFunction.logEvent(name, param, isTimedEvent);
	}
	
	public static void endLogTimedEvent(string name, Dictionary<string, string> param = null)
	{
		// param defaults to null, which means no parameter map is built.
		AndroidFunction.endLogTimedEvent(name, param);
	}

	public static int getScreenSize()
	{
		return AndroidFunction.getScreenSize();
	}
	
	public static bool getIsTablet()
	{
		// True for screen classes 7 and 10; for example, a smallest width of 720 dp gives class 7
		// and returns true.
		return getScreenSize() >= 7;
	}
	
	public static string getSystemLanguage()
	{
		return AndroidFunction.getSystemLanguage();
	}
	
	public static string getDeviceDetail()
	{
		return AndroidFunction.getDeviceDetail();
	}

	public static long getExternalStorageFreeSpace()
	{
		return AndroidFunction.getExternalStorageFreeSpace();
	}

	public static string getPersistentDataPath()
	{
		return AndroidFunction.getPersistentDataPath();
	}

	public static long getAvailableMemorySize()
	{
		return AndroidFunction.getAvailableMemorySize();
	}

	public static string getAppVersionCode()
	{
		// Converts the numeric version code to its decimal text, so 42 becomes "42".
		return AndroidFunction.getAppVersionCode().ToString();
    }

    public static void setItemAlarm(int time, string account, string id, string message, string title)
    {
        AndroidFunction.setItemAlarm(time, account, id, message, title);
    }

    public static void cancelItemAlarm(string id)
    {
        AndroidFunction.cancelItemAlarm(id);
    }

    public static void setFullScreen(bool enabled)
    {
		// Has no effect below API 19, and otherwise applies later on the UI thread.
		AndroidFunction.setFullScreen(enabled);
    }
    
    public static int getPaymentBits()
    {
		return AndroidFunction.getPaymentBits();
    }

	public static bool isAppDownloadFromStore()
	{
		return AndroidFunction.isAppDownloadFromStore();
    }

	public static void installAppUpdateFile(string apk_path)
    {
		// Returns as soon as the install request is posted to the UI thread.
		AndroidFunction.installAppUpdateFile(apk_path);
    }
}
