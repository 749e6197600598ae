/*
 * Survey web page flow in the lobby. OpenUI creates the panel if needed and fetches the URL once;
 * only if that succeeds is the URL kept and a confirm box shown. Confirming opens the panel
 * through UIPanelManager, and OpenPopUI loads mUrl into the WebView. The page reports completion
 * through the "questionare" JavaScript interface, which hides the WebView and sends a socket
 * message. The server's reply arrives through Client's OnUpdateUsualQuestionare event and shows a
 * result box or an error. A failed fetch, a declined box and ClosePopUI each notify
 * WaitingProcessManager with the Questionnaire type.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class QuestionnaireUI : MonoBehaviour, WebView.IWebViewHandler, IPopPanel
    {
        private static QuestionnaireUI mInstance = null;
        public static QuestionnaireUI Instance
        {
            get { return mInstance; }
        }

        [SerializeField]
        private Canvas m_Canvas = null;
        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx = null;
        [SerializeField]
        private Canvas m_WebViewCanvas = null;
        [SerializeField]
        private GraphicRaycaster m_WebViewGraphic = null;
        [SerializeField]
        private WebView m_WebView = null;

        /// <summary>
        /// Empty until the reachability check passes; OpenPopUI loads whatever is stored here.
        /// </summary>
        private string mUrl = string.Empty;

        void Awake()
        {
            mInstance = this;

            UnityThreadHelper.EnsureHelper();
            m_WebView.webviewHandler = this;
            // Paired with the removal in OnDestroy, so the handler is not left on Client.Instance
            // after the panel is destroyed.
            Client.Instance.OnUpdateUsualQuestionare += Instance_OnUpdateUsualQuestionare;
        }

        void OnDestroy()
        {
            mInstance = null;
            Client.Instance.OnUpdateUsualQuestionare -= Instance_OnUpdateUsualQuestionare;
        }

        private static void CreateInstance()
        {
            GameObject perfab = Resources.Load("Prefab/Lobby3/QuestionnaireUI/QuestionnaireUI", typeof (GameObject)) as GameObject;
            if (perfab == null)
            {
                return;
            }

            RectTransform ui_top = MonoSingleton<Lobby>.Instance.UITop;
            if (ui_top != null)
            {
                GameObject obj = uGUITools.AddPrefab(ui_top, perfab);
                if (obj == null)
                {
                    // 防呆 避免 UI 少heirachey
                }
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.QUESTIONNAIRE; } }

        public static void OpenUI(string url)
        {
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                Instance.CheckUrl(url);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // The canvas and JavaScript interface come first, then the WebView is shown, and only
            // then is it told to load the stored URL.
            ShowUI(true);
            OpenWebView();
            m_WebView.LoadUrl(mUrl);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            CloseWebView();

            MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Questionnaire);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;

            if (isShow)
            {
                // This name must match the one tested in onHandleJavaScript; it is removed again
                // whenever the panel hides.
                m_WebView.AddJavaScriptInterface("questionare");
            }
            else
            {
                m_WebView.RemoveJavaScriptInterface("questionare");
            }
        }

        private void CheckUrl(string url)
        {
            // Cleared first so a failed check never leaves an earlier URL for OpenPopUI to load.
            mUrl = string.Empty;
            StartCoroutine(CoCheckShow(url));
        }

        /// <summary>
        /// The page is fetched once only to check it is reachable; on error nothing is shown and
        /// the manager is notified so its queue can move on.
        /// </summary>
        private IEnumerator CoCheckShow(string url)
        {
            // The using block disposes the request once the yield has finished and the result has
            // been read.
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    mUrl = url;
                    CheckBoxUI.OpenUI(string.Empty, Localization2.Localize("inf145"), OnCheckBoxCancel, OnCheckBoxCallback, Localization2.Localize("btn087"), Localization2.Localize("btn086"), TextAnchor.MiddleCenter);
                }
                else
                {
                    MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Questionnaire);
                }
            }
        }

        private void OnCheckBoxCallback()
        {
            // The panel is opened only from this confirm callback, after the successful fetch has
            // set mUrl.
            UIPanelManager.Open(Instance, false);
        }

        private void OnCheckBoxCancel()
        {
            MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Questionnaire);
        }

        public void OpenWebView()
        {
            ShowWebView(true);
        }

        public void CloseWebView()
        {
            ShowWebView(false);
        }

        private void ShowWebView(bool isShow)
        {
            m_WebView.enabled = isShow;
            m_WebViewCanvas.enabled = isShow;
            m_WebViewGraphic.enabled = isShow;

            if (isShow)
            {
                m_WebView.Show();
            }
            else
            {
                m_WebView.Hide();
            }
        }

        #region WebView Callback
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
            return 0;
        }
        public void onHandleJavaScript(string name, string data)
        {
            // 問卷回答callback
            if (name.Equals("questionare"))
            {
                // The data arrives with its quotation marks, so the compared string includes them
                // and must match exactly.
                if (data.Equals("\"finish_questionare\""))
                {
                    // Only the WebView hides here; the panel stays open until the server's reply
                    // reaches Instance_OnUpdateUsualQuestionare.
                    CloseWebView();

                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket("update_usual_questionare");
                }
            }
        }
        #endregion

        private void Instance_OnUpdateUsualQuestionare(bool success, string errorMsg)
        {
            // On success, both buttons of the result box close the panel, and the goto button also
            // opens the mission achievement link. On failure, the error goes to
            // LobbyAlertUI.AddSocketError and the panel closes at once.
            if (success)
            {
                CheckBoxUI.OpenUI(
                    string.Empty,
                    Localization2.Localize("inf146"),
                    OnSuccessClickCancel,
                    OnSuccessClickGoto,
                    string.Empty,
                    string.Empty,
                    TextAnchor.MiddleCenter);
            }
            else
            {
                LobbyAlertUI.AddSocketError(errorMsg);
                CloseUI();
            }
        }

        private void OnSuccessClickGoto()
        {
            CloseUI();
            AchievementLink.OpenLink(AchievementLink.Link.MissionAchievement);
        }

        private void OnSuccessClickCancel()
        {
            CloseUI();
        }
    }
}
