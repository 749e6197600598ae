/*
 * Runs the account page of the options screen. In Awake it fills labels, checkboxes and buttons
 * from the client session and saved options. In Start it hooks server callbacks and, for non-trial
 * users, asks the socket for user data so the e-mail field can be filled. Button and checkbox
 * listeners are attached one frame later, and each one writes a socket command, changes an option
 * or opens another UI. Refresh is the shared repaint path and runs again after a trial account
 * becomes regular and when the purchase screen hides.
 */
using Ixvirex;
using Ixvirex.Networking;
using UnityEngine;
using System.Collections;

public class OptionAccount : MonoBehaviour
{
    /// <summary>
    /// These four constants are localization keys, looked up through Localization2 to build the
    /// account status label.
    /// </summary>
    const string GUEST = "dlg02401";
    const string CERTIFIED_MEMBER = "dlg02402";
    const string VIP_EXPIRE_1 = "dlg02403";
    const string VIP_EXPIRE_2 = "dlg02404";
    public UILabel m_UserID;
    public UICheckbox m_SavePWD;
    public UISprite m_UserPic;
    public UIButton m_LogoutBtn;
    public UILabel m_UserNumber;
    public UILabel m_NickName;
    public GameObject m_eMailGO;
    public UIInput m_eMail;
    public UIButton m_UpdateEmailBtn;
    public UILabel m_AccountStatus;
    public UIButton m_VerifyBtn;
    public UIButton m_UpgradeBtn;
    public Ixvirex.Tank.UI.V3.RegisterUI m_TrialToRegularUI;
    public UILabel m_InviteCode;
    public UILabel m_InviteTimes;
    public UIInput m_InputInvite;
    public UIButton m_InviteBtn;
    public UILabel m_InviteTitle;
    public UILabel m_ClaimedLabel;

    public UICheckbox m_Notification;

	void Awake()
	{
		// Running Refresh in Awake shows session values before Start hooks any events.
		Refresh();
	}

    void Start()
    {
        Funnel.Log(Funnel.Node.profile);
        StartCoroutine(WaitNextFrameToRegisterListne());
        Client.Instance.OnGetUserData += GetUserDataHandler;
        Client.Instance.OnSetUserData += SetUserDataHandler;
        m_TrialToRegularUI.OnSuccess += TrialToRegularSuccessHandler;
        // Trial sessions skip this request because Refresh hides their e-mail row anyway.
        if (!Client.Instance.IsTrialLogin) NetworkManager.Instance.WriteSocket("get_user_data");
    }

    IEnumerator WaitNextFrameToRegisterListne()
    {
        yield return new WaitForEndOfFrame();

        RegisterListen();
    }

    private void RegisterListen()
    {
        UIEventListener.Get(m_InviteBtn.gameObject).onClick += OnInviteCodeClaim;
        UIEventListener.Get(m_LogoutBtn.gameObject).onClick += OnLogout;
        UIEventListener.Get(m_VerifyBtn.gameObject).onClick += OnVerifyClick;
        UIEventListener.Get(m_UpgradeBtn.gameObject).onClick += OnUpgradeClick;
        UIEventListener.Get(m_UpdateEmailBtn.gameObject).onClick += OnUpdateEmailClick;
        // These handlers are assigned after Refresh has already set isChecked, so loading the
        // saved state calls neither handler and sends no socket command; plain assignment also
        // replaces any earlier handler.
        m_SavePWD.onStateChange = PWD_Change;
        m_Notification.onStateChange = NotifitionChange;
    }

    void PWD_Change(bool state)
    {        
        Option.IsSavePassword = state;

        SoundEffectManager.ClickSound();
    }

    void NotifitionChange(bool state)
    {
        SoundEffectManager.ClickSound();

        Option.IsNotification = state;
        // The state goes as a single string argument, so enabling sends allow_notification ["1"].
        NetworkManager.Instance.WriteSocket(string.Format("allow_notification [\"{0}\"]", state ? "1" : "0"));
    }

    void OnDestroy()
    {
        // Client is shared across the whole session, so a destroyed page must leave its events.
        Client.Instance.OnGetUserData -= GetUserDataHandler;
        Client.Instance.OnSetUserData -= SetUserDataHandler;
    }

    void Instance_OnSuccessInviteReceive(int state, string msg)
    {
        ClaimState(true);
    }

    void Refresh()
    {
        m_UserID.text = Client.Instance.SessionInfo.Account;
        m_SavePWD.isChecked = Option.IsSavePassword;
        m_Notification.isChecked = Option.IsNotification;

        m_UserNumber.text = Client.Instance.SessionInfo.MUID;
        m_NickName.text = Client.Instance.SessionInfo.Nickname;

        bool triallogin = Client.Instance.IsTrialLogin;
        Utility.SetActive(m_VerifyBtn, triallogin);
        // Upgrade starts hidden and is shown only for a regular account whose VIP expiry is not in
        // the future.
        Utility.SetActive(m_UpgradeBtn, false);

        if (triallogin)
        {
            //. Trial
            m_AccountStatus.text = Localization2.instance.Get(GUEST);

            StartCoroutine(RequestNewUserID());
        }
        else
        {
            // The expiry is converted to local time before it is compared with DateTime.Now and
            // formatted as yyyy/MM/dd into {0} of the two joined localized strings.
            System.DateTime vipExpireTime = Utility.GetDateTime(Client.Instance.SessionInfo.VipExpire).ToLocalTime();
            if (vipExpireTime > System.DateTime.Now)
            {
                m_AccountStatus.text = 
                    string.Format(Localization2.instance.Get(VIP_EXPIRE_1) + Localization2.instance.Get(VIP_EXPIRE_2), vipExpireTime.ToString("yyyy/MM/dd"));
            }
            else
            {
                m_AccountStatus.text = Localization2.instance.Get(CERTIFIED_MEMBER);
                Utility.SetActive(m_UpgradeBtn, true);
            }

        }

        m_eMailGO.SetActive(!triallogin);
        // Repositioning the parent grid closes the gap left when the e-mail row is hidden.
        NGUITools.FindInParents<UIGrid>(m_eMailGO).Reposition();

		// Only "A01" selects the man sprite; any other value, null included, selects the woman
		// sprite.
		m_UserPic.spriteName = Client.Instance.SessionInfo.PicUri == "A01" ? "tutorial_profile_man" : "tutorial_profile_woman";

        m_InviteCode.text = Client.Instance.SessionInfo.InviteCode;
        m_InviteTimes.text = string.Format(Localization2.instance.Get("dlg0242"), Client.Instance.SessionInfo.InviteTimes);

        ClaimState(Client.Instance.SessionInfo.IsInvite);
    }

