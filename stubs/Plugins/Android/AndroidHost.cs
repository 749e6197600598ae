// Stand-in for the Android host: the Java side (the game's activity, GameInstance, the device's queries) that AndroidJavaClass/AndroidJavaObject call, answered from this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Answers the Java calls by class and method name (AndroidJavaHost.Handler). Answers that Java
/// sends back by UnitySendMessage reach the "Socket" object's ClientObserver on the main thread.
/// Calls it has no answer for get the bridge's default answer.
/// </summary>
public static class AndroidHost
{
	const string GameInstance = "com/quaritec/unity/GameInstance";
	const string Activity = "com/unity3d/player/UnityPlayerActivity";
	const string WebViewDialog = "com/ixvirex/unity3d/widget/WebViewDialog";
	const int BlockSize = 4096;

	// The app's settings as installed; the player or a test may change them.
	public static string VersionName = Environment.GetEnvironmentVariable("IXVIREX_APP_VERSION") ?? "1.0.0";
	public static int VersionCode = 1;
	public static string PackageName = "com.ixvirex.tank.android";
	public static int SdkLevel = 19;
	public static string Enc = "";

	/// <summary>What was posted to GameInstance or logged to the funnel and analytics, in order; nothing is sent anywhere.</summary>
	public static readonly List<string> Records = new List<string>();

	static Func<string, object, string, object[], Type, object> fallback;
	// The arguments each object was made with (a path, a URI, an action, ...), and what was set on it later.
	static readonly ConditionalWeakTable<AndroidJavaObject, List<object>> made = new ConditionalWeakTable<AndroidJavaObject, List<object>>();
	static AndroidJavaObject gameInstance;
	static AndroidJavaObject activity;

	/// <summary>Runs when the game's assembly is first used, before any Java call is made.</summary>
	[ModuleInitializer]
	internal static void Install()
	{
		fallback = AndroidJavaHost.Handler;
		AndroidJavaHost.Handler = Handle;
	}

