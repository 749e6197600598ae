/*
 * Lets a trial account register as a regular one. The panel collects id, password, e-mail, gender
 * and birth date, checks them locally, and sends a trial_to_regular command over the socket.
 * OpenUI adds the prefab under the lobby's top UI layer on first use and opens it through
 * UIPanelManager, which calls OpenPopUI to reset the fields and show the canvas. The server's
 * reply arrives as Client.OnTrialToRegular, and the handler either saves the login and raises
 * OnSuccess or shows the server message. The birth date can also come from a native date picker
 * whose result arrives through the Socket object's ClientObserver.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class RegisterUI : MonoBehaviour, IPopPanel
    {
        #region Const

        /// <summary>
        /// Sprite names swapped onto input backgrounds to mark a field valid or invalid.
        /// </summary>
        private const string WHITE_BACKGROUND = "textarea";

        private const string RED_BACKGROUND = "textarea_error";

        #endregion

        #region Instance

        private static RegisterUI mInstance = null;

        public static RegisterUI Instance {
            get
            {
                return mInstance;
            }
        }

        #endregion

        #region MonoBehaviour functions

        private void Awake()
        {
            // OpenUI depends on this assignment happening while the prefab is being added.
            mInstance = this;
            Client.Instance.OnTrialToRegular += TrialToRegularHandler;
            m_SignUpBtn.onClick.AddListener(OnSignUpBtnClick);
            m_AgreementBtn.onClick.AddListener(OnAgreementBtnClick);
        }

        private void OnDestroy()
        {
            mInstance = null;
            Client.Instance.OnTrialToRegular -= TrialToRegularHandler;
            m_SignUpBtn.onClick.RemoveListener(OnSignUpBtnClick);
            m_AgreementBtn.onClick.RemoveListener(OnAgreementBtnClick);
            // The date observer is subscribed only when a Socket existed at Start, so it may be
            // null here.
            if (mDateTimeCallback != null) {
                mDateTimeCallback.OnDatePickerChanged -= DatePickerChangedHandler;
            }
        }

        #endregion

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private UnityEngine.UI.GraphicRaycaster m_Graphic;

        [SerializeField]
        private Text m_DriverText;

        [SerializeField]
        private Text m_PasswordError;

        [SerializeField]
        private Text m_ConfirmError;

        [SerializeField]
        private Text m_eMailError;

        [SerializeField]
        private Text m_DateError;

        [SerializeField]
        private InputField m_IxvirexId;

        [SerializeField]
        private InputField m_Password;

        [SerializeField]
        private InputField m_ConfirmPassword;

        [SerializeField]
        private InputField m_eMail;

        [SerializeField]
        private InputField m_Year;

        [SerializeField]
        private InputField m_Month;

        [SerializeField]
        private InputField m_Day;

        [SerializeField]
        private Button m_CheckIdBtn;

        [SerializeField]
        private Button m_AgreementBtn;

        [SerializeField]
        private Button m_SignUpBtn;

        [SerializeField]
        private Toggle m_Male;

        [SerializeField]
        private Toggle m_Female;

        [SerializeField]
        private Image m_DatePanel;

        private ClientObserver mDateTimeCallback;

        /// <summary>Raised with the new account's e-mail once the server accepts the upgrade.</summary>
        public event Action<string> OnSuccess;

        public string EMail { get { return m_eMail.text; } }

        /// <summary>A free user id the server suggested; it fills the id field.</summary>
        public string RandomUserID { set { m_IxvirexId.text = value; } }

        private void Start()
        {
            m_DatePanel.enabled = true;
            // Tapping the date panel opens the native picker, preset to the typed date or to 1 Jan
            // 1970 when the fields don't parse, passed as Unix time.
            EventTriggerListener.Get(m_DatePanel.gameObject).onClick += (go, e) => {
                SoundMgr.ClickSound();
                DateTime time;
                if (!DateTime.TryParse(string.Format("{0}/{1}/{2}", m_Year.text, m_Month.text, m_Day.text), out time)) {
                    time = new DateTime(1970, 1, 1);
                }
                Platform.showDatePickerDialog(Utility.GetUnixTime(time));
            };
            // Without a Socket object no picker result can arrive, so the date has to be typed.
            if (Socket.SocketExists) {
                mDateTimeCallback = GameObject.Find("Socket").GetComponent<ClientObserver>();
                mDateTimeCallback.OnDatePickerChanged += DatePickerChangedHandler;
            }
        }

        private void Initial()
        {
            m_PasswordError.enabled = false;
            m_ConfirmError.enabled = false;
            m_eMailError.enabled = false;
            m_DateError.enabled = false;
            var id = Client.Instance.SessionInfo.Account;
            // The account is cut at its first '@', so "abc@an" shows as "abc". The platform suffix
            // is added back on sign-up.
            if (id.Contains("@")) {
                id = id.Substring(0, id.IndexOf("@"));
            }
            m_IxvirexId.text = id;
            m_Password.text = string.Empty;
            m_ConfirmPassword.text = string.Empty;
            m_eMail.text = string.Empty;
            m_Year.text = string.Empty;
            m_Month.text = string.Empty;
            m_Day.text = string.Empty;
            m_DriverText.text = GetPlatformName();
            UGUISpriteTool.ChangerSprite(m_IxvirexId.image, WHITE_BACKGROUND);
            UGUISpriteTool.ChangerSprite(m_Password.image, WHITE_BACKGROUND);
            UGUISpriteTool.ChangerSprite(m_ConfirmPassword.image, WHITE_BACKGROUND);
            UGUISpriteTool.ChangerSprite(m_eMail.image, WHITE_BACKGROUND);
            // Re-enables sign-up in case an earlier attempt left it disabled.
            Utility.SetActive(m_SignUpBtn, true);
            m_Male.isOn = true;
            m_Female.isOn = false;
        }

        private static void CreateInstance()
        {
            var asset = Resources.Load("Prefab/Lobby3/RegisterUI/RegisterUI", typeof(GameObject)) as GameObject;
            // Returns without adding anything if the prefab or the lobby's UITop is missing.
            // OpenUI then finds mInstance still null and opens nothing.
            if (asset == null) {
                return;
            }
            var parent = MonoSingleton<Lobby>.Instance.UITop;
            if (parent != null) {
                uGUITools.AddPrefab(parent, asset);
            }
        }

        // 規範UI開啟
        public UIEnum.UI UID {
            get
            {
                return UIEnum.UI.REGISTER;
            }
        }

        // 開啟UI
        public static void OpenUI()
        {
            if (mInstance == null) {
                CreateInstance();
            }
            if (mInstance != null) {
                UIPanelManager.Open(Instance, false);
            }
        }

        //關閉UI
        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Each open resets every field and error marker.
            Initial();
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        private void OnSignUpBtnClick()
        {
            SoundMgr.ClickSound();
            DateTime dt;
            // Invalid input leaves the panel as it is, with the failing fields marked by
            // CheckInput.
            if (!CheckInput(out dt)) {
                return;
            }
            var sex = m_Male.isOn ? "m" : "f";
            // Adds "@ap" on iPhone and "@an" otherwise, so the id "abc" is sent as "abc@an" on
            // Android.
            var id = m_IxvirexId.text + GetPlatformName();
            ProcessUI.OpenUI("Wait...");
            // The button stays disabled until TrialToRegularHandler runs, and a failure re-enables
            // it.
            Utility.SetActive(m_SignUpBtn, false);
            Networking.NetworkManager.Instance.WriteSocket(string.Format("trial_to_regular [\"{0}\",\"{1}\",\"{2}\",\"{3}\",{4},{5},{6}]",
                EscapeValue(id), EscapeValue(m_Password.text), sex, EscapeValue(m_eMail.text), dt.Year, dt.Month, dt.Day));
        }

        private static string EscapeValue(string value)
        {
            // Null and empty strings pass through unchanged.
            if (string.IsNullOrEmpty(value)) {
                return value;
            }
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes aren't doubled again. The input a"b\ becomes a\"b\\.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private void OnAgreementBtnClick()
        {
            SoundMgr.ClickSound();
            var url = "http://www.publisher.example/mobile/rule/user.php?bundleID={0}&appid={0}&client_ver={1}&os={2}&device={3}&lang={4}&rand={5}";
            // Any platform other than Android is reported as iOS.
            var os = Application.platform == RuntimePlatform.Android ? "Android" : "iOS";
            // The last query value is a random number from 0 to 1000, so each request address
            // differs.
            url = string.Format(url, Platform.getAppBundleId(), Platform.getAppVersion(), os, Platform.getDeviceType(), Platform.getSystemLanguage(), UnityEngine.Random.value * 1000f);
            Platform.webViewLoadUrl(url);
        }

        private bool CheckInput(out DateTime dt)
        {
            // Every check runs and sets its own marker before the combined result, so all bad
            // fields show at once. The id must be 3 to 14 characters without its suffix, and its
            // check only recolors the background.
            var isUsernameMatch = m_IxvirexId.text.Length >= 3 && m_IxvirexId.text.Length <= 14;
            UGUISpriteTool.ChangerSprite(m_IxvirexId.image, isUsernameMatch ? WHITE_BACKGROUND : RED_BACKGROUND);
            // The password needs 8 or more characters, and the confirm field must match it
            // exactly.
            var isPasswordMatch = !string.IsNullOrEmpty(m_Password.text) && m_Password.text.Length >= 8;
            UGUISpriteTool.ChangerSprite(m_Password.image, isPasswordMatch ? WHITE_BACKGROUND : RED_BACKGROUND);
            m_PasswordError.enabled = !isPasswordMatch;
            var isPasswordSame = !string.IsNullOrEmpty(m_ConfirmPassword.text) && m_Password.text == m_ConfirmPassword.text;
            UGUISpriteTool.ChangerSprite(m_ConfirmPassword.image, isPasswordSame ? WHITE_BACKGROUND : RED_BACKGROUND);
            m_ConfirmError.enabled = !isPasswordSame;
            // Any text containing '@' passes as an e-mail.
            var isMailMatch = !string.IsNullOrEmpty(m_eMail.text) && m_eMail.text.Contains("@");
            UGUISpriteTool.ChangerSprite(m_eMail.image, isMailMatch ? WHITE_BACKGROUND : RED_BACKGROUND);
            m_eMailError.enabled = !isMailMatch;
            // The fields are joined as year/month/day and parsed with the current culture.
            // "2001/2/29" fails because that day doesn't exist.
            var isDate = DateTime.TryParse(string.Format("{0}/{1}/{2}", m_Year.text, m_Month.text, m_Day.text), out dt);
            m_DateError.enabled = !isDate;
            return isUsernameMatch && isPasswordMatch && isPasswordSame && isMailMatch && isDate;
        }

        private void DatePickerChangedHandler(DateTime dt)
        {
            // Picker values replace the fields as plain numbers, so May shows as 5.
            m_Year.text = dt.Year.ToString();
            m_Month.text = dt.Month.ToString();
            m_Day.text = dt.Day.ToString();
        }

        private string GetPlatformName()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return "@ap";
            }
            return "@an";
        }

        private void TrialToRegularHandler(bool success, string msg, string account, string status)
        {
            // The wait dialog opened at sign-up closes on either result.
            ProcessUI.CloseUI();
            if (success) {
                // On success the handler refreshes the session, closes the panel, drops the stored
                // trial login and saves the suffixed id. The password is saved only when the
                // save-password option is on, and an empty string is saved otherwise.
                Networking.NetworkManager.Instance.WriteSocket("session_status");
                CloseUI();
                Login.RemoveTrialLogin();
                Login.SaveIDPassword(m_IxvirexId.text + GetPlatformName(), Option.IsSavePassword ? m_Password.text : string.Empty);
                if (OnSuccess != null) {
                    OnSuccess(m_eMail.text);
                }
            }
            else {
                Utility.SetActive(m_SignUpBtn, true);
                // On failure the server's message is shown and the user can try again.
                LobbyAlertUI.AddMessage(msg);
            }
        }
    }
}
