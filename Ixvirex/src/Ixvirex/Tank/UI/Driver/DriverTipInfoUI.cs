/*
 * Shows the driver tips popup in the lobby, with an optional web page view. Instance builds the
 * popup from a prefab under the lobby's user-interactive panel when none exists. Awake of the
 * spawned component then sets the shared instance and wires the close and web buttons. Open shows
 * the container, registers it with PopManager2 and the lobby menu, and starts a request whose
 * non-empty reply becomes the page address behind the web button. Close, reached from the returned
 * delegate, the back key or the menu's close callback, restores the content view and unregisters.
 */
namespace Ixvirex.Tank.UI.Driver {
    using System;
    using System.Collections;
    using UnityEngine;

    [NullCheckable]
    public class DriverTipInfoUI : MonoBehaviour, IPopBackClickHandler
    {
        public dfControl Container;

        [SerializeField]
        private dfPanel m_ClosePanel;
        [SerializeField]
        private WebView m_WebView;
        [SerializeField]
        private dfPanel m_ContentPanel;
        [SerializeField]
        private dfPanel m_WebPanel;
        [SerializeField]
        private dfButton m_OpenWebBtn;

        private static DriverTipInfoUI mInstance = null;
        /// <summary>
        /// Reading this may create the popup. InstanceTipUI does not assign mInstance itself, so a
        /// non-null result depends on the spawned component's Awake having run.
        /// </summary>
        public static DriverTipInfoUI Instance
        {
            get
            {
                if (mInstance == null)
                {
                    InstanceTipUI();
                }
                
                return mInstance;
            }
            set
            {
                mInstance = value;
            }
        }

        private bool mIsOpen = false;
        public bool isOpen
        {
            get
            {
                return mIsOpen;
            }
            set
            {
                mIsOpen = value;
            }
        }
        /// <summary>
        /// Unlike Instance, this never creates the popup.
        /// </summary>
        public static bool isAlive
        {
            get
            {
                return mInstance != null;
            }
        }


        private void Awake()
        {
            Instance = this;
            m_ClosePanel.Click += this.OnClosePanelClick;
            m_OpenWebBtn.Click += OpenWeb;
           
        }


        private void OnDestroy()
        {
            Instance = null;
            m_ClosePanel.Click -= this.OnClosePanelClick;
            m_OpenWebBtn.Click -= OpenWeb;
        }

        private static void InstanceTipUI()
        {
            IDFControlHost host = null;
            if (MonoSingleton<Lobby2>.Instance.Panels.UserInteractivePanel != null)
            {
                host = MonoSingleton<Lobby2>.Instance.Panels.UserInteractivePanel;
            }
            if (host == null)
            {
                return;
            }
            var prefab = Resources.Load("Prefab/UI/DriverTipInfo/DriverTipInfoUI", typeof(GameObject)) as GameObject;//src
            if (prefab == null)
            {
                return;
            }
            dfControl control = host.AddPrefab(prefab);//Instantial

            control.FitToParent();
        }
        /// <summary>
        /// Returns Close as a delegate the caller can invoke later, or null when no popup could be
        /// created.
        /// </summary>
        public static Func<bool> Open()
        {
            if (Instance != null)
            {
                Instance.ShowUI();
                Instance.isOpen = true;
                return Close;
            }
            return null;
        }

        /// <summary>
        /// Resets the view to the content panel so the next Open starts on the content rather than
        /// the web page.
        /// </summary>
        public static bool Close()
        {
            Instance.Container.Hide();
            Instance.m_ContentPanel.Show();
            Instance.m_WebPanel.Hide();
            PopManager2.Remove(Instance);
            Instance.isOpen = false;
            return true;
        }

        public bool OnBackClick()
        {
            return Close();
        }

        private void ShowUI()
        {
            Container.Show();
            Container.BringToFront(); // must before than user interactive close button
            MonoSingleton<Lobby2>.Instance.SysMenu2.OpenUserInteractivePanel(true);
            // Close is handed to the system menu as its close callback.
            MonoSingleton<Lobby2>.Instance.SysMenu2.SetCloseCallback(Close);
            MonoSingleton<Lobby2>.Instance.Panels.UserInteractivePanelCloseBtn.BringToFront();

            PopManager2.Register(Container, Instance);
            // The web button stays hidden until the check below returns an address, so an address
            // from an earlier opening is never offered.
            mUrl = string.Empty;
            m_OpenWebBtn.IsVisible = false;
            StartCoroutine(CheckHintPageAvailable());
        }

        private IEnumerator CheckHintPageAvailable()
        {
            using (var www = new WWW("http://www.driver-hints.example/tank/tank_driver_web.php?lang=" + Platform.getSystemLanguage()))
            {
                yield return www;
                // Only a reply with no error and a non-empty body enables the button; the body
                // itself is used as the page address.
                if (string.IsNullOrEmpty(www.error) && !String.IsNullOrEmpty(www.text))
                {
                    mUrl = www.text;
                    m_OpenWebBtn.IsVisible = true;
                }
            }
        }

        private string mUrl = string.Empty;
        private void OpenWeb(dfControl control, dfMouseEventArgs mouseEvent)
        {
            m_WebView.LoadUrl(mUrl);
            m_WebPanel.Show();
            m_ContentPanel.Hide() ;
        }

        private void OnClosePanelClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Goes through the system menu, which was given Close as its callback in ShowUI.
            MonoSingleton<Lobby2>.Instance.SysMenu2.CloseUserInteractive();
        }
    }
}
