/*
 * Awake wires every button to a handler, and OnDestroy removes the same handlers. The sign-in
 * buttons hide the current page with a reversed fade and then hand off to the Login singleton,
 * always passing null. ShowLoginPanel has two modes: with isFirst it fades in the requested page,
 * and without it the shared slide tween switches pages. mCurrentMenu records the page shown so
 * that repeated switches can be ignored. The forgot-password button logs an analytics event and
 * opens a web view.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Sign-in panel with two pages, guest and Ixvirex account. One tween moves between them:
    /// forward shows the Ixvirex page and reverse returns to the guest page.
    /// </summary>
    public class LoginPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform m_OtherAccountPanel;
        [SerializeField] private Button m_TrialLoginBtn;
        [SerializeField] private Button m_FacebookBtn;
        [SerializeField] private Button m_TwitterBtn;
        [SerializeField] private Button m_SwitchToIxvirexBtn;
        [SerializeField] private Button m_BackBtn;
        [SerializeField] private Button m_LoginBtn;
        [SerializeField] private Button m_ForgetPasswordBtn;
        [SerializeField] private Text m_LoginAsLabel;
        [SerializeField] private InputField m_IdInputField;
        [SerializeField] private InputField m_PasswordInputField;

        [SerializeField] private TweenVector2Property m_IxvirexFadeIn;
        [SerializeField] private TweenComponentGroup m_GuestFadeIn;
        [SerializeField] private TweenComponentGroup m_LoginPanelTween;

        /// <summary>
        /// Page last shown by ShowLoginPanel. CloseLoginPanel does not change it, so it still names
        /// the closed page.
        /// </summary>
        private Login.LoginMenu mCurrentMenu;

        /// <summary>
        /// Id and Password read and write the input fields directly; no separate copy is kept.
        /// </summary>
        public string Id
        {
            get { return m_IdInputField.text; }
            set { m_IdInputField.text = value; }
        }

        public string Password
        {
            get { return m_PasswordInputField.text; }
            set { m_PasswordInputField.text = value; }
        }

        private void Awake()
        {
            m_TrialLoginBtn.onClick.AddListener(OnTrialLoginBtnClick);
            m_FacebookBtn.onClick.AddListener(OnFackbookBtnClick);
            m_TwitterBtn.onClick.AddListener(OnTwitterBtnClick);
            m_SwitchToIxvirexBtn.onClick.AddListener(OnSwitchToIxvirexBtnClick);
            m_BackBtn.onClick.AddListener(OnBackBtnClick);
            m_LoginBtn.onClick.AddListener(OnLoginBtnClick);
            m_ForgetPasswordBtn.onClick.AddListener(OnForgetPasswordBtnClick);
        }

        private void OnDestroy()
        {
            m_TrialLoginBtn.onClick.RemoveListener(OnTrialLoginBtnClick);
            m_FacebookBtn.onClick.RemoveListener(OnFackbookBtnClick);
            m_TwitterBtn.onClick.RemoveListener(OnTwitterBtnClick);
            m_SwitchToIxvirexBtn.onClick.RemoveListener(OnSwitchToIxvirexBtnClick);
            m_BackBtn.onClick.RemoveListener(OnBackBtnClick);
            m_LoginBtn.onClick.RemoveListener(OnLoginBtnClick);
            m_ForgetPasswordBtn.onClick.RemoveListener(OnForgetPasswordBtnClick);
        }

        public void SetLoginAsLabel(string text)
        {
            m_LoginAsLabel.text = text;
        }

        public void HideTrialLoginUI()
        {
            // Removes the trial login button and moves the other-account panel to its anchored
            // origin, which fills the space the button used.
            m_TrialLoginBtn.SetActive(false);
            m_OtherAccountPanel.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// 一開始開啟 Login Panel，或是從 Guest 頁面切到 Ixvirex 頁面
        /// </summary>
        public void ShowLoginPanel(Login.LoginMenu menu, bool isFirst = true)
        {
            // First opening: fade the requested page in forward and record it as current.
            if (isFirst)
            {
                if (menu == Login.LoginMenu.Guest)
                {
                    m_GuestFadeIn.PlayDirection = TweenDirection.Forward;
                    m_GuestFadeIn.Play();
                }
                else
                {
                    m_IxvirexFadeIn.PlayDirection = TweenDirection.Forward;
                    m_IxvirexFadeIn.Play();
                }
                mCurrentMenu = menu;
            }
            else
            {
                // A switch to the page already shown is ignored. So is any click while the slide
                // is still running, which keeps mCurrentMenu in step with the direction the tween
                // last played.
                if (mCurrentMenu == menu) { return; }
                if (m_LoginPanelTween.IsPlaying) { return; }

                m_LoginPanelTween.Stop();
                if (menu == Login.LoginMenu.Ixvirex)
                {
                    m_LoginPanelTween.PlayDirection = TweenDirection.Forward;
                }
                else
                {
                    m_LoginPanelTween.PlayDirection = TweenDirection.Reverse;
                }
                m_LoginPanelTween.Play();
                mCurrentMenu = menu;
            }
        }

        /// <summary>
        /// Hides a page by playing its fade-in tween backwards; the slide tween and mCurrentMenu
        /// are left as they are.
        /// </summary>
        public void CloseLoginPanel(Login.LoginMenu menu)
        {
            if (menu == Login.LoginMenu.Guest)
            {
                m_GuestFadeIn.PlayDirection = TweenDirection.Reverse;
                m_GuestFadeIn.Play();
            }
            else
            {
                m_IxvirexFadeIn.PlayDirection = TweenDirection.Reverse;
                m_IxvirexFadeIn.Play();
            }
        }

        /// <summary>
        /// Each guest-page sign-in hides the guest page first, then starts the matching Login call.
        /// </summary>
        private void OnTrialLoginBtnClick()
        {
            CloseLoginPanel(Login.LoginMenu.Guest);
            MonoSingleton<Login>.Instance.TrialLogin(null);
        }

        private void OnFackbookBtnClick()
        {
            CloseLoginPanel(Login.LoginMenu.Guest);
            MonoSingleton<Login>.Instance.FBLogin(null);
        }

        private void OnTwitterBtnClick()
        {
            CloseLoginPanel(Login.LoginMenu.Guest);
            MonoSingleton<Login>.Instance.TwitterLogin(null);
        }

        private void OnSwitchToIxvirexBtnClick()
        {
            SoundMgr.ClickSound();
            ShowLoginPanel(Login.LoginMenu.Ixvirex, false);
        }

        private void OnBackBtnClick()
        {
            SoundMgr.ClickSound();
            ShowLoginPanel(Login.LoginMenu.Guest, false);
        }

        /// <summary>
        /// The account login hides the Ixvirex page and leaves reading Id and Password to the Login
        /// singleton.
        /// </summary>
        private void OnLoginBtnClick()
        {
            CloseLoginPanel(Login.LoginMenu.Ixvirex);
            MonoSingleton<Login>.Instance.NormalLogin(null);
        }

        public void OnForgetPasswordBtnClick()
        {
            // Logs a "login" event with login_status "Question" before opening the page.
            string name = "login";
            System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
            dic.Add("login_status", "Question");
            Platform.logEvent(name, dic, false);

            // The query carries the app version, bundle id, device id and a random value.
            // Random.Range with int bounds excludes the maximum, so the value falls in 0–9999 and
            // changes between calls.
            string url = string.Format("http://www.game-portal.example/mobile/?op=forgot&client_ver={0}&bundleid={1}&device_id={2}&rand={3}",
                                                               Platform.getAppVersion(),
                                                               Platform.getAppBundleId(),
                                                               Platform.getUUID(),
                                                               UnityEngine.Random.Range(0, 10000));
            Platform.webViewLoadUrl(url);
        }
    }
}
