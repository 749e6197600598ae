/*
 * Shows the driver tip popup as a single shared instance that can switch to an embedded web page.
 * OpenUI loads the prefab under the lobby UI root on first use, and Awake stores the new component
 * in Instance; later opens reuse it through UIPanelManager. Each time the panel is shown, a
 * coroutine asks a remote page for a URL, passing the system language. Only a successful,
 * non-empty reply stores that URL and reveals the web button. Pressing the button hides the
 * content panel, shows the web view and loads the URL; CloseWebView swaps back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class DriverTipInfoUI : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private Canvas m_WebViewCanvas;

        [SerializeField]
        private GraphicRaycasterEx m_WebViewGraphicEx;

        [SerializeField]
        private GameObject m_ContentPanel;

        [SerializeField]
        private GameObject m_WebPanel;

        [SerializeField]
        private Button m_WebViewBtn;

        [SerializeField]
        private WebView m_WebView;

        /// <summary>
        /// Holds the URL from the last successful reply and stays empty until then; the web button
        /// is activated only once this has been filled.
        /// </summary>
        private string mUrl = string.Empty;

        private static DriverTipInfoUI mInstance = null;
        public static DriverTipInfoUI Instance
        {
            get
            {
                return mInstance;
            }

            set
            {
                mInstance = value;
            }
        }

        /// <summary>
        /// OpenUI reads Instance right after CreateInstance, so it relies on this running when the
        /// prefab is instantiated.
        /// </summary>
        void Awake()
		{
            Instance = this;
		}

        void OnDestroy()
        {
            Instance = null;
        }

        private static void CreateInstance()
        {
            GameObject go = ( GameObject )Resources.Load( "Prefab/Lobby3/DriverTipInfoUI/DriverTipInfoUI", typeof( GameObject ) );
            if ( go == null )
            {
                return;
            }

            RectTransform parent = MonoSingleton<Lobby>.Instance.UIRoot;
            if ( parent != null )
            {
                GameObject obj = uGUITools.AddPrefab( parent, go );
                if ( obj == null )
                {
                }
            }
        }

        #region IPop
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_TIP_INFO; }
        }

        /// <summary>
        /// The prefab is loaded only when no instance exists; after that the same object is
        /// reopened.
        /// </summary>
        public static void OpenUI()
        {
            // 只建立一次,下次打開從Stack回來
            if ( Instance == null )
            {
                CreateInstance();
            }
            if ( Instance != null )
            {
                UIPanelManager.Open( Instance, true );
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close( Instance );
        }

        public void OpenPopUI( bool isPush, params object[] args )
		{
            ShowContentPanel( true );
			ShowUI (true);
        }
		public void ClosePopUI ()
		{
			ShowUI ( false );
            // Closing also hides the web view, so the next OpenPopUI starts on the content panel.
            ShowWebView( false );
        }
        #endregion


        private void ShowUI ( bool isShow )
		{
			this.m_Canvas.enabled = isShow;
			m_GraphicEx.handleRaycast = isShow;

            // The availability check reruns on every show, so the web button follows the latest
            // reply.
            if ( isShow )
            {
                StartCoroutine( CheckHintPageAvailable() );
            }
		}

        private void ShowContentPanel( bool isShow )
        {
            this.m_ContentPanel.SetActive( isShow );
        }

        public void OpenWebView()
        {
            ShowWebView( true );
            ShowContentPanel( false );
        }

        public void CloseWebView()
        {
            ShowWebView( false );
            ShowContentPanel( true );
        }

        private void ShowWebView( bool isShow )
        {
            this.m_WebView.enabled = isShow;
            this.m_WebViewCanvas.enabled = isShow;
            m_WebViewGraphicEx.handleRaycast = isShow;

            if ( isShow )
            {
                m_WebView.Show();
            }
            else
            {
                m_WebView.Hide();
            }
        }

        public void OnWebBtnClick()
        {
            OpenWebView();
            m_WebView.LoadUrl( mUrl );
        }

        private IEnumerator CheckHintPageAvailable()
        {
            using ( WWW www = new WWW( "http://www.studio.example/tank/tank_driver_web.php?lang=" + Platform.getSystemLanguage() ) )
            {
                yield return www;
                // A reply counts only if it has no error and non-empty text; anything else hides
                // the button, so an earlier URL can no longer be reached through it.
                if ( string.IsNullOrEmpty( www.error ) && !string.IsNullOrEmpty( www.text ) )
                {
                    mUrl = www.text;
                    m_WebViewBtn.gameObject.SetActive( true );
                }
                else
                {
                    m_WebViewBtn.gameObject.SetActive( false );
                }
            }
        }
    }
}