	static object Handle(string className, object instance, string method, object[] args, Type returnType)
	{
		AndroidJavaObject self = instance as AndroidJavaObject;
		if (method == "<init>")
		{
			made.AddOrUpdate(self, new List<object>(args));
			return null;
		}
		if (className == WebViewDialog)
		{
			// What the web view was asked is printed; it loads the page at an address and keeps what it shows.
			Console.WriteLine("android: webview " + method + " " + string.Join(" ", args.Select(Text)));
			switch (method)
			{
				case "setWebViewClientListener": webListener = (AndroidJavaProxy)args[0]; break;
				case "addJavaScriptInterface": webInterfaces.Add((string)args[0]); break;
				case "removeJavaScriptInterface": webInterfaces.Remove((string)args[0]); break;
				case "show": webShown = true; break;
				case "dismiss": webShown = false; break;
				case "loadContent": webPage = (string)args[0]; break;
				case "loadUrl": LoadPage((string)args[0]); break;
			}
			return null;
		}
		switch (className + "." + method)
		{
			case GameInstance + ".getSharedInstance": return gameInstance ?? (gameInstance = new AndroidJavaObject(GameInstance));
			case GameInstance + ".postMessage": PostMessage((int)args[0], (int)args[1], (int)args[2], args[3]); return null;
			case GameInstance + ".getDeviceUUID": return DeviceId;
			case GameInstance + ".getVersionName": return VersionName;
			case GameInstance + ".getEnc": return Enc;
			case GameInstance + ".getNotificationId": return ""; // the app was not opened from a notification
			case GameInstance + ".clearNotificationId": return null;
			case "com/google/android/gcm/GCMRegistrar.getRegistrationId": return ""; // no push service here, so never registered

			case "com/unity3d/player/UnityPlayer.get:currentActivity": return activity ?? (activity = new AndroidJavaObject(Activity));
			case Activity + ".runOnUiThread": ((AndroidJavaRunnable)args[0])(); return null;
			case Activity + ".startActivity": Console.WriteLine("android: startActivity " + Text(args[0])); return null;
			case Activity + ".getExternalFilesDir":
			case Activity + ".getFilesDir": return new AndroidJavaObject("java/io/File", Directory.CreateDirectory(Engine.PlayerDataPath).FullName);
			case Activity + ".getPackageName": return PackageName;
			case Activity + ".getPackageManager": return new AndroidJavaObject("android/content/pm/PackageManager");
			case Activity + ".getSystemService": return new AndroidJavaObject((string)args[0] == "phone" ? "android/telephony/TelephonyManager" : "android/app/ActivityManager");
			case Activity + ".get:mUnityPlayer": return new AndroidJavaObject("com/unity3d/player/UnityPlayer");
			case "com/unity3d/player/UnityPlayer.setSystemUiVisibility": return null;
			case "android/content/pm/PackageManager.getPackageInfo": return new AndroidJavaObject("android/content/pm/PackageInfo");
			case "android/content/pm/PackageInfo.get:versionCode": return VersionCode;
			case "android/content/pm/PackageManager.getInstallerPackageName": return null; // installed by hand, not from a store
			case "android/telephony/TelephonyManager.getSimState": return 1; // SIM_STATE_ABSENT: this machine has no SIM
			case "android/app/ActivityManager.getMemoryInfo": return null; // availMem is read when asked
			case "android/app/ActivityManager$MemoryInfo.get:availMem": return AvailableMemory();

			case "android/net/Uri.parse": return new AndroidJavaObject("android/net/Uri", args[0]);
			case "android/net/Uri.fromFile": return new AndroidJavaObject("android/net/Uri", "file://" + Text(args[0]));
			case "android/content/Intent.setDataAndType":
			case "android/content/Intent.setFlags": Made(self).AddRange(args); return self;
			case "java/io/File.getAbsolutePath":
			case "java/io/File.toString":
			case "java/util/Locale.toString": return Text(self);
			case "java/util/HashMap.put": return null; // the map is only built, never read

			case "android/content/res/Resources.getSystem": return new AndroidJavaObject("android/content/res/Resources");
			case "android/content/res/Resources.getConfiguration": return new AndroidJavaObject("android/content/res/Configuration");
			case "android/content/res/Configuration.get:smallestScreenWidthDp": return SmallestWidthDp();
			case "android/content/res/Configuration.get:screenLayout": return SmallestWidthDp() >= 720 ? 4 : SmallestWidthDp() >= 480 ? 3 : 2;
			case "android/content/res/Configuration.get:locale": return new AndroidJavaObject("java/util/Locale", LocaleName());
			case "android/os/Build.get:MANUFACTURER": return Environment.OSVersion.Platform.ToString();
			case "android/os/Build.get:MODEL": return Environment.MachineName;
			case "android/os/Build$VERSION.get:RELEASE": return Environment.OSVersion.Version.ToString();
			case "android/os/Build$VERSION.get:SDK_INT": return SdkLevel;
			case "java/net/URLEncoder.encode": return UrlEncode((string)args[0]);

			case "android/os/Environment.getExternalStorageDirectory": return new AndroidJavaObject("java/io/File", Directory.CreateDirectory(Engine.PlayerDataPath).FullName);
			case "android/os/StatFs.restat": return null; // the figures are read when asked
			case "android/os/StatFs.getBlockSize": return BlockSize;
			case "android/os/StatFs.getAvailableBlocks": return (int)Math.Min(int.MaxValue, new DriveInfo(Text(self)).AvailableFreeSpace / BlockSize);

			case "com/ixvirex/GSFunnel.logEvent":
			case "com/ixvirex/GSFunnel.setUserId":
			case "com/ixvirex/GSFunnel.setMemorySize": Record("funnel " + method + " " + Text(args[0])); return null;
			case "com/google/android/gms/analytics/GoogleAnalytics.getInstance": return new AndroidJavaObject("com/google/android/gms/analytics/GoogleAnalytics");
			case "com/google/android/gms/analytics/GoogleAnalytics.newTracker": return new AndroidJavaObject("com/google/android/gms/analytics/Tracker", args[0]);
			case "com/google/android/gms/analytics/Tracker.enableAdvertisingIdCollection": Record("analytics " + Text(self) + " " + method + " " + Text(args[0])); return null;

			case AndroidBilling.GoogleIab + ".getSharedInstance":
			case AndroidBilling.Measy + ".getSharedInstance": return AndroidBilling.SharedInstance(className);
			case AndroidBilling.GoogleIab + ".initialize":
			case AndroidBilling.Measy + ".initialize": AndroidBilling.Initialize(className, (AndroidJavaProxy)args[0]); return null;
			case AndroidBilling.GoogleIab + ".startPurchase": AndroidBilling.StartGooglePurchase((string)args[0], (string)args[1]); return null;
			case AndroidBilling.GoogleIab + ".consumePurchase": AndroidBilling.ConsumeGooglePurchase((string)args[0]); return null;
		}
		Engine.Trace("android: no stand-in for " + className + "." + method);
		return fallback(className, instance, method, args, returnType);
	}

