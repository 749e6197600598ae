/*
 * Drives the login screen: it picks or restores a login method, connects to the lobby server and
 * follows the server's replies until a session is open. Each login path (account, trial and the
 * two social logins) sets mLoginType and mLoginMenu and then calls StartLogin. The social logins
 * first wait for the platform to hand back credentials through GetFBToken or GetTwitterString.
 * After connecting, Socket_OnLobby501Connected sends connect_info, Socket_OnConnectInfo sends the
 * login command, LoginHandler asks for session_status, and Socket_OnSessionStatus and
 * Socket_OnReconnect move on to the lobby. The chosen method, id and password are kept in
 * PlayerPrefs so the next start can log in again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Ixvirex;
using JsonFx.Json;
using Ixvirex.Networking;
using System.Text;
using UnityEngine;
using Ixvirex.Tank.UI.V3;

public class Login : MonoSingleton<Login>
{
	/// <summary>
	/// Stored after the first successful login. While it is missing, Start asks the web service for
	/// an id tied to this machine instead of trying any login.
	/// </summary>
	private const string NEW_PLAYER = "newPlayer";
	/// <summary>
	/// Holds the emLoginType of the last successful login, which TryToLogin reads back to repeat
	/// it. It is set to -1 when the entered id or password was empty, and by Logout.
	/// </summary>
	private const string LOGIN_TYPE = "loginType";
	private const string USER_ID = "UserID";
	private const string USER_PASSWORD = "UserPassword";
	public const string TRIAL_ID = "TrialID";
	/// <summary>
	/// Reads as 1 when missing. The value 0, stored by RemoveTrialLogin, hides the trial button for
	/// good.
	/// </summary>
	private const string TRIAL_LOGIN_ENABLE = "TRIAL_LOGIN_ENABLE";

	[AutoReference] public Lobby2TweenPosition LoginPanelTween;
	[AutoReference] public Lobby2TweenPosition IxvirexAccountPanelTween;
	[AutoReference] public dfLabel LoadingLabel;
	[AutoReference] public dfTextboxExtension IdTextbox;
	[AutoReference] public dfTextboxExtension PasswordTextbox;
	[AutoReference] public dfButton TrialLoginBtn;
	[AutoReference] public dfButton FacebookBtn;
	[AutoReference] public dfButton TwitterBtn;
	[AutoReference] public dfButton SwitchToIxvirexBtn;
	[AutoReference] public dfButton BackBtn;
	[AutoReference] public dfButton LoginBtn;
	[AutoReference] public dfButton ForgetPasswordBtn;
	[AutoReference] public dfLabel LoginAsLabel;
	[AutoReference] public LoginDialog Dialog;
	[AutoReference] public dfPanel OtherAccountPanel;
	[AutoReference] public dfPanel Maintenance;

	private string mId = string.Empty;
	private string mPassword = string.Empty;
	/// <summary>
	/// The panel shown again when a login fails or a social login is cancelled.
	/// </summary>
	private LoginMenu mLoginMenu;
	/// <summary>
	/// Decides which command Socket_OnConnectInfo sends once connected. Each login method sets it
	/// before calling StartLogin.
	/// </summary>
	private emLoginType mLoginType;

	private enum LoginMenu
	{
		Guest = 0,
		Ixvirex = 1
	}

	protected override void Awake()
	{
		base.Awake();
		Application.targetFrameRate = 24;
		GoogleTracker.LogScreen("LOGIN 畫面");
		mId = PlayerPrefs.GetString(USER_ID, string.Empty);
		if (!string.IsNullOrEmpty(mId)) {
			IdTextbox.Text = mId;
		}
		// The stored password is loaded only when the save-password option is on; otherwise
		// mPassword starts empty.
		PasswordTextbox.Text = mPassword = Option.IsSavePassword ? PlayerPrefs.GetString(USER_PASSWORD, string.Empty) : string.Empty;
		// 密碼欄位要設為私密狀態
		PasswordTextbox.Textbox.IsPasswordField = true;

		OnLocalize2();

		// Every handler added here is removed in OnDestroy, and the two lists must stay in step so
		// a destroyed screen gets no more client events. The Facebook and Twitter replies share
		// LoginHandler with the account login.
		Client.Instance.OnLogin += LoginHandler;
		Client.Instance.OnTrialLogin += TrialLoginHandler;
		Client.Instance.OnFacebookConnect += LoginHandler;
		Client.Instance.OnTwitterConnect += LoginHandler;
		Client.Instance.OnConnectInfo += Socket_OnConnectInfo;
		Client.Instance.OnLobby501Connected += Socket_OnLobby501Connected;
		Client.Instance.OnSessionStatus += Socket_OnSessionStatus;
		Client.Instance.OnReconnect += Socket_OnReconnect;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Client.Instance.OnLogin -= LoginHandler;
		Client.Instance.OnTrialLogin -= TrialLoginHandler;
		Client.Instance.OnFacebookConnect -= LoginHandler;
		Client.Instance.OnTwitterConnect -= LoginHandler;
		Client.Instance.OnConnectInfo -= Socket_OnConnectInfo;
		Client.Instance.OnLobby501Connected -= Socket_OnLobby501Connected;
		Client.Instance.OnSessionStatus -= Socket_OnSessionStatus;
		Client.Instance.OnReconnect -= Socket_OnReconnect;
	}

	private void Start()
	{
		LoadingLabel.IsVisible = false;
		RegisterButtonEvent();
		// Without NEW_PLAYER, the machine check runs in place of both the disconnect dialog and
		// any auto-login.
		if (!PlayerPrefs.HasKey(NEW_PLAYER)) {
			StartCoroutine("FirstCheckID");
			return;
		}

		if (MainGame.IsDisconnect) {
			ShowDisconnect();
		}
		else {
			TryToLogin();
		}
	}

	private void RegisterButtonEvent()
	{
		TrialLoginBtn.Click += (c, args) =>
		{
			LoginPanelTween.Hide(false);
			TrialLogin(null);
		};

		FacebookBtn.Click += (c, args) =>
		{
			LoginPanelTween.Hide(false);
			FBLogin(null);
		};

		TwitterBtn.Click += (c, args) =>
		{
			LoginPanelTween.Hide(false);
			TwitterLogin(null);
		};

		SwitchToIxvirexBtn.Click += (c, args) =>
		{
			SoundMgr.ClickSound();
			ShowMenu(LoginMenu.Ixvirex);
		};

		BackBtn.Click += (c, args) =>
		{
			SoundMgr.ClickSound();
			ShowMenu(LoginMenu.Guest);
		};

		LoginBtn.Click += (c, args) =>
		{
			LoginPanelTween.Hide(false);
			NormalLogin(null);
		};

		ForgetPasswordBtn.Click += ForgetPasswordBtn_Click;
	}

	private void Update()
	{
		// This is polled every frame, so a disconnect raised while the screen is up opens the
		// dialog; nothing happens while a dialog is already visible.
		if (MainGame.IsDisconnect && !Dialog.Control.IsVisible) {
			ShowDisconnect();
		}

		// Escape closes an open dialog first, and asks to quit only when no dialog is shown.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if (Dialog.Control.IsVisible)
				Dialog.Control.IsVisible = false;
			else
				Dialog.ShowQuitMessage();
		}
	}

	private void ShowDisconnect()
	{
		Dialog.ShowDisconnect(() =>
		{
			// The flag is cleared before retrying so Update does not reopen the dialog after it
			// closes.
			MainGame.IsDisconnect = false;
			TryToLogin();
		});
	}

	private void TryToLogin()
	{
		// A missing key reads as 999. Only a stored Normal login preselects the account panel.
		var savedLoginType = (emLoginType)PlayerPrefs.GetInt(LOGIN_TYPE, 999);
		var menu = savedLoginType == emLoginType.Normal ? LoginMenu.Ixvirex : LoginMenu.Guest;
		// Once the trial has been turned into an account, the trial button is hidden and the
		// account panel is forced.
		if (PlayerPrefs.GetInt(TRIAL_LOGIN_ENABLE, 1) == 0) {
			HideTrialLoginUI();
			menu = LoginMenu.Ixvirex;
		}

		// Auto-login runs only when a type was stored and passwords are saved. A stored value that
		// matches no case just shows the chosen menu.
		if (PlayerPrefs.HasKey(LOGIN_TYPE) && Option.IsSavePassword) {
			switch (savedLoginType) {
				case emLoginType.Normal:
					NormalLogin(null);
					break;
				case emLoginType.Trial:
					TrialLogin(null);
					break;
				case emLoginType.Facebook:
					FBLogin(null);
					break;
				case emLoginType.Twitter:
					TwitterLogin(null);
					break;
				default:
					ShowMenu(menu);
					break;
			}
		}
		else {
			if (menu == LoginMenu.Ixvirex && !IxvirexAccountPanelTween.CurrentStateIsShow)
				IxvirexAccountPanelTween.Show();
			ShowMenu(menu);
		}
	}

	private IEnumerator FirstCheckID()
	{
		// The random number from 0 to 9999 makes each request URL differ. The reply is read as a
		// JSON array of string arrays, and the first string of the first entry is taken as this
		// machine's account id.
		string url = string.Format("http://www.members.example/big/util/machine.php?machineid={0}&bundleID={1}&client_ver={2}&rand={3}",
						Platform.getUUID(), Platform.getAppBundleId(), Platform.getAppVersion(), UnityEngine.Random.Range(0, 10000));
		var www = new WWW(url);
		yield return www;

		// If the request fails, nothing more happens here and no panel is shown.
		if (www.isDone && www.error == null)
		{
			var reader = new JsonReader(www.text);
			var ary = reader.Deserialize(typeof(string[][])) as string[][];
			// An empty or unreadable reply means no account is known for this machine, so a trial
			// login starts.
			if (ary != null && ary.Length > 0) {
				IdTextbox.Text = mId = ary[0][0];
				PasswordTextbox.Text = mPassword = string.Empty;
				ShowMenu(LoginMenu.Ixvirex);
				// BackBtn is turned on so the player can leave the account panel for the other
				// login methods.
				NGUITools.SetActive(BackBtn.gameObject, true);
			} else {
				TrialLogin(null);
			}
		}
	}

	private void ShowMenu(LoginMenu page)
	{
		// The login panel always shows. The account panel is shown for the Ixvirex menu and hidden
		// for Guest.
		LoginPanelTween.Show(false);
		if (page == LoginMenu.Ixvirex)
			IxvirexAccountPanelTween.Show(false);
		else
			IxvirexAccountPanelTween.Hide(false);
	}

	private void OnLocalize2()
	{
		// With a saved trial nickname, lgi006 is used as a format string that takes the name as
		// its one argument.
		string trialId = PlayerPrefs.GetString(TRIAL_ID, string.Empty);
		if (string.IsNullOrEmpty(trialId)) {
			LoginAsLabel.Text = string.Empty;
		} else {
			LoginAsLabel.Text = string.Format(Localization2.instance.Get("lgi006"), trialId);
		}
	}

	private void Socket_OnConnectInfo(int result, params string[] messages)
	{
		// This runs for every result, before the result is checked.
		Platform.removeGSNotificationId();

		// On 1, the login command for mLoginType is sent. On 2, two message strings go to the
		// update dialog. On 3, messages[0] is shown under the inf110 title. Any other result does
		// nothing.
		if (result == 1) {
			UILoadingMsg("cnt001");
			switch (mLoginType) {
				case emLoginType.Normal:
					if (string.IsNullOrEmpty(mId)) {
						// An empty id or password drops the connection and stores -1 so the next
						// start will not auto-login. It then returns the player to the account
						// panel with a prompt.
						PlayerPrefs.SetInt(LOGIN_TYPE, -1);
						NetworkManager.Instance.Disconnect();
						LoadingLabel.IsVisible = false;
						ShowMenu(LoginMenu.Ixvirex);
						Dialog.ShowEnterId();
					} else if (string.IsNullOrEmpty(mPassword)) {
						PlayerPrefs.SetInt(LOGIN_TYPE, -1);
						NetworkManager.Instance.Disconnect();
						LoadingLabel.IsVisible = false;
						ShowMenu(LoginMenu.Ixvirex);
						Dialog.ShowEnterPassword();
					} else {
						// The id is always saved, but the password only with the save option on;
						// the password is sent to the server either way.
						SaveIDPassword(mId, Option.IsSavePassword ? mPassword : string.Empty);

						NetworkManager.Instance.WriteSocket(Socket.CombineString("login", mId, mPassword, Platform.getDeviceType()));
					}
					break;

				case emLoginType.Trial:
					NetworkManager.Instance.WriteSocket(Socket.CombineString("trial_login", Platform.getDeviceType()));
					break;

				case emLoginType.Facebook:
					// The social logins send mId (and, for Twitter, also mPassword) as filled in
					// by GetFBToken or GetTwitterString.
					NetworkManager.Instance.WriteSocket(Socket.CombineString("fb_connect", mId, Platform.getDeviceType(), Client.Instance.OldSessionKey));
					break;

				case emLoginType.Twitter:
					NetworkManager.Instance.WriteSocket(Socket.CombineString("twitter_connect", mId, mPassword));
					break;
			}

		} else if (result == 2) {
			Dialog.ShowUpdateVersion(messages[0], messages[1]);
		}
        else if (result == 3)
        {
            Dialog.ShowDialog(Localization2.instance.Get("inf110"), messages[0], false, false, false);
        }
	}

	private void Socket_OnLobby501Connected()
	{
		// !EXTRA is written before connect_info. The server's answer arrives as
		// Socket_OnConnectInfo.
		NetworkManager.Instance.WriteSocket("!EXTRA");
		var connectInfo = Socket.CombineString("connect_info",
							Platform.getUUID(),
							Platform.getAppVersion(),
							Platform.getAppBundleId(),
							Platform.getDeviceType(),
							Platform.getPushNotificationId(),
							string.Empty,
							Platform.getEnc(),
							Platform.getSystemLanguage(),
							Platform.getDeviceDetail(),
							Platform.getGSNotificationId());
		NetworkManager.Instance.WriteSocket(connectInfo);
	}

	private void Socket_OnSessionStatus(int result, params string[] messages)
	{
		// The front page is shown only for result 1.
		FrontPage.ShowFrontPage = result == 1;
		NewAnnounceUI.FromLogin = true; // Patch:Add 印章活動
		// 1：玩家第一次角色建立
		// 2：回到 Lobby
		// 3：回到 Lobby，但還有戰場在進行
		// 9:  系統維護中...
		if (result == 1 || result == 2 || result == 3) {
			// LoginSuccess only records tracking data; the loading text and alarms are handled
			// below.
			LoginSuccess();
		}

		if (result == 1 || result == 3) {
			UILoadingMsg("cnt014");
			// The trial nickname is saved so OnLocalize2 can show it on the next start.
			if (mLoginType == emLoginType.Trial) {
				SaveTrialNickName(Client.Instance.SessionInfo.Nickname);
			}

			// Patch:Mod 免費戰車徵召告知
			var day = 60 * 60 * 24;
			Platform.setItemAlarm(day, Client.Instance.SessionInfo.Account, "ntf06",
				Localization2.instance.Get("ntf06"), string.Empty);
			Platform.setItemAlarm(day * 3, Client.Instance.SessionInfo.Account, "ntf07",
				Localization2.instance.Get("ntf07"), string.Empty);
			Platform.setItemAlarm(day * 7, Client.Instance.SessionInfo.Account, "ntf0809",
					string.IsNullOrEmpty(Client.Instance.SessionInfo.LegionTag) ?
					 Localization2.instance.Get("ntf08") :
					 string.Format(Localization2.instance.Get("ntf09"), Client.Instance.SessionInfo.LegionTag),
				string.Empty);
		}
		else if (result == 2) {
			UILoadingMsg("cnt015");
        }
        else if (result == 9)
        {
            Maintenance.IsVisible = true;
        }
		else {
			ShowMenu(LoginMenu.Guest);
			Dialog.Control.IsVisible = false;
		}
	}

	private void Socket_OnReconnect(bool isReconnect)
	{
		if (isReconnect) {
			UILoadingMsg("lgi023");
		}
		else {
			// Without a reconnect, the stored session status picks the next step: 2 joins a game
			// through AutoJoinGame(1), 1 and 3 load the NewLobby scene, and other values do
			// nothing.
			int status = Client.Instance.SessionStatusCode;
			if (status == 2) {
				// 回到 Lobby
				Client.Instance.AutoJoinGame(1);
			}
			else if (status == 1 || status == 3) {
				SceneMgr.LoadLevel("NewLobby");
			}
		}
	}

	private void TrialLoginHandler(int result, string[] m)
	{
		// A failed trial login that returns an id in m[1] turns this device over to that account.
		// The id is saved with an empty password, trial login is disabled and Normal becomes the
		// stored type. The reply still goes on to LoginHandler, which reports the failure.
		if (result <= 0 && m.Length > 1 && !string.IsNullOrEmpty(m[1])) {
			IdTextbox.Text = m[1];
			SaveIDPassword(m[1], string.Empty);
			RemoveTrialLogin();
			HideTrialLoginUI();
			PlayerPrefs.SetInt(LOGIN_TYPE, (int)emLoginType.Normal);
		}
		LoginHandler(result, m);
	}

	private void LoginHandler(int result, string[] m)
	{
		// On success, the login type and NEW_PLAYER are stored before session_status is requested.
		// The reply comes back to Socket_OnSessionStatus.
		if (result == 1) {
			UILoadingMsg("cnt013");
			Platform.logEvent("login_success");
			PlayerPrefs.SetInt(LOGIN_TYPE, (int)mLoginType);
			PlayerPrefs.SetInt(NEW_PLAYER, 1);

			NetworkManager.Instance.WriteSocket("session_status");
		}
		else {
			// On failure, the error text is expected in m[0]. The dialog also receives
			// ForgetPasswordBtn_Click, and the menu returns to mLoginMenu.
			NetworkManager.Instance.Disconnect();
			LoadingLabel.IsVisible = false;
			Dialog.ShowLoginError(m[0], ForgetPasswordBtn_Click);
			ShowMenu(mLoginMenu);
		}
	}

	private void NormalLogin(GameObject go)
	{
		SoundMgr.ClickSound();
		Platform.logEvent("login", new Dictionary<string, string> { { "login_status", "Ixvirex" } });
		// The text fields are read at click time, so whatever the player typed after Awake is what
		// gets sent.
		mId = IdTextbox.Text;
		mPassword = PasswordTextbox.Text;
		mLoginMenu = LoginMenu.Ixvirex;
		mLoginType = emLoginType.Normal;
		StartLogin();
	}

	private void TrialLogin(GameObject go)
	{
		SoundMgr.ClickSound();
		Platform.logEvent("login", new Dictionary<string, string> { { "login_status", "Guest" } });
		mLoginMenu = LoginMenu.Guest;
		mLoginType = emLoginType.Trial;
		StartLogin();
	}

	private void FBLogin(GameObject go)
	{
		SoundMgr.ClickSound();
		Platform.logEvent("login", new Dictionary<string, string> { { "login_status", "FB" } });
		mLoginMenu = LoginMenu.Guest;
		mLoginType = emLoginType.Facebook;
		// No connection is made yet; StartLogin runs only once GetFBToken receives a non-empty
		// token.
		Platform.getFBButtonClick();
	}

	private void TwitterLogin(GameObject go)
	{
		SoundMgr.ClickSound();
		Platform.logEvent("login", new Dictionary<string, string> { { "login_status", "Twitter" } });
		mLoginMenu = LoginMenu.Guest;
		mLoginType = emLoginType.Twitter;
		// As with FBLogin, the connection waits for GetTwitterString.
		Platform.getTwitterButtonClick();
	}

	private void ForgetPasswordBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// No click sound is played when no control is passed in.
		if (control != null) {
			SoundMgr.ClickSound();
		}
		Platform.logEvent("login", new Dictionary<string, string> { { "login_status", "Question" } });
		// This uses the same random suffix as the machine check, and the page opens in the
		// platform web view.
		var url = string.Format("http://www.members.example/mobile/?op=forgot&client_ver={0}&bundleid={1}&device_id={2}&rand={3}",
				Platform.getAppVersion(), Platform.getAppBundleId(), Platform.getUUID(), UnityEngine.Random.Range(0, 10000));

		Platform.webViewLoadUrl(url);
	}

	private void UILoadingMsg(string msg)
	{
		LoadingLabel.IsVisible = true;
		LoadingLabel.Text = Localization2.instance.Get(msg);
	}

	// for facebook login
	public void GetFBToken(string token)
	{
		// An empty token counts as a cancel, and the menu set by FBLogin (Guest) comes back.
		if (!string.IsNullOrEmpty(token)) {
			mId = token;
			StartLogin();
		}
		else {
			ShowMenu(mLoginMenu);
		}
	}

	// for twitter login
	public void GetTwitterString(string twitter)
	{
		// Expects a JSON array of at least two values, used as mId and mPassword. Anything else
		// shows the menu again and calls Platform.logoutTwitter.
		var obj = new JsonReader(twitter).Deserialize(typeof(object[])) as object[];
		if (obj != null && obj.Length > 1) {
			mId = Utility.ConvertToString(obj[0], string.Empty);
			mPassword = Utility.ConvertToString(obj[1], string.Empty);
			StartLogin();
		}
		else {
			ShowMenu(mLoginMenu);
			Platform.logoutTwitter();
		}
	}

	private void HideTrialLoginUI()
	{
		TrialLoginBtn.IsVisible = false;
		// Re-centres the remaining panel once the trial button is hidden.
		OtherAccountPanel.Anchor = dfAnchorStyle.CenterHorizontal | dfAnchorStyle.CenterVertical;
		mLoginMenu = LoginMenu.Ixvirex;
	}

	private void StartLogin()
	{
		// Every login path connects to the same endpoint. The login command itself is sent later
		// from Socket_OnConnectInfo.
		UILoadingMsg("cnt001");

		NetworkManager.Instance.Connect("http://www.lobby.example/tank/server.inc.php");
	}

	/// <summary>
	/// Disables trial login and stores 0 as the login type; on the next TryToLogin, the trial
	/// button is hidden.
	/// </summary>
	public static void RemoveTrialLogin()
	{
		PlayerPrefs.SetInt(TRIAL_LOGIN_ENABLE, 0);
		PlayerPrefs.SetInt(LOGIN_TYPE, 0);
	}

	public static void SaveIDPassword(string id, string password)
	{
		PlayerPrefs.SetString(USER_ID, id);
		PlayerPrefs.SetString(USER_PASSWORD, password);
	}

	public static void SaveTrialNickName(string nickName)
	{
		PlayerPrefs.SetString(TRIAL_ID, nickName);
	}

	public static void Logout()
	{
		// Overwrites the stored login type with -1, the same value stored when the id or password
		// was empty.
		PlayerPrefs.SetInt(LOGIN_TYPE, -1);
	}

	public static void LoginSuccess()
	{
		// Returns without logging anything when no session is known.
		if (Client.Instance == null || Client.Instance.SessionInfo == null)
			return;

		var info = Client.Instance.SessionInfo;
		GoogleTracker.LogCustomDimension(3, info.Account);
		GoogleTracker.LogCustomDimension(6, info.Level.ToString());

		Funnel.SetUserId(info.Account);
		Funnel.Log(Funnel.Node.login_success, false);
	}
}
