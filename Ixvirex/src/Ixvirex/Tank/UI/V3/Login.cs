/*
 * Drives the login screen. It restores the saved id and password, then picks a path: the first-run
 * machine check, an automatic login with the last saved type, or the login panel. StartLogin only
 * opens the connection. The client's socket callbacks then send connect_info, the request for the
 * chosen login type and session_status, and finally decide where to go. mId, mPassword and
 * mLoginType carry the player's choice across these callbacks, and login state lives in
 * PlayerPrefs under the constant keys.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using JsonFx.Json;
using System.Linq;
using System.Collections.Generic;
using Ixvirex.Networking;
using System;

namespace Ixvirex.Tank.UI.V3
{
	public class Login : MonoSingleton<Login> 
	{   
		#region fields
		/// <summary>
		/// NEW_PLAYER is written once a login succeeds; while it is absent, Start runs the machine
		/// check instead of an automatic login.
		/// </summary>
		private const string NEW_PLAYER = "newPlayer";
		private const string LOGIN_TYPE = "loginType";
		private const string USER_ID = "UserID";
		private const string USER_PASSWORD = "UserPassword";
		private const string TRIAL_LOGIN_ENABLE = "TRIAL_LOGIN_ENABLE";
		public const string TRIAL_ID = "TrialID";
		
		/// <summary>
		/// The m_ self panel.
		/// </summary>
		[SerializeField]
		private RectTransform m_SelfPanel;
		
		/// <summary>
		/// The m_ maintenance panel.
		/// </summary>
		[SerializeField]
		private CanvasGroup m_MaintenancePanel;
		
		/// <summary>
		/// The m_ loadinglabel.
		/// </summary>
		[SerializeField]
		private Text m_LoadingLabel;
		
		[SerializeField]
		private CanvasGroup m_LoadingPanel;
		
		/// <summary>
		/// The m_ check box prefab.
		/// </summary>
		[SerializeField]
		private GameObject m_CheckBoxPrefab;
		
		/// <summary>
		/// The m_ login panel.
		/// </summary>
		[SerializeField]
		private LoginPanel m_LoginPanel;
		
		// 要送出去的資訊
		private string mId = string.Empty;
		/// <summary>
		/// On the social paths mId also carries the Facebook token and mPassword the second Twitter
		/// value.
		/// </summary>
		private string mPassword = string.Empty;
		
		// 操作類型
		private LoginMenu mLoginMenu;
		/// <summary>
		/// mLoginMenu is the tab to return to when a social login comes back empty; mLoginType
		/// picks the request sent once connected and is saved after success.
		/// </summary>
		private emLoginType mLoginType;
		
		public enum LoginMenu
		{
			Guest,
			Ixvirex,
		}
		
		#endregion
		
		protected override void Awake()
		{
			base.Awake();
			Application.targetFrameRate = 24;
			
			if (GoogleTracker.IsInitial)
				GoogleTracker.LogScreen("LOGIN 畫面");
	
			mId = PlayerPrefs.GetString(USER_ID, string.Empty);
			m_LoginPanel.Id = mId;
			// The password is restored only when the save-password option is on; otherwise the
			// field starts empty.
			mPassword = Option.IsSavePassword ? PlayerPrefs.GetString(USER_PASSWORD, string.Empty) : string.Empty;
			m_LoginPanel.Password = mPassword;
			OnLocalize2();
			
			// Client Callback, 註冊並管理 event
			// login callback
			Client.Instance.OnLogin += LoginHandler;
			// Every handler added here is removed in OnDestroy, so the client keeps no handler of
			// a destroyed screen.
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
			// Client Callback
			Client.Instance.OnLogin -= LoginHandler;
			Client.Instance.OnTrialLogin -= TrialLoginHandler;
			Client.Instance.OnFacebookConnect -= LoginHandler;
			Client.Instance.OnTwitterConnect -= LoginHandler;
			Client.Instance.OnConnectInfo -= Socket_OnConnectInfo;
			Client.Instance.OnLobby501Connected -= Socket_OnLobby501Connected;
			Client.Instance.OnSessionStatus -= Socket_OnSessionStatus;
			Client.Instance.OnReconnect -= Socket_OnReconnect;
		}
		
		#region schedule methods
		private void Start()
		{
			// The loading panel is hidden first, so only the path chosen below shows it.
			ShowLoadingPanel(false);
			// A device with no successful login yet goes to the machine check and skips the rest
			// of Start.
			if (!PlayerPrefs.HasKey(NEW_PLAYER))
			{
				StartCoroutine(FirstCheckID());
				return;
			}
			
			// After a lost connection the player confirms first; OnContinue then clears the flag
			// and calls TryToLogin.
			if (MainGame.IsDisconnect)
				ShowDisconnect();
			else
				TryToLogin();
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
			//連線中斷時加個顯示
			if(MainGame.IsDisconnect)
				ShowDisconnect();
			
			// Escape closes an open dialog; otherwise it asks to quit, with Application.Quit as
			// the first callback.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if(CheckBoxUI.IsEnable)
					CheckBoxUI.CloseUI();
				else
				{
					OpenCheckBoxUI( Localization2.Localize("inf041"), Localization2.Localize("cnt016"),()=>{Application.Quit();}, null, Localization2.Localize("btn001"), Localization2.Localize("btn002") );
				}
			}	
		}
		#endregion

		private void OnLocalize2()
		{
			// Shows the saved trial nickname in the lgi006 format, or clears the label when none
			// is saved.
			var nickName = PlayerPrefs.GetString(TRIAL_ID, string.Empty);
			var str = string.IsNullOrEmpty(nickName) ? string.Empty : string.Format( Localization2.Localize("lgi006"),  nickName );
			m_LoginPanel.SetLoginAsLabel(str);
		}

		/// <summary>
		/// Tries to login.
		/// </summary>
		private void TryToLogin()
		{
			emLoginType lastLoginType = (emLoginType)PlayerPrefs.GetInt(LOGIN_TYPE, 999);
			// A saved Normal type opens the Ixvirex tab; any other saved type opens the Guest tab.
			LoginMenu loginMenu = lastLoginType == emLoginType.Normal ? Login.LoginMenu.Ixvirex : Login.LoginMenu.Guest;		
			
			// 暫停使用新手密碼登錄
			if (PlayerPrefs.GetInt(TRIAL_LOGIN_ENABLE, 1) == 0)
			{
				// Once RemoveTrialLogin has stored 0, the guest option is hidden and the Ixvirex
				// tab is forced.
				HideTrialLoginUI();
				loginMenu = LoginMenu.Ixvirex;
			}
			
			// An automatic login needs both a saved type and the save-password option. The login
			// methods get null because no button is involved.
			if (PlayerPrefs.HasKey(LOGIN_TYPE) && Option.IsSavePassword)
			{
				switch (lastLoginType)
				{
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
					m_LoginPanel.ShowLoginPanel(loginMenu);
					break;
				}
			}
			else
			{
				m_LoginPanel.ShowLoginPanel(loginMenu);
			}
		}
		
		private IEnumerator FirstCheckID()
		{
			// The query carries the device id, bundle id, app version and a random number, so each
			// request URL differs.
			string url = "http://machine-check.example/big/util/machine.php";
			url += "?machineid=" + Platform.getUUID();
			url += "&bundleID=" + Platform.getAppBundleId();
			url += "&client_ver=" + Platform.getAppVersion();
			url += "&rand=" + UnityEngine.Random.Range(0, 10000);
			
			WWW www = new WWW(url);
			yield return www;
			
			if (www.isDone && www.error == null)
			{
				JsonReader reader = new JsonReader(www.text);
				string[][] ary = reader.Deserialize(typeof(string[][])) as string[][];
				
				// A non-empty reply gives an id for this machine: the id is filled in, the
				// password cleared and the Ixvirex tab shown. An empty reply starts a guest login.
				if (ary != null && ary.Length > 0)
				{
					mId = ary[0][0];
					m_LoginPanel.Id = mId;
					mPassword = string.Empty;
					m_LoginPanel.Password = mPassword;
					m_LoginPanel.ShowLoginPanel(LoginMenu.Ixvirex);
				}
				else
				{
					TrialLogin(null);
				}
			}
		}
		
		#region actions
		private void StartLogin()
		{
			UILoadingMsg("cnt001");
			// Only the connection starts here; the login request itself is sent from
			// Socket_OnConnectInfo when the connection reports result 1.
			string url = SwitchServer.LINK;
            NetworkManager.Instance.Connect(url);
		}
		
		private void UILoadingMsg(string msg)
		{
			ShowLoadingPanel(true);
			m_LoadingLabel.text = Localization2.Localize(msg);
		}
		
		private void HideTrialLoginUI()
		{
			m_LoginPanel.HideTrialLoginUI();
			// Keeps mLoginMenu on Ixvirex, so later fallbacks do not return to the hidden guest
			// tab.
			mLoginMenu = LoginMenu.Ixvirex;	
		}
		#endregion
		
		#region static functions
		public static void SaveIDPassword(string id, string password)
		{
			PlayerPrefs.SetString(USER_ID, id);
			PlayerPrefs.SetString(USER_PASSWORD, password);
		}
		
		public static void RemoveTrialLogin()
		{
			PlayerPrefs.SetInt(TRIAL_LOGIN_ENABLE, 0);
			PlayerPrefs.SetInt(LOGIN_TYPE, 0);
		}
		
		public static void SaveTrialNickName(string nickName)
		{
			PlayerPrefs.SetString(TRIAL_ID, nickName);
		}
		
		public static void Logout()
		{
			// This overload only overwrites the saved type with -1; the connection is left alone.
			PlayerPrefs.SetInt(LOGIN_TYPE, -1);
		}

		/// <summary>
		/// Full logout: drops the connection, clears the login type and goes back to "NewLoad";
		/// a button caller also gets the click sound.
		/// </summary>
		public static void Logout(bool fromButtonClick)
		{
			if (fromButtonClick)
				SoundMgr.ClickSound();
			CommonUIMgr.Logout();
		}
		#endregion
		
		#region message from js
		public void GetFBToken(string token)
		{
			// A token becomes the id and starts the connection; an empty token returns to the tab
			// stored in mLoginMenu.
			if (!string.IsNullOrEmpty(token))
			{
				mId = token;
				StartLogin();
			}
			else
			{
				m_LoginPanel.ShowLoginPanel(mLoginMenu);
			}
		}
		
		public void GetTwitterString(string twitter)
		{
			// The reply is a JSON array whose first two entries become id and password. Fewer than
			// two entries counts as failure, and the platform Twitter session is logged out.
			object[] ary = new JsonReader(twitter).Deserialize(typeof(object[])) as object[];
			
			if (ary != null && ary.Length > 1)
			{
				mId = Utility.ConvertToString(ary[0], string.Empty);
				mPassword = Utility.ConvertToString(ary[1], string.Empty);
				StartLogin();
			}
			else
			{
				m_LoginPanel.ShowLoginPanel(mLoginMenu);
				Platform.logoutTwitter();
			}
		}
		#endregion
		
		#region message from UI
		public void TrialLogin(GameObject go)
		{
			// Each login method plays the click, logs a login event naming its kind, and records
			// the menu and type that the later callbacks read.
			SoundMgr.ClickSound();

			string eventName = "login";
			var prams = new Dictionary<string, string>() { {"login_status", "Guest"} };
			Platform.logEvent(eventName, prams);

			mLoginMenu = LoginMenu.Guest;
			mLoginType = emLoginType.Trial;
			StartLogin();
		}
		
		public void NormalLogin(GameObject go)
		{
			SoundMgr.ClickSound();

			string eventName = "login";
			var prams = new Dictionary<string, string>() { {"login_status", "Ixvirex"} };
			Platform.logEvent(eventName, prams);

			// The fields are read at click time, so any edit made after Awake is used.
			mId = m_LoginPanel.Id;
			mPassword = m_LoginPanel.Password;			
			mLoginMenu = LoginMenu.Ixvirex;
			mLoginType = emLoginType.Normal;
			StartLogin();
		}
		
		public void FBLogin(GameObject go)
		{
			SoundMgr.ClickSound();

			string eventName = "login";
			var prams = new Dictionary<string, string>() { {"login_status", "FB"} };
			Platform.logEvent(eventName, prams);

			mLoginMenu = LoginMenu.Guest;
			mLoginType = emLoginType.Facebook;
			// No connection starts here; it starts when a token arrives in GetFBToken.
			Platform.getFBButtonClick();
		}
		
		public void TwitterLogin(GameObject go)
		{
			SoundMgr.ClickSound();

			string eventName = "login";
			var prams = new Dictionary<string, string>() { {"login_status", "Twitter"} };
			Platform.logEvent(eventName, prams);

			mLoginMenu = LoginMenu.Guest;
			mLoginType = emLoginType.Twitter;
			// The connection starts only when the values arrive in GetTwitterString.
			Platform.getTwitterButtonClick();
		}
		#endregion
		
		private void ShowLoadingPanel(bool isShow)
		{
			// Hiding through alpha, raycast blocking and interactable keeps the panel in place
			// while clicks pass through it.
			m_LoadingPanel.alpha = isShow ? 1 : 0;
			m_LoadingPanel.blocksRaycasts = isShow;
			m_LoadingPanel.interactable = isShow;
		}
		
		private void ShowMaintenancePanel(bool isShow)
		{
			m_MaintenancePanel.alpha = isShow ? 1 : 0;
			m_MaintenancePanel.blocksRaycasts = isShow;
			m_MaintenancePanel.interactable = isShow;
		}
		
		#region Popup
		
		private bool EnsureCheckBoxUI()
		{
			// The dialog is created from the prefab under m_SelfPanel on first need; the second
			// check covers a creation that failed.
			if (CheckBoxUI.Instance == null)
				uGUITools.AddPrefab(m_SelfPanel, m_CheckBoxPrefab);
			
			if (CheckBoxUI.Instance != null)
				CheckBoxUI.Instance.ShowCloseBtn( false );
			
			return (CheckBoxUI.Instance != null);
		}
		
		private void OpenCheckBoxUI( string title, string message, Action okCallback, string btnText )
		{
			if(EnsureCheckBoxUI())
				CheckBoxUI.OpenUI(title, message, okCallback, btnText, TextAnchor.MiddleCenter);
		}
		
		public void OpenCheckBoxUI( string title, string message, Action cancelCallback, Action gotoCallback, string leftText, string rightText )
		{
			if(EnsureCheckBoxUI())
				CheckBoxUI.OpenUI(title, message, cancelCallback, gotoCallback, leftText, rightText, TextAnchor.MiddleCenter);
		}
		
		private void ShowDisconnect()
		{
			if(!EnsureCheckBoxUI())
				return;
			// The dialog's only button runs OnContinue, which clears the disconnect flag and tries
			// to log in again.
			CheckBoxUI.OpenUI(Localization2.Localize("inf041"), Localization2.Localize("cnt011"), OnContinue, Localization2.Localize("btn032"), TextAnchor.MiddleCenter );
		}
		
		private void OnContinue()
		{
			MainGame.IsDisconnect = false;
			TryToLogin();
		}
		#endregion
		
		#region Callback
		private void LoginHandler(int result, string[] m)
		{
			// Result 1 is success. The type and NEW_PLAYER are saved, so the next start logs in
			// automatically and skips the machine check, and session_status then asks for the
			// session.
			if (result == 1)
			{
				UILoadingMsg("cnt013");
				Platform.logEvent("login_success");
				
				PlayerPrefs.SetInt(LOGIN_TYPE, (int)mLoginType);
				
				PlayerPrefs.SetInt(NEW_PLAYER, 1);
				
				// 取得nickName
				NetworkManager.Instance.WriteSocket("session_status");
			}
			else
			{				
				// On failure the connection is dropped and m[0] is shown as the reason; the first
				// callback opens the forgotten-password flow.
				NetworkManager.Instance.Disconnect();
				ShowLoadingPanel(false);
				OpenCheckBoxUI( Localization2.Localize("lgi012"), m[0], m_LoginPanel.OnForgetPasswordBtnClick, null, Localization2.Localize("lgi010"), Localization2.Localize("lgi011") );
				m_LoginPanel.ShowLoginPanel(LoginMenu.Ixvirex);
			}
		}
		
		private void TrialLoginHandler(int result, string[] m)
		{
			// A trial result of 0 or less with an id in m[1] means the guest now has a normal id.
			// It is saved with an empty password, guest login is turned off and the saved type
			// becomes Normal, all before the shared handler runs.
			if (result <= 0 && m.Length > 1 && !string.IsNullOrEmpty(m[1]))
			{
				m_LoginPanel.Id = m[1];
				SaveIDPassword(m[1], string.Empty);
				RemoveTrialLogin();
				HideTrialLoginUI();
				PlayerPrefs.SetInt(LOGIN_TYPE, (int)emLoginType.Normal);
			}
			
			LoginHandler(result, m);
		}
		
		private void Socket_OnConnectInfo(int result, params string[] messages)
		{
			// Runs for every result, not only success.
			Platform.removeGSNotificationId();
			// Result 1 means connected, and the request for mLoginType goes out.
			if (result == 1)
			{
				UILoadingMsg("cnt001");
					
				switch (mLoginType)
				{
				case emLoginType.Normal:
					// An empty id or password stops here: the saved type becomes -1, the
					// connection is dropped and an error dialog opens.
					if (string.IsNullOrEmpty(mId))
					{
						// bad ID
						PlayerPrefs.SetInt(LOGIN_TYPE, -1);
						NetworkManager.Instance.Disconnect();
						ShowLoadingPanel(false);
						m_LoginPanel.ShowLoginPanel(LoginMenu.Ixvirex);
						OpenCheckBoxUI(Localization2.Localize("lgi012"), Localization2.Localize("lgi007"), null, Localization2.Localize("btn032"));
					}
					else if (string.IsNullOrEmpty(mPassword))
					{
						// bad Password
						PlayerPrefs.SetInt(LOGIN_TYPE, -1);
						NetworkManager.Instance.Disconnect();
						ShowLoadingPanel(false);
						m_LoginPanel.ShowLoginPanel(LoginMenu.Ixvirex);
						OpenCheckBoxUI(Localization2.Localize("lgi012"), Localization2.Localize("lgi008"), null, Localization2.Localize("btn032"));
					}
					else
					{
						// The id is always saved; the password only when the save option is on.
						SaveIDPassword(mId, Option.IsSavePassword ? mPassword : string.Empty);
						NetworkManager.Instance.WriteSocket(Socket.CombineString("login", mId, mPassword, Platform.getDeviceType()));						
					}
					break;
				case emLoginType.Trial:
					NetworkManager.Instance.WriteSocket(Socket.CombineString("trial_login", Platform.getDeviceType()));
					break;
				case emLoginType.Facebook:	
					// Facebook sends the token as the id, together with the device type and the
					// previous session key.
					NetworkManager.Instance.WriteSocket(Socket.CombineString("fb_connect", mId, Platform.getDeviceType(), Client.Instance.OldSessionKey));
					break;
				case emLoginType.Twitter:
					NetworkManager.Instance.WriteSocket(Socket.CombineString("twitter_connect", mId, mPassword));
					break;
				default:
					break;
				}
			}
			else if (result == 2)
			{
				// Result 2 shows lgi015 when the first message is empty; otherwise it localizes
				// the second message as a key.
				string message = string.IsNullOrEmpty(messages[0]) ? "lgi015" : messages[1];
				OpenCheckBoxUI(Localization2.Localize("lgi014"), Localization2.Localize(message), null, Localization2.Localize("lgi013"));
			}
			else if (result == 3)
			{
				// Result 3 shows the server's first message as it is, with an empty button label.
				OpenCheckBoxUI(Localization2.instance.Get("inf110"), messages[0], null, string.Empty );
			}
		}
		
		private void Socket_OnLobby501Connected()
		{
			// Sends !EXTRA and then connect_info with the device details; the empty entry fills
			// the GTrackID slot, so the later fields keep their positions.
			NetworkManager.Instance.WriteSocket("!EXTRA");
			
			#region connect info
			// uuid, version, bundle ID, device, pushID, GTrackID, encryption, country, systemInfo
			string str = Socket.CombineString( "connect_info", 
			                                  Platform.getUUID(),
			                                  Platform.getAppVersion(),
				                              Platform.getAppBundleId(),
				                              Platform.getDeviceType(),
				                              Platform.getPushNotificationId(),
				                              string.Empty,
				                              Platform.getEnc(),
				                              Platform.getSystemLanguage(),
				                              Platform.getDeviceDetail(),
				                              Platform.getGSNotificationId() );
			NetworkManager.Instance.WriteSocket(str);
			#endregion
		}
		
		private void Socket_OnSessionStatus(int result, params string[] messages)
		{
			// 回首頁
			FrontPage.ShowFrontPage = (result == (int)emErrorCode.SUCCESS);
			
			// 顯示公告 
			NewAnnounceUI.FromLogin = true;
			
			// SUCCESS, FB_IS_EMPTY and UDID_AND_FB_ERROR all count as a login for tracking; only
			// SUCCESS also sets the front-page flag.
			if (result == (int)emErrorCode.SUCCESS ||
				result == (int)emErrorCode.FB_IS_EMPTY ||
				result == (int)emErrorCode.UDID_AND_FB_ERROR)
			{
				// 成功
				LoginSuccess();
			}
			
			// Only these two codes show the loading text and schedule alarms. FB_IS_EMPTY counts
			// as a login above, yet it reaches the final branch below.
			if (result == (int)emErrorCode.SUCCESS ||
				result == (int)emErrorCode.UDID_AND_FB_ERROR)
			{
				UILoadingMsg("cnt014");
				
				//傳unity主程一個暱稱
				if( mLoginType == emLoginType.Trial)
				{
					// Only a trial login stores the nickname, which OnLocalize2 later shows on the
					// login panel.
					SaveTrialNickName(Client.Instance.SessionInfo.Nickname);
				}

				#region set server notification
				// delay is 86400, so the three alarms are set at 86400, 259200 and 604800, each
				// under the account and its own notification id.
				int delay = 24 * 60 * 60;
				Platform.setItemAlarm(delay,
				                      Client.Instance.SessionInfo.Account,
				                      "ntf06",
				                      Localization2.instance.Get("ntf06"),
				                      string.Empty);
				Platform.setItemAlarm(delay * 3,
				                      Client.Instance.SessionInfo.Account,
				                      "ntf07",
				                      Localization2.instance.Get("ntf07"),
				                      string.Empty);
				// The seven-times alarm names the legion tag when there is one, and uses ntf08
				// otherwise.
				string str1 = string.IsNullOrEmpty(Client.Instance.SessionInfo.LegionTag) ? 
								Localization2.instance.Get("ntf08") : 
								string.Format(Localization2.instance.Get("ntf09"), Client.Instance.SessionInfo.LegionTag);
				Platform.setItemAlarm(delay * 7,
				                      Client.Instance.SessionInfo.Account,
				                      "ntf0809",
				                      str1,
				                      string.Empty);
				#endregion
			}
			else if (result == (int)emErrorCode.FB_IS_EMPTY_AND_IN_TOURNAMENT)
			{
				UILoadingMsg("cnt015");
			}
			else if (result == (int)emErrorCode.MAINTENANCE)
			{
				ShowMaintenancePanel(true);
			}
			else
			{
				// Any other code reopens the guest tab and closes any open dialog.
				m_LoginPanel.ShowLoginPanel(LoginMenu.Guest, false);
				if (CheckBoxUI.Instance != null)
					CheckBoxUI.CloseUI();
			}
			
		}
		
		private void Socket_OnReconnect(bool isReconnect)
		{
			// true shows the reconnect text. false routes by the stored status code: IN_TOURNAMENT
			// joins a game, SUCCESS or UDID_AND_FB_ERROR loads NewLobby, and anything else stays
			// on this screen.
			if (isReconnect)
			{
				UILoadingMsg("lgi023");
			}
			else
			{
				int statusCode = Client.Instance.SessionStatusCode;
				if (statusCode == (int)emErrorCode.IN_TOURNAMENT)
				{
					// 自動導入賽場
					Client.Instance.AutoJoinGame(1);
				}
				else if (statusCode == (int)emErrorCode.SUCCESS ||
				         statusCode == (int)emErrorCode.UDID_AND_FB_ERROR)
				{
					//導入 home
					SceneMgr.LoadLevel("NewLobby");
				}
			}
		}
		#endregion

		#region Firebase Tracker
		public static void LoginSuccess()
		{
			// Returns early when there is no client or session.
			if (Client.Instance == null || Client.Instance.SessionInfo == null)
				return;

			var session = Client.Instance.SessionInfo;
			//GA用戶屬性
			GoogleTracker.LogCustomDimension(3, session.Account);
			GoogleTracker.LogCustomDimension(6, session.Level.ToString());

			// The funnel user is set before the login_success step is logged, so the step is tied
			// to the account.
			Funnel.SetUserId(session.Account);
			Funnel.Log(Funnel.Node.login_success);
		}
		#endregion
	}
}
