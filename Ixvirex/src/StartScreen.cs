/*
 * Runs the login screen: it restores saved credentials, then either repeats the last login
 * automatically or shows a menu of login options. Every login goes through StartLogin, which opens
 * the network connection. The Client event handlers then continue the exchange:
 * Socket_OnLobby501Connected sends connect_info, Socket_OnConnectInfo sends the command for the
 * current login_type, LoginHandler saves the type on success and asks for session_status, and
 * Socket_OnSessionStatus loads Lobby or starts the tutorial. login_type is the state shared
 * between a button press and these later callbacks. PlayerPrefs keys keep the type, ID and
 * password across runs.
 */
#define SUPPORT_REWARD
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex.Networking;
using Ixvirex;

public class StartScreen : MonoBehaviour
{
    /// <summary>
    /// This key is written only after a successful login, and Start runs FirstCheckID while it is
    /// absent.
    /// </summary>
    private const string NEW_PLAYER = "newPlayer";
    /// <summary>
    /// Holds the login_type of the last successful login (0 normal, 1 trial, 2 FB, 3 Twitter), or
    /// -1 after an empty ID or password; TryToLogin sends any value not in 0 to 3 to its default
    /// case, which shows the menu.
    /// </summary>
    private const string LOGIN_TYPE = "loginType";
	private const string USER_ID = "UserID";
	private const string USER_PASSWORD = "UserPassword";
	/// <summary>
	/// Read with a default of 1, so trial login stays on until RemoveTrialLogin writes 0.
	/// </summary>
	private const string TRIAL_LOGIN_ENABLE = "TRIAL_LOGIN_ENABLE";

	/// <summary>
	/// Set by the v*Login handlers before connecting, and read later by Socket_OnConnectInfo and
	/// LoginHandler, so it must be set before StartLogin runs.
	/// </summary>
	[HideInInspector]
	public int login_type = 0;

	[HideInInspector]
	public Login.Status loginStatus = Login.Status.None;

	private string mUser_ID = string.Empty;
	private string mUser_Password = string.Empty;
	private UILabel mLoadUILabel;

	public GameObject m_LoginPanel;
	public GameObject m_Alert;
	public UILabel m_AlertMsg;
	public UIButton m_AlertProblemBtn;

	public UIInput m_id;
	public UIInput m_password;
	public GameObject m_ForgetPasswordBtn;
	public GameObject m_BackBtn;

	public ButtonGroup m_Option;
	public ButtonGroup m_IxviRex;

	public GameObject m_LoadingMsg;
	public MessageUI m_MessageUI;

	public UIPanel m_LoadBarPanel;

	/// <summary>
	/// Two instances share this layout: m_Option holds the first page's buttons and m_IxviRex holds
	/// the account page's buttons, and RegisterListen wires both.
	/// </summary>
	[System.Serializable]
	public class ButtonGroup
	{
		public UIButton Login;
		public UIButton ContinueLogin;
		public UIButton FBLogin;
		public UIButton TwitterLogin;
		public UILabel TrialLabel;
	}

	void Awake()
	{
		Application.targetFrameRate = 24;

        // Other screens and Update reach the dialog through the static MessageUI.Instance, so it
        // is assigned here and hidden until MessageUI.Show.
        MessageUI.Instance = m_MessageUI;
		NGUITools.SetActive(m_MessageUI.gameObject, false);
		
		mUser_ID = PlayerPrefs.GetString(USER_ID, string.Empty);
		if(!string.IsNullOrEmpty(mUser_ID))
			m_id.text = mUser_ID;
		// The password is restored only when Option.IsSavePassword is set; otherwise the field
		// starts empty and a normal login needs it typed in.
		m_password.text = mUser_Password = Option.IsSavePassword ? PlayerPrefs.GetString(USER_PASSWORD, string.Empty) : string.Empty;
		m_password.defaultText = Localization2.instance.Get("dlg0402");
		m_password.isPassword = true;
		if(!string.IsNullOrEmpty(mUser_Password))
			m_password.label.password = true;

		NGUITools.SetActive(m_BackBtn.gameObject, false);

		NGUITools.SetActive(m_Alert, false);

		OnLocalize2();
		RegisterListen ();

		// The label is cached so UILoadingMsg can change its text without searching again.
		mLoadUILabel = m_LoadingMsg.GetComponentInChildren<UILabel>();
	}