    /// <summary>
    /// True means the invite is already claimed, so the input, button and title are hidden and the
    /// claimed label is shown; false does the reverse.
    /// </summary>
    void ClaimState(bool state)
    {
        m_InputInvite.gameObject.SetActive(!state);
        m_InputInvite.maxChars = 8;
        m_InviteBtn.gameObject.SetActive(!state);
        m_InviteTitle.enabled = !state;
        m_ClaimedLabel.enabled = state;
    }

    void OnInviteCodeClaim(GameObject go)
    {
        Funnel.Log(Funnel.Node.invite_btn);

        SoundEffectManager.ClickSound();

        // The handler is added on each click and removes itself when the first reply arrives.
        Client.Instance.OnInviteReceive += Instance_OnInviteReceive;
        NetworkManager.Instance.WriteSocket("input_invite_code [\"" + EscapeArgument(m_InputInvite.text) + "\"]");
    }

    /// <summary>
    /// Backslashes are doubled first so that the backslashes added before quotes are not doubled
    /// again; a"b\ becomes a\"b\\, and null stays null.
    /// </summary>
    static string EscapeArgument(string value)
    {
        return value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    void Instance_OnInviteReceive(int result, params string[] messages)                                   
    {
        Client.Instance.OnInviteReceive -= Instance_OnInviteReceive;
        // Only result 1 marks the code as claimed; any other result leaves the input open for
        // another try.
        ClaimState(result == 1);
    }

    void OnLogout(GameObject go)
    {
        SoundEffectManager.ClickSound();
        NetworkManager.Instance.WriteSocket("logout");
        // A loginType of -1 is saved before the Load scene is opened.
        PlayerPrefs.SetInt("loginType", -1);
        Application.LoadLevel("Load");
    }

    void OnVerifyClick(GameObject go)
    {
        SoundEffectManager.ClickSound();

        Utility.SetActive(m_TrialToRegularUI, true);
    }

    void OnUpgradeClick(GameObject go)
    {
        SoundEffectManager.ClickSound();

        MonoSingleton<LobbyRoot>.Instance.OpenIAP(string.Empty, 1);

        if (MonoSingleton<IAP_UI>.Instance != null &&
            MonoSingleton<LobbyRoot>.Instance != null)
        {
            // When the purchase screen hides, the options UI reopens and Refresh redraws the VIP
            // status.
            MonoSingleton<IAP_UI>.Instance.OnHide += MonoSingleton<LobbyRoot>.Instance.OpenOptionUI;
            MonoSingleton<IAP_UI>.Instance.OnHide += Refresh;
        }
    }

    void OnUpdateEmailClick(GameObject go)
    {
        SoundEffectManager.ClickSound();

        // The e-mail is the eighth value after the command name, and the slots before it are null.
        NetworkManager.Instance.WriteSocket(Socket.CombineString("set_user_data", null, null, null, null, null, null, null, m_eMail.text));
    }

    void GetUserDataHandler(string email)
    {
        m_eMail.text = email;
    }

    void SetUserDataHandler(bool success, string error)
    {
        // Success shows a fixed message key, while failure uses the server's error string as the
        // localization key.
        MessageUI.Show(string.Empty, Localization2.instance.Get(success ? "dlg0522" : error), Localization2.instance.Get("dlg0001"));
    }

    void TrialToRegularSuccessHandler(string email)
    {
        m_eMail.text = email;
        // Clearing the flag before Refresh sends it down the regular-account path, which shows the
        // e-mail row and hides the verify button.
        Client.Instance.IsTrialLogin = false;
        Refresh();
    }

    void OnLocalize2()
    {
        // Rebuilds the invite-count label from the current localized format string, the same way
        // Refresh does.
        m_InviteTimes.text = string.Format(Localization2.instance.Get("dlg0242"), Client.Instance.SessionInfo.InviteTimes);
    }

    private IEnumerator RequestNewUserID()
    {
		// The site value is "ap" on iPhone and "an" on every other platform.
		string site = Application.platform == RuntimePlatform.IPhonePlayer ? "ap" : "an";
        WWW request = new WWW("http://www.gamestudio.example/big/util/new_userid.php?site=" + site);
        yield return request;

        if (request.error == null)
        {
            string id = request.text;
            // Only the text before the first '@' is kept, so "user123@host" becomes "user123"; a
            // failed request leaves RandomUserID unchanged.
            if (id.Contains("@"))
                id = id.Substring(0, id.IndexOf("@"));

            m_TrialToRegularUI.RandomUserID = id;
        }
    }
}
