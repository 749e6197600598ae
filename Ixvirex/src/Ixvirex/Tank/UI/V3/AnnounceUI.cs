/*
 * Shows one announcement as a pop panel with a title, web-view content and a continue button that
 * appears only for some announcement types. OpenUI adds the prefab under the lobby's top UI when
 * no instance exists, stores the data and hands the panel to UIPanelManager. OpenPopUI, the
 * IPopPanel entry point for showing, marks the announcement read, fills the texts and loads the
 * content into the web view. ClosePopUI hides both canvases and reports the end of the Announce
 * step to WaitingProcessManager. The web view handler callbacks take no action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class AnnounceUI : MonoBehaviour, WebView.IWebViewHandler, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private Canvas m_WebViewCanvas;

        [SerializeField]
        private GraphicRaycaster m_WebViewGraphic;

        [SerializeField]
        private Text m_Title;

        [SerializeField]
        private Text m_ContinueBtnText;

        [SerializeField]
        private Button m_ContinueBtn;

        [SerializeField]
        private WebView m_WebView;
        
        private AnnounceVO mAnnounceData;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; OpenUI checks it again right after
        /// CreateInstance, so it has to be set by the time the prefab has been added.
        /// </summary>
        private static AnnounceUI mInstance = null;
        public static AnnounceUI Instance
        {
            get { return mInstance; }
        }

        void Awake()
        {
            mInstance = this;
            UnityThreadHelper.EnsureHelper();

            // Wired straight to PressContinue, so a click here runs the announcement's action
            // without closing the panel; OnContinueBtnClick is the entry point that closes first.
            m_ContinueBtn.onClick.AddListener(PressContinue);
        }

        void OnDestroy()
        {
            mInstance = null;

            m_ContinueBtn.onClick.RemoveListener(PressContinue);
        }
        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/AnnounceUI/AnnounceUI", typeof(GameObject)) as GameObject;

            // With no prefab nothing is created, Instance stays null and OpenUI then opens
            // nothing.
            if (prefab == null)
                return;

            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if (parent != null)
            {
                GameObject go = uGUITools.AddPrefab(parent, prefab);
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.ANNOUNCE; }
        }

        public static void OpenUI(AnnounceVO data)
        {
            if (Instance == null)
                CreateInstance();

            // Null data is ignored, so no panel opens and any earlier data is kept.
            if (Instance != null && data != null)
            {
                Instance.mAnnounceData = data;
                UIPanelManager.Open(AnnounceUI.Instance);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // The args are unused; the panel shows whatever OpenUI stored in mAnnounceData.
            Instance.Refresh(mAnnounceData);
            Instance.ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            // The web view lives on its own canvas, so hiding the main canvas alone would leave it
            // visible.
            CloseWebView();
            MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Announce);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
        }
        
        private void Refresh(AnnounceVO data)
        {
            mAnnounceData = data;
            // The announcement is recorded as read and IsNew is cleared as soon as it is shown,
            // before the player presses anything.
            Announce.AddReadRecord(data);
            data.IsNew = false;

            m_Title.text = data.Title;
            m_ContinueBtnText.text = data.ButtonLabel;
            // The continue button appears only when the type is not None.
            m_ContinueBtn.gameObject.SetActive(data.Type != AnnounceType.None);

            // The web view is enabled and shown before its content is loaded.
            OpenWebView();
            m_WebView.LoadContent(data.Content);
        }

        public void OnContinueBtnClick()
        {
            SoundEffectManager.ClickSound();
            // ClosePopUI does not clear mAnnounceData, so PressContinue still sees the data after
            // the panel closes.
            CloseUI();
            PressContinue();
        }

        private void PressContinue()
        {
            if (mAnnounceData == null)
                return;

            switch (mAnnounceData.Type)
            {
                case AnnounceType.None:
                break;

                case AnnounceType.Link:
                // Link is the only type that does anything; its LinkURL is handed to
                // Application.OpenURL.
                Application.OpenURL(mAnnounceData.LinkURL);
                break;
            }
        }

        public void OpenWebView()
        {
            ShowWebView(true);
        }

        public void CloseWebView()
        {
            ShowWebView(false);
        }

        /// <summary>
        /// The component, its canvas and its raycaster are toggled together, so a hidden view
        /// neither draws nor takes clicks.
        /// </summary>
        private void ShowWebView(bool isShow)
        {
            m_WebView.enabled = isShow;
            m_WebViewCanvas.enabled = isShow;
            m_WebViewGraphic.enabled = isShow;

            if (isShow) m_WebView.Show();
            else m_WebView.Hide();
        }

        #region IWebViewHandler
        public void onPageStarted(string url)
        {
        }

        public void onProgressChanged(int progress)
        {
        }

        public void onPageFinished(string url)
        {
        }

        public int shouldOverrideUrlLoading(string url)
        {
            // Returns 0 for every URL.
            return 0;
        }

        public void onHandleJavaScript(string name, string data)
        {
        }
        #endregion
    }
}