	void Start()
	{
		m_LoadingMsg.SetActive(false);

		// On the first run there is no NEW_PLAYER key, so the disconnect check and the automatic
		// login are both skipped in favour of FirstCheckID.
		if (!PlayerPrefs.HasKey (NEW_PLAYER)) {
			StartCoroutine("FirstCheckID");
			return;
		}
		// 有斷線資訊
		if(MainGame.IsDisconnect)
			ShowDisconnect();
		else
			TryToLogin();
	}

	/// <summary>
	/// Update shows the disconnect dialog again whenever the flag is still set and no dialog is
	/// visible; OnContinueClickEvent clears the flag, which ends this.
	/// </summary>
	void Update()
	{
		// 有斷線資訊
		if(MainGame.IsDisconnect && !MessageUI.Instance.gameObject.activeSelf)
			ShowDisconnect();
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(m_Alert.activeSelf)
				NGUITools.SetActive(m_Alert, false);
			else
				ShowQuitMessage();
		}
	}

	void ShowDisconnect()
	{
		string title, message, buttonMsg;
		title = Localization2.instance.Get("dlg00991");
		message = Localization2.instance.Get("dlg00201");
		buttonMsg = Localization2.instance.Get("dlg0259");
		MessageUI.Show(title, message, buttonMsg);
		// OnContinueClickEvent removes itself from this event, so each dialog adds a single
		// subscription.
		MessageUI.Instance.ContinueClickEvent += OnContinueClickEvent;
	}

	void ShowQuitMessage()
	{
		string title, message, yesMsg, continuMsg;
		title = Localization2.instance.Get("dlgt24");
		message = Localization2.instance.Get("dlg0418");
		yesMsg = Localization2.instance.Get("dlg0001");
		continuMsg = Localization2.instance.Get("dlg0002");
		MessageUI.Show(title, message, yesMsg, continuMsg);
		// Choosing yes in the quit dialog closes the application.
		MessageUI.Instance.YesClickEvent += () => {
			Application.Quit();
		};
	}

	void OnContinueClickEvent()
	{
		MessageUI.Instance.ContinueClickEvent -= OnContinueClickEvent;
		MainGame.IsDisconnect = false;
		TryToLogin();
	}

	void TryToLogin()
	{
		// This tween group is used when no saved login applies; it becomes 1 when trial login is
		// disabled, because the first page's trial label and Login option are hidden.
		int defaultGroup = 0;

		// 試玩登入按鈕
		if(PlayerPrefs.GetInt(TRIAL_LOGIN_ENABLE, 1) == 0)
        {
			Ixvirex.Utility.SetActive(m_IxviRex.TrialLabel.transform.parent, false);
			Ixvirex.Utility.SetActive(m_Option.Login.transform.parent, false);
			defaultGroup = 1;
        }

		// 忘記密碼的狀況! 沒有 save password，
		if(PlayerPrefs.HasKey(LOGIN_TYPE) && Option.IsSavePassword)
		{
			// Automatic login runs only when a type is saved and passwords are saved too. The
			// v*Login handlers are called with null because they never read their GameObject
			// argument.
			int type = PlayerPrefs.GetInt(LOGIN_TYPE);
			switch(type)
			{
				case 0:
					vNormalLogin(null);
					break;
				case 1:
					vTrialLogin(null);
					break;
				case 2:
					vFBLogin(null);
					break;
				case 3:
					vTwitterLogin(null);
					break;
				default:
					ShowMenu(defaultGroup);
					break;
			}
		}
		else
        {
			Ixvirex.Utility.SetActive(m_LoadBarPanel, false);
			ShowMenu(defaultGroup);
        }
	}


	IEnumerator FirstCheckID()
	{
        string device_id = Platform.getUUID();
        string package_name = Platform.getAppBundleId();
        string app_version = Platform.getAppVersion();
        // The rand value comes from Random.Range(0, 10000), so it is 0 to 9999.
        string st = string.Format("http://www.game-portal.example/big/util/machine.php?machineid={0}&bundleID={1}&client_ver={2}&rand={3}", device_id, package_name, app_version, Random.Range(0, 10000));

       WWW www = new WWW(st);

       yield return www;
       if(www.isDone && www.error == null)
       {
           var data = www.text;
           JsonReader reader = new JsonReader(data);
           string[][] ary = reader.Deserialize(typeof(string[][])) as string[][];
           // The reply is read as a JSON array of string arrays. The first cell becomes the user
           // ID, the password is cleared, and tween group 1 is shown with the Back button. An
           // empty or unparsable reply falls back to a trial login.
           if(ary != null && ary.Length > 0)
           {
               m_id.text = mUser_ID = ary[0][0];
               m_password.text = mUser_Password = string.Empty;
               ShowMenu(1);
               NGUITools.SetActive(m_BackBtn.gameObject, true);
           }
           else
               vTrialLogin(null);
       }
	}

    void ShowMenu(int group)
    {
		Ixvirex.Utility.SetActive(m_LoadBarPanel, false);
        UITweener[] tweeners = m_LoginPanel.GetComponentsInChildren<UITweener>();
        int len = tweeners.Length;
        for(int i = 0; i < len; i++)
        {
            UITweener tweener = tweeners[i];
            // Every tweener under the login panel whose tweenGroup matches is played forward and
            // then Reset; tweeners in other groups are left as they are.
            if(tweener.tweenGroup == group)
            {
				tweener.Play(true);
				tweener.Reset();
            }
        }
    }

	void OnLocalize2()
	{
		// TrialID is saved in Socket_OnSessionStatus after a trial login succeeds. With no
		// TrialID, the first page's label is blank and the account page shows generic text.
		string trialID = PlayerPrefs.GetString("TrialID", string.Empty);
		if(string.IsNullOrEmpty(trialID))
        {
			m_Option.TrialLabel.text = string.Empty;
			m_IxviRex.TrialLabel.text = Localization2.instance.Get("dlg0259");
        }
		else
        {
			string str = string.Format(Localization2.instance.Get("dlg0400"), trialID);
			m_Option.TrialLabel.text = m_IxviRex.TrialLabel.text = str;
        }
	}

	void OnDestroy()
	{
		// These remove exactly the handlers that RegisterListen added, so Client.Instance stops
		// calling into this destroyed component.
		Client.Instance.OnLogin -= LoginHandler;
		Client.Instance.OnTrialLogin -= LoginHandler;
		Client.Instance.OnFacebookConnect -= LoginHandler;
		Client.Instance.OnTwitterConnect -= LoginHandler;
		Client.Instance.OnConnectInfo -= Socket_OnConnectInfo;
		Client.Instance.OnLobby501Connected-= Socket_OnLobby501Connected;
		Client.Instance.OnSessionStatus -= Socket_OnSessionStatus;
	}

	void RegisterListen()
	{
		// The first page's Login button only shows the Back button to change pages; the real
		// normal login is wired to m_IxviRex.Login.
		UIEventListener.Get(m_Option.Login.gameObject).onClick += vToIxviRexLoginPage;
		UIEventListener.Get(m_Option.ContinueLogin.gameObject).onClick += vTrialLogin;
		UIEventListener.Get(m_Option.FBLogin.gameObject).onClick += vFBLogin;
		UIEventListener.Get(m_Option.TwitterLogin.gameObject).onClick += vTwitterLogin;
		UIEventListener.Get(m_IxviRex.Login.gameObject).onClick += vNormalLogin;
		UIEventListener.Get(m_IxviRex.ContinueLogin.gameObject).onClick += vTrialLogin;
		UIEventListener.Get(m_IxviRex.FBLogin.gameObject).onClick += vFBLogin;
		UIEventListener.Get(m_IxviRex.TwitterLogin.gameObject).onClick += vTwitterLogin;
		UIEventListener.Get(m_BackBtn).onClick += vToOptionPage;
		UIEventListener.Get(m_AlertProblemBtn.gameObject).onClick += vOnPrblemClick;
		UIEventListener.Get(m_ForgetPasswordBtn).onClick += vOnPrblemClick;


		// All four login results go to LoginHandler, which relies on login_type to know which
		// method was used.
		Client.Instance.OnLogin += LoginHandler;
		Client.Instance.OnTrialLogin += LoginHandler;
		Client.Instance.OnFacebookConnect += LoginHandler;
		Client.Instance.OnTwitterConnect += LoginHandler;
		Client.Instance.OnConnectInfo += Socket_OnConnectInfo;
		Client.Instance.OnLobby501Connected += Socket_OnLobby501Connected;
		Client.Instance.OnSessionStatus += Socket_OnSessionStatus;
	}

	void Socket_OnConnectInfo (int result, params string[] messages)
	{
        Platform.removeGSNotificationId();
		// Result 1 continues the login, result 2 carries an update URL in messages[0], and any
		// other result is ignored.
		if(result == 1)
		{
			UILoadingMsg("dlg0414");
			switch(login_type)
			{
			case 0:
					if(string.IsNullOrEmpty(mUser_ID))
					{
						// -1 stops TryToLogin from repeating a normal login with empty credentials
						// on the next start.
						PlayerPrefs.SetInt(LOGIN_TYPE, -1);

						m_LoadingMsg.SetActive(false);
						NetworkManager.Instance.Disconnect();
						
						string title = Localization2.instance.Get("dlg04042");
						string msg = Localization2.instance.Get("dlg0401");
						string sure = Localization2.instance.Get("dlg0005");
						
						MessageUI.Show(title, msg, sure);
					}
					else if(string.IsNullOrEmpty(mUser_Password))
					{
						PlayerPrefs.SetInt(LOGIN_TYPE, -1);
						m_LoadingMsg.SetActive(false);
						NetworkManager.Instance.Disconnect();
						
						string title = Localization2.instance.Get("dlg04042");
						string msg = Localization2.instance.Get("dlg0402");
						string sure = Localization2.instance.Get("dlg0005");
						
						MessageUI.Show(title, msg, sure);
					}
					else
					{
						PlayerPrefs.SetString(USER_ID, mUser_ID);
						// The ID is always saved, but the password is saved only when
						// Option.IsSavePassword is set; otherwise an empty string overwrites it.
						PlayerPrefs.SetString(USER_PASSWORD, Option.IsSavePassword ? mUser_Password : string.Empty);

						NetworkManager.Instance.WriteSocket(Socket.CombineString("login", mUser_ID, mUser_Password, Platform.getDeviceType()));
					}
				break;
			case 1:
				NetworkManager.Instance.WriteSocket(Socket.CombineString("trial_login", Platform.getDeviceType()));
				break;
			case 2:
				NetworkManager.Instance.WriteSocket(Socket.CombineString("fb_connect", mUser_ID, Platform.getDeviceType()));
				break;
			case 3:
				NetworkManager.Instance.WriteSocket(Socket.CombineString("twitter_connect", mUser_ID, mUser_Password));
				break;
			}
		}
		else if(result == 2)
		{
			// ShowUpdateVersion locks the dialog, so the update prompt can't simply be dismissed.
			ShowUpdateVersion(messages[0].ToString());
		}
	}
	
	void Socket_OnLobby501Connected()
	{
        NetworkManager.Instance.WriteSocket("!EXTRA");
		// The sixth connect_info field is always sent as an empty string.
		string str = Socket.CombineString("connect_info",
		                                  Platform.getUUID(), Platform.getAppVersion(), Platform.getAppBundleId(), Platform.getDeviceType(),
		                    Platform.getPushNotificationId(), string.Empty, Platform.getEnc(), Platform.getSystemLanguage(), Platform.getDeviceDetail(), Platform.getGSNotificationId());
        NetworkManager.Instance.WriteSocket(str);
	}
	
	void Socket_OnSessionStatus (int result, params string[] messages)
	{
		// For a trial login the server nickname is stored as TrialID, which OnLocalize2 shows on
		// the next start.
		if(result == 1)//登入成功
		{
			UILoadingMsg("dlg0416");

            if (login_type == 1)
                PlayerPrefs.SetString("TrialID", Client.Instance.SessionInfo.Nickname);
            
			// The account is UTF-8 encoded and then Base64 encoded; for example "ab" becomes the
			// bytes 0x61 0x62 and then "YWI=". Any exception from Reward.SetupOfferWall is
			// swallowed, so loading the lobby still happens.
			byte[] str = System.Text.Encoding.UTF8.GetBytes (Client.Instance.SessionInfo.Account);
			
			try
			{
				Reward.SetupOfferWall (System.Convert.ToBase64String(str));
			}
			catch (System.Exception)
			{
			}

            // 如果在結算畫面登入時不能切換場景
            if (Application.loadedLevelName != "Result_complete")
                Application.LoadLevel("Lobby");
		}
		else if(result == 2)//需要完成新手教學
		{
			UILoadingMsg("dlg0417");
			// Result 2 marks the player as a newbie and calls
			// TutorialBase.Goooooooooo<TutorialLite>(false) instead of loading the lobby.
			MainGame.IsNewbie = true;
            TutorialBase.Goooooooooo<TutorialLite>(false);
		}
		else
		{
			// Any other session result returns to the first menu group, hides the load bar and
			// closes the dialog.
			ShowMenu(0);
			Ixvirex.Utility.SetActive(m_LoadBarPanel, false);
			MessageUI.Close();
		}
	}

	void LoginHandler(int result, string[] m)
	{
		// On success the type is saved so TryToLogin can repeat this method, and NEW_PLAYER is set
		// so FirstCheckID never runs again. The session_status reply then arrives in
		// Socket_OnSessionStatus.
		if(result == 1)
		{
			UILoadingMsg("dlg0415");
			Platform.logEvent("login_success");
			Funnel.Log(Funnel.Node.login_success);
			PlayerPrefs.SetInt(LOGIN_TYPE, login_type);
			PlayerPrefs.SetInt(NEW_PLAYER, 1);
			loginStatus = Login.Status.Start;
			
			NetworkManager.Instance.WriteSocket("session_status");
			NetworkManager.Instance.WriteSocket("lobby_announce_new");
			NetworkManager.Instance.WriteSocket("lobby_bigbanner");
		}
		else
		{
			NetworkManager.Instance.Disconnect();
			m_LoadingMsg.SetActive(false);
			
			// 不需要多國語系，服務器已經翻譯
			if(!string.IsNullOrEmpty(m[0]))
				m_AlertMsg.text = m[0];
			// If m[0] is empty the alert keeps its previous text. The alert is shown with its
			// tween, and the menu returns to group 0.
			NGUITools.SetActive(m_Alert, true);
			UITweener tweener = m_Alert.GetComponent<UITweener>();
			tweener.Play(true);
			
			MessageUI.Close();
			
			ShowMenu(0);
		}
	}
	
	void vToIxviRexLoginPage(GameObject go)
	{
		SoundEffectManager.ClickSound ();
        NGUITools.SetActive(m_BackBtn, true);
	}
	
	void vToOptionPage(GameObject go)
	{
        SoundEffectManager.ClickSound();
        NGUITools.SetActive(m_BackBtn, false);
	}
	
	void vNormalLogin(GameObject go)
	{
        SoundEffectManager.ClickSound();
		var ta_param = new Dictionary<string, string> ();
		ta_param.Add("login_status","Ixvirex");
		Platform.logEvent("login", ta_param);
        login_type = 0;
        // A normal login reads both fields at the moment of the click, so text typed after
        // FirstCheckID or Awake is used.
        mUser_ID = m_id.text;
        mUser_Password = m_password.text;
        StartLogin();
	}
	
	void vTrialLogin(GameObject go)
	{
        SoundEffectManager.ClickSound();
		var ta_param = new Dictionary<string, string> ();
		ta_param.Add("login_status","Guest");
		Platform.logEvent("login", ta_param);
        login_type = 1;
        StartLogin();
	}
	
	void vFBLogin(GameObject go)
	{
        SoundEffectManager.ClickSound();
		var ta_param = new Dictionary<string, string> ();
		ta_param.Add("login_status","FB");
		Platform.logEvent("login", ta_param);
        login_type = 2;
        // FB and Twitter logins don't connect here; StartLogin runs later from GetFBToken or
        // GetTwitterString.
        Platform.getFBButtonClick();
	}
	
	void vTwitterLogin(GameObject go)
	{
        SoundEffectManager.ClickSound();
		var ta_param = new Dictionary<string, string> ();
		ta_param.Add("login_status","Twitter");
		Platform.logEvent("login", ta_param);
        login_type = 3;
        Platform.getTwitterButtonClick();
	}

    void vOnPrblemClick(GameObject go)
    {
        SoundEffectManager.ClickSound();
		var ta_param = new Dictionary<string, string> ();
		ta_param.Add("login_status","Question");
		Platform.logEvent("login", ta_param);
        // Opens the forgot-password page in the platform web view, with the app version, bundle
        // id, device UUID and a random value from 0 to 9999.
        string str = string.Format("http://www.game-portal.example/mobile/?op=forgot&client_ver={0}&bundleid={1}&device_id={2}&rand={3}", Platform.getAppVersion(), Platform.getAppBundleId(), Platform.getUUID(), Random.Range(0, 10000));
		Platform.webViewLoadUrl(str);
    }
	
	void UILoadingMsg(string msg)
	{
		m_LoadingMsg.SetActive (true);
		// msg is a localisation key, not the text that is shown.
		mLoadUILabel.text = Localization2.instance.Get (msg);
	}
	
	public void GetFBToken(string token)
	{
		// An empty token is ignored, so no login starts.
		if(!string.IsNullOrEmpty(token))
		{
			mUser_ID = token;
			StartLogin();
		}
	}
	
	public void GetTwitterString(string twitter)
	{
		JsonReader reader = new JsonReader(twitter);
		object[] aa = reader.Deserialize(typeof(object[])) as object[];
		// The string must be a JSON array of at least two items. For example, ["a","b"] sets
		// mUser_ID to "a" and mUser_Password to "b". Anything shorter or unparsable logs out of
		// Twitter instead.
		if(aa != null && aa.Length > 1)
		{
			mUser_ID = Ixvirex.Utility.ConvertToString(aa[0], string.Empty);
			mUser_Password = Ixvirex.Utility.ConvertToString(aa[1], string.Empty);

            StartLogin();
		}
		else
            Platform.logoutTwitter();
	}
	
	void StartLogin()
	{
		UILoadingMsg("dlg0414");
        
		// The outcome doesn't return here; it arrives through the Client events registered in
		// RegisterListen.
		NetworkManager.Instance.Connect("http://www.tank-server.example/tank/server.inc.php");
	}
	
	void ShowUpdateVersion(string url)
	{
		string title = Localization2.instance.Get("dlg0043");
		string msg = Localization2.instance.Get("dlg0044");
		string sure = Localization2.instance.Get("dlg0042");
		
		MessageUI.Show(title, msg, sure);
		MessageUI.IsLock = true;
		// The lambda captures url, so the continue button opens the address that came with result
		// 2.
		MessageUI.Instance.ContinueClickEvent += delegate {
			Application.OpenURL(url);
		};
	}

	public static void RemoveTrialLogin()
    {
		// Setting the type to 0 also makes the next automatic login a normal login rather than a
		// trial one.
		PlayerPrefs.SetInt(TRIAL_LOGIN_ENABLE, 0);
		PlayerPrefs.SetInt(LOGIN_TYPE, 0);
    }

	public static void SaveIDPassword(string id, string password)
    {
		// Both values are written whatever the value of Option.IsSavePassword.
		PlayerPrefs.SetString(USER_ID, id);
		PlayerPrefs.SetString(USER_PASSWORD, password);
    }
}