	/// <summary>GameInstance's message queue: prints what it was asked; the dialogs that answer answer as a user who confirms.</summary>
	static void PostMessage(int what, int arg1, int arg2, object obj)
	{
		string text = string.Format("postMessage 0x{0:X} {1} {2} {3}", what, arg1, arg2, Text(obj));
		if (!Engine.TraceEnabled)
			Console.WriteLine("android: " + text);
		Record(text);
		switch (what)
		{
			case 0x4: // GAME_SHOW_DATE_DIALOG: the user confirms the date shown
				SendToSocket("getDatePickerString", (string)obj);
				break;
			// Facebook and Twitter sign-in are services not rebuilt here: the account is this machine's.
			case 0x10000000: // FACEBOOK_LOGIN
				SendToSocket("getFBString", "fb-" + DeviceId);
				break;
			case 0x10000020: // TWITTER_LOGIN: [id, password]
				SendToSocket("getTwitterString", JsonConvert.SerializeObject(new[] { "tw-" + DeviceId, DeviceId }));
				break;
			// GameInstance's web view shows the page at the URL (arg1 0) or the content (1), as the forgot-password and terms pages.
			case 0x1000000: // WEBVIEW_REFRESH
				if (arg1 == 0) FetchPage((string)obj); else webPage = (string)obj;
				webShown = true;
				break;
			case 0x40000000: // SHOW_QUARITEC_GAMECENTER: the publisher's game center page for the session, in the web view
				FetchPage("http://www.game-portal.example/mobile/?op=gamecenter&view=" + arg1 + "&session=" + UrlEncode(Text(obj)));
				webShown = true;
				break;
			case 0x20000000: // PURCHASE_START
			case 0x60000001: // PURCHASE_2_MEASY
			case 0x60000002: // PURCHASE_2_WEB
				AndroidBilling.FinishBill(Text(obj));
				break;
		}
	}

	static AndroidJavaProxy webListener;
	static readonly HashSet<string> webInterfaces = new HashSet<string>();
	static string webPage;
	static bool webShown;

	// The web view fetches the page (through the proxy setting, as the engine's WWW) and tells the listener it started and finished.
	static void LoadPage(string url)
	{
		webListener?.Invoke("onPageStarted", new object[] { url });
		FetchPage(url);
		webListener?.Invoke("onPageFinished", new object[] { url });
	}

	// The page the web view shows, printed as its text.
	static void FetchPage(string url)
	{
		try { webPage = new System.Net.Http.HttpClient().GetStringAsync(url).Result; }
		catch (Exception e) { webPage = ""; Console.WriteLine("android: webview cannot load " + url + ": " + e.GetBaseException().Message); }
		Console.WriteLine("android: webview page: " + Regex.Replace(Regex.Replace(webPage, "<[^>]*>", " "), @"\s+", " ").Trim());
	}

