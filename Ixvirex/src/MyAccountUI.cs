/*
 * Shows the signed-in player's account page (ID, nickname, country name and flag, guest or member
 * status, stored email) and handles logging out, editing name and flag, opening registration,
 * toggling password saving and submitting a new email. Awake wires the button, panel and Client
 * callbacks and fills the labels from the session, and OnDestroy removes the same handlers.
 * Country names come from a CSV text asset parsed once into a dictionary keyed by flag code. For
 * email, ModifyEmail disables the textbox and sends set_user_data, and OnSetUserData re-enables
 * it. For regular accounts get_user_data is sent, and the OnGetUserData callback caches the
 * address in mEmail and copies it into the textbox.
 */
using System.Collections.Generic;
using Ixvirex.Networking;
using UnityEngine;

public class MyAccountUI : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the status label; SetTrialField picks GUEST for trial logins and
    /// CERTIFIED_MEMBER otherwise.
    /// </summary>
    private const string GUEST = "ply007";
    private const string CERTIFIED_MEMBER = "ply008";

    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private dfLabel m_UserIDLabel;
    [SerializeField]
    private dfLabel m_NicknameLabel;
    [SerializeField]
    private dfLabel m_CityLabel;
    [SerializeField]
    private dfLabel m_AccountStatusLabel;
    [SerializeField]
    private dfTextbox m_EmailTextbox;
    [SerializeField]
    private dfCheckbox m_SavePwCb;
    [SerializeField]
    private dfButton m_LogoutBtn;
    [SerializeField]
    private dfButton m_EditBtn;
    [SerializeField]
    private dfButton m_VerifyBtn;
    [SerializeField]
    private dfButton m_UpdateEmailBtn;
    [SerializeField]
    private dfSprite m_Flag;
    [SerializeField]
    private TextAsset m_NationTextAsset;
    /// <summary>
    /// Controls that ShowTrialField shows for regular accounts and hides for trial logins.
    /// </summary>
    [SerializeField]
    private dfControl[] m_ControlList;

    private bool IsTrialLogin
    {
        get
        {
            return Client.Instance.IsTrialLogin;
        }
    }

    /// <summary>
    /// Country records keyed by flag code; when codes repeat, InitNation keeps the first row.
    /// </summary>
    private Dictionary<string, NationInfo> mNationDict = new Dictionary<string, NationInfo>();
    /// <summary>
    /// Last email received from or accepted by the server; ModifyEmail compares against it and
    /// UpdateEmail writes it back into the textbox.
    /// </summary>
    private string mEmail = string.Empty;
    
    private void Awake()
    {
        // Two OnVisibleChanged overloads exist; the event's delegate type decides which one is
        // bound here and removed in OnDestroy.
        m_SelfPanel.IsVisibleChanged += OnVisibleChanged;
        m_LogoutBtn.Click += OnLogout;
        m_EditBtn.Click += OnOpenNationEditPage;
        m_VerifyBtn.Click += OnOpenVerifyPage;
        m_UpdateEmailBtn.Click += OnUpdateEmailClick;
        m_SavePwCb.CheckChanged += OnSavePwChanged;

        Client.Instance.OnGetUserData += OnGetUserData;
        Client.Instance.OnSetUserData += OnSetUserData;
        Client.Instance.OnTrialToRegular += TrialToRegularHandler;
        Client.Instance.OnUpdateNameAndFlag += OnUpdateNameAndFlag;
        // InitNation must run before InitConfig, because InitConfig calls SetNation, which reads
        // mNationDict; with an empty dictionary the city label would show "---".
        InitNation();
        InitConfig();
    }

    private void OnDestroy()
    {
        m_SelfPanel.IsVisibleChanged -= OnVisibleChanged;
        m_LogoutBtn.Click -= OnLogout;
        m_EditBtn.Click -= OnOpenNationEditPage;
        m_VerifyBtn.Click -= OnOpenVerifyPage;
        m_UpdateEmailBtn.Click -= OnUpdateEmailClick;
        m_SavePwCb.CheckChanged -= OnSavePwChanged;
        
        Client.Instance.OnGetUserData -= OnGetUserData;
        Client.Instance.OnSetUserData -= OnSetUserData;
        Client.Instance.OnTrialToRegular -= TrialToRegularHandler;
        Client.Instance.OnUpdateNameAndFlag -= OnUpdateNameAndFlag;
    }

    private void OnCountryChange(string country)
    {
        SetNation(country);
    }

    private void OnVisibleChanged(bool value)
    {
        if (value)
            UpdateEmail();
    }

    private void OnLogout(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        Logout();
    }

    private void OnUpdateEmailClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        ModifyEmail(m_EmailTextbox.Text);
    }

    private void OnOpenNationEditPage(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        dfCreateProfileUI.InitialChangeNameFlag(Lobby2.Instance.Panels.UserInteractivePanel);
    }

    private void OnNationSelect(string nation)
    {
        PersonalInfoUI.Open(true);
    }

    private void OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
    {
        if (!success)
            return;
        
        m_NicknameLabel.Text = nickName;
        SetNation(flag);
    }

    private void OnVisibleChanged(dfControl control, bool value)
    {
        if (value)
            UpdateEmail();
    }

    private void OnOpenVerifyPage(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        PersonalInfoUI.Close();
        if(Lobby2.Instance != null)
        {
            Ixvirex.Tank.UI.V3.RegisterUI.OpenUI();
        }
    }

    private void OnSavePwChanged(dfControl control, bool value)
    {
        Option.IsSavePassword = value;
    }

    private void InitNation()
    {
        var countryList = NationCsvParser.Parse(m_NationTextAsset.bytes);
        mNationDict.Clear();

        // With rows for flags "AB", "CD", "AB", the dictionary ends with two entries, and the
        // second "AB" row is skipped.
        foreach (var info in countryList)
        {
            var key = info.Flag;

            if (mNationDict.ContainsKey(key))
                continue;
            
            mNationDict.Add(key, info);
        }
    }

    private void InitConfig()
    {
        var info = Client.Instance.SessionInfo;
        
        m_SavePwCb.IsChecked = Option.IsSavePassword;

        // A session level of 0 is treated as no session data, so only the save-password checkbox
        // is set and no get_user_data request is sent.
        if (info.Level == 0)
            return;
        m_UserIDLabel.Text = info.Account;
        m_NicknameLabel.Text = info.Nickname;
        SetNation(info.Country);
        SetTrialField();
    }

    private void SetNation(string country)
    {
        NationInfo nationData = null;
        
        // An unknown or unlisted code shows "---" as the city, but the flag is still set from the
        // raw code.
        if (mNationDict.TryGetValue(country, out nationData))
            m_CityLabel.Text = nationData.Name;
        else
            m_CityLabel.Text = "---";
        FlagTools.SetFlag(m_Flag, country);
    }
    
    private void TrialToRegularHandler(bool success, string msg, string account, string status)
    {
        if (success)
        {
            // The client is marked non-trial before SetTrialField so the status, controls and
            // verify button switch to the regular layout and get_user_data is sent.
            Client.Instance.IsTrialLogin = false;
            
            m_UserIDLabel.Text = account;
            SetTrialField();
            if(Ixvirex.Tank.UI.V3.RegisterUI.Instance != null)
            {
                // If the registration UI still exists, its email is fed through OnGetUserData so
                // the textbox is filled at once.
                OnGetUserData(Ixvirex.Tank.UI.V3.RegisterUI.Instance.EMail);
            }
        }
    }

    private void SetTrialField()
    {
        var isTrial = IsTrialLogin;
        var isRegular = !isTrial;
        var trialText = isTrial ? GUEST : CERTIFIED_MEMBER;
        m_AccountStatusLabel.Text = dfGuiTools.GetLang(trialText);
        
        // Only regular accounts request user data, so a trial login never fills the email from the
        // server.
        if (isRegular)
            NetworkManager.Instance.WriteSocket("get_user_data");

        ShowTrialField(isRegular);
        m_VerifyBtn.IsVisible = isTrial;
    }

    private void ShowTrialField(bool isVisible)
    {
        foreach (var control in m_ControlList)
        {
            control.IsVisible = isVisible;
        }
    }

    /// <summary>
    /// Only shows the lobby's logout dialog; nothing is torn down here.
    /// </summary>
    private static void Logout()
    {
        Lobby2.Instance.LogoutDialog.Show(true);
    }

	private void ModifyEmail(string email)
	{
		// An exact match, including both being empty, shows the inf061 message and sends nothing.
		if (mEmail == email)
		{
            LobbyAlert.AddMessage(dfGuiTools.GetLang("inf061"));
			return;
		}
		
		// The textbox stays disabled until OnSetUserData re-enables it. Only the last argument
		// carries data; every earlier slot is null.
		m_EmailTextbox.Disable();
		NetworkManager.Instance.WriteSocket(
			Socket.CombineString("set_user_data", null, null, null, null, null, null, null, email)
			);
	}

    private void OnGetUserData(string email)
    {
        mEmail = email;
        UpdateEmail();
    }

	private void OnSetUserData(bool success, string errMsg)
	{
		// The textbox text becomes the cached email. The alert shows inf058 on success; otherwise
		// errMsg itself is used as the localization key.
		mEmail = m_EmailTextbox.Text;
		m_EmailTextbox.Enable();
		LobbyAlert.AddMessage(dfGuiTools.GetLang(success ? "inf058" : errMsg));
	}

    private void UpdateEmail()
    {
        // Overwrites any unsent edit in the textbox with the cached value, both when the panel is
        // shown and when user data arrives.
        m_EmailTextbox.Text = mEmail;
    }
}