	/// <summary>The user submits the page shown (the typed `submit`): the page's call into a JavaScript interface the program added,
	/// NAME.postMessage(JSON.stringify("TEXT")) or NAME.postMessage("TEXT"), reaches the program's listener as the device's web view hands it on.</summary>
	public static void SubmitPage()
	{
		Match call = Regex.Match(webShown ? webPage ?? "" : "", @"(\w+)\.postMessage\((JSON\.stringify\()?(""[^""]*""|'[^']*')");
		if (!call.Success || !webInterfaces.Contains(call.Groups[1].Value))
		{
			Console.WriteLine("android: webview shows no page that posts to the program");
			return;
		}
		string text = call.Groups[3].Value.Substring(1, call.Groups[3].Value.Length - 2);
		string data = call.Groups[2].Success ? JsonConvert.SerializeObject(text) : text;
		Console.WriteLine("android: webview submit: " + call.Groups[1].Value + ".postMessage " + data);
		webListener?.Invoke("onHandleJavaScript", new object[] { call.Groups[1].Value, data });
	}

	/// <summary>UnitySendMessage("Socket", method, argument): delivered on the main thread in a coming frame.</summary>
	internal static void SendToSocket(string method, string argument)
	{
		UnityThreadHelper.Dispatcher.Dispatch(() =>
		{
			GameObject socket = GameObject.Find("Socket");
			if (socket == null)
				Debug.LogWarning("SendMessage: object Socket not found!");
			else
				socket.SendMessage(method, argument);
		});
	}

	/// <summary>This machine's device id: made once and kept in the player's data folder.</summary>
	public static string DeviceId
	{
		get
		{
			string path = Path.Combine(Directory.CreateDirectory(Engine.PlayerDataPath).FullName, "device-id");
			lock (made)
			{
				if (!File.Exists(path))
					File.WriteAllText(path, Guid.NewGuid().ToString());
				return File.ReadAllText(path).Trim();
			}
		}
	}

	static void Record(string text)
	{
		lock (Records)
			Records.Add(text);
		Engine.Trace("android: " + text);
	}

	static List<object> Made(AndroidJavaObject target)
	{
		List<object> values;
		return target != null && made.TryGetValue(target, out values) ? values : new List<object>();
	}

	static string Text(object value)
	{
		AndroidJavaObject target = value as AndroidJavaObject;
		if (target != null)
			return string.Join(" ", Made(target).Select(Text));
		System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
		if (list != null && !(value is string))
			return "[" + string.Join(", ", list.Cast<object>().Select(Text)) + "]";
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	static int SmallestWidthDp()
	{
		return (int)(Math.Min(Screen.width, Screen.height) * 160 / Screen.dpi);
	}

	static string LocaleName()
	{
		string name = CultureInfo.CurrentCulture.Name.Replace('-', '_');
		return name.Length > 0 ? name : "en";
	}

	static long AvailableMemory()
	{
		// MemAvailable (in kB) where the system tells it, else what the runtime sees as available.
		string line = File.Exists("/proc/meminfo") ? File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemAvailable:")) : null;
		if (line != null)
			return long.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
		return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
	}

	/// <summary>As java.net.URLEncoder: UTF-8, letters, digits and ".-*_" kept, space as '+', the rest %XX.</summary>
	static string UrlEncode(string text)
	{
		StringBuilder result = new StringBuilder();
		foreach (byte b in Encoding.UTF8.GetBytes(text))
		{
			char c = (char)b;
			if (char.IsAsciiLetterOrDigit(c) || c == '.' || c == '-' || c == '*' || c == '_')
				result.Append(c);
			else if (c == ' ')
				result.Append('+');
			else
				result.Append('%').Append(b.ToString("X2"));
		}
		return result.ToString();
	}
}
