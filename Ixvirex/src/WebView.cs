/*
 * Drives a native Android web view dialog from a Unity UI component, laid over the screen area of
 * this object's RectTransform. The static constructor posts creation of one shared Java dialog
 * object to the Android UI thread. Each public call and setter wraps its arguments in a small
 * runnable class and posts it through the activity's runOnUiThread, where it calls a method on
 * that shared object. Java callbacks come back through AndroidJavaProxy classes that forward them
 * to optional C# handler interfaces. Because NativeWebView is static, every WebView instance
 * controls the same native dialog.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class WebView : UIBehaviour
{
    #region Constants
    /// <summary>
    /// JNI names use slash-separated class paths, and the $ form names the nested Java interfaces
    /// that the proxies below implement.
    /// </summary>
    protected const string UNITY_PLAYER_CLASS_NAME = "com/unity3d/player/UnityPlayer";
    protected const string UNITY_ACTIVITY_FIELD_NAME = "currentActivity";
    protected const string WEBVIEW_DIALOG_CLASS_NAME = "com/ixvirex/unity3d/widget/WebViewDialog";
    protected const string WEBVIEW_CLIENT_INTERFACE_NAME = "com/ixvirex/unity3d/widget/WebViewDialog$WebViewClientListener";
    protected const string WEBVIEW_BACKKEY_INTERFACE_NAME = "com/ixvirex/unity3d/widget/WebViewDialog$OnBackKeyPressListener";
    #endregion
    #region Static fields
    /// <summary>
    /// This is the one dialog shared by all instances. CreateWebViewDialog assigns it on the UI
    /// thread, and the runnables read it there.
    /// </summary>
    protected static AndroidJavaObject NativeWebView;
    #endregion
    #region Fields
    protected RectTransform mCachedRectTransform;
    /// <summary>
    /// If this is left unassigned in the inspector, rootCanvas finds a canvas at first use.
    /// </summary>
    [SerializeField]
    protected Canvas m_RootCanvas;
    #endregion

    #region Constructors

    /// <summary>
    /// Runs once before the type is first used, so creation is posted to the UI thread ahead of any
    /// runnable an instance posts later.
    /// </summary>
    static WebView()
    {
        EnsureInstance();
    }

    #endregion

    #region IWebViewHandler

    public interface IWebViewHandler
    {
        void onPageStarted(string url);
        void onProgressChanged(int progress);
        void onPageFinished(string url);
        /// <summary>
        /// The proxy returns 0 to Java when no handler is set.
        /// </summary>
        int shouldOverrideUrlLoading(string url);
        void onHandleJavaScript(string name, string data);
    }

    #endregion

    #region IWebViewBackKeyHandler

    public interface IWebViewBackKeyHandler
    {
        void onBackKeyPressed();
    }

    #endregion

    #region Setter

    /// <summary>
    /// Write-only. Each assignment wraps the value in a new proxy that replaces the Java listener;
    /// assigning null installs a proxy whose callbacks do nothing.
    /// </summary>
    public IWebViewHandler webviewHandler
    {
        set
        {
            // required to run on UI thread
            currentActivity.Call("runOnUiThread", new SetWebViewCallbackListener(value).runnable);
        }
    }

    public IWebViewBackKeyHandler backkeyHandler
    {
        set
        {
            // required to run on UI thread
            currentActivity.Call("runOnUiThread", new SetBackKeyListenerRunnable(value).runnable);
        }
    }
    #endregion

    #region AndroidJavaRunnable

    /// <summary>
    /// AndroidJavaRunnable takes a parameterless delegate, so each runnable class stores its
    /// arguments in fields and binds Run to its own instance.
    /// </summary>
    private class ShowRunnable
    {
        int mX;
        int mY;
        int mWidth;
        int mHeight;
        AndroidJavaRunnable mRunnable;

        public ShowRunnable(int x, int y, int width, int height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            // The layout is set before show so the dialog opens at the computed rectangle.
            NativeWebView.Call("setLayoutRect", new object[] { mX, mY, mWidth, mHeight });
            NativeWebView.Call("show");
        }
    }

    private class LoadUrlRunnable
    {
        string mUrl;
        AndroidJavaRunnable mRunnable;

        public LoadUrlRunnable(string url)
        {
            // A null URL becomes an empty string, so the Java call always receives a string.
            mUrl = url ?? string.Empty;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            NativeWebView.Call("loadUrl", mUrl);
        }
    }

    private class LoadContentRunnable
    {
        string mContent;
        AndroidJavaRunnable mRunnable;

        public LoadContentRunnable(string content)
        {
            // A null content string becomes an empty string, as in LoadUrlRunnable.
            mContent = content ?? string.Empty;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        public void Run()
        {
            NativeWebView.Call("loadContent", mContent);
        }
    }

    private class PauseResumeRunnable
    {
        bool mPaused;
        AndroidJavaRunnable mRunnable;

        public PauseResumeRunnable(bool paused)
        {
            mPaused = paused;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            // Forwards Unity's pause flag so the Java dialog can pause or resume along with the
            // app.
            NativeWebView.Call("onApplicationPause", mPaused);
        }
    }

    private class SetBackKeyListenerRunnable
    {
        IWebViewBackKeyHandler mHandler;
        AndroidJavaRunnable mRunnable;

        public SetBackKeyListenerRunnable(IWebViewBackKeyHandler handler)
        {
            mHandler = handler;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            // A fresh proxy is built on each call, so the most recent handler replaces the earlier
            // listener.
            NativeWebView.Call("setBackKeyListener", new WebViewDialogBackKeyProxy(mHandler));
        }
    }

    private class SetWebViewCallbackListener
    {
        IWebViewHandler mHandler;
        AndroidJavaRunnable mRunnable;

        public SetWebViewCallbackListener(IWebViewHandler handler)
        {
            mHandler = handler;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            NativeWebView.Call("setWebViewClientListener", new WebViewClientProxy(mHandler));
        }
    }

    private class AddJavaScriptInterfaceRunnable
    {
        string mName;
        AndroidJavaRunnable mRunnable;

        public AddJavaScriptInterfaceRunnable(string name)
        {
            mName = name;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            NativeWebView.Call("addJavaScriptInterface", mName);
        }
    }

    private class RemoveJavaScriptInterfaceRunnable
    {
        string mName;
        AndroidJavaRunnable mRunnable;

        public RemoveJavaScriptInterfaceRunnable(string name)
        {
            mName = name;
            mRunnable = new AndroidJavaRunnable(Run);
        }

        public AndroidJavaRunnable runnable { get { return mRunnable; } }

        void Run()
        {
            NativeWebView.Call("removeJavaScriptInterface", mName);
        }
    }

    #endregion

    #region AndroidJavaProxy

    private class WebViewClientProxy : AndroidJavaProxy
    {
        private IWebViewHandler mHandler;

        /// <summary>
        /// The base constructor names the Java interface. Java calls are dispatched by method name
        /// to the public methods below, so those names must match the Java interface.
        /// </summary>
        public WebViewClientProxy(IWebViewHandler handler)
            : base(WEBVIEW_CLIENT_INTERFACE_NAME)
        {
            mHandler = handler;
        }

        public void onPageStarted(string url)
        {
            if (mHandler != null) mHandler.onPageStarted(url);
        }

        public void onProgressChanged(int progress)
        {
            if (mHandler != null) mHandler.onProgressChanged(progress);
        }

        public void onPageFinished(string url)
        {
            if (mHandler != null) mHandler.onPageFinished(url);
        }

        public int shouldOverrideUrlLoading(string url)
        {
            if (mHandler != null) return mHandler.shouldOverrideUrlLoading(url);
            return 0;
        }

        public void onHandleJavaScript(string name, string data)
        {
            if (mHandler != null) mHandler.onHandleJavaScript(name, data);
        }
    }

    private class WebViewDialogBackKeyProxy : AndroidJavaProxy
    {
        IWebViewBackKeyHandler mHandler;

        public WebViewDialogBackKeyProxy(IWebViewBackKeyHandler handler)
            : base(WEBVIEW_BACKKEY_INTERFACE_NAME)
        {
            mHandler = handler;
        }

        public void onBackKeyPressed()
        {
            if (mHandler != null) mHandler.onBackKeyPressed();
        }
    }

    #endregion

    #region Static properties

    /// <summary>
    /// The lookup runs again on every access, so the value reflects the activity that is current at
    /// call time.
    /// </summary>
    static AndroidJavaObject currentActivity
    {
        get
        {
            return new AndroidJavaClass(UNITY_PLAYER_CLASS_NAME)
                    .GetStatic<AndroidJavaObject>(UNITY_ACTIVITY_FIELD_NAME);
        }
    }

    #endregion

    #region Static methods for android activity call

    static void DismissWebViewDialog()
    {
        NativeWebView.Call("dismiss");
    }

    static void CreateWebViewDialog()
    {
        // The activity is passed to the Java constructor. This runs on the UI thread because
        // EnsureInstance posts it.
        NativeWebView = new AndroidJavaObject(WEBVIEW_DIALOG_CLASS_NAME, currentActivity);
    }

    #endregion

    #region Methods

    static void EnsureInstance()
    {
        Debug.Log("hi");
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(CreateWebViewDialog));
    }

    protected virtual void OnApplicationPause(bool paused)
    {
        currentActivity.Call("runOnUiThread", new PauseResumeRunnable(paused).runnable);
    }

    /// <summary>
    /// Dismisses the shared dialog, which also closes it for any other WebView instance.
    /// </summary>
    protected override void OnDestroy()
    {
        Hide();
    }


    public void Show()
    {
        // contentRect uses Unity APIs, so it is computed here on the Unity thread, not inside the
        // runnable.
        Rect rect = contentRect;
        // The casts truncate, so a corner at x 10.7 becomes 10.
        currentActivity.Call("runOnUiThread", new ShowRunnable((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height).runnable);
    }

    public void Hide()
    {
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(DismissWebViewDialog));
    }

    public void LoadUrl(string url)
    {
        currentActivity.Call("runOnUiThread", new LoadUrlRunnable(url).runnable);
    }

    public void LoadContent(string content)
    {
        currentActivity.Call("runOnUiThread", new LoadContentRunnable(content).runnable);
    }

    public void AddJavaScriptInterface(string name)
    {
        currentActivity.Call("runOnUiThread", new AddJavaScriptInterfaceRunnable(name).runnable);
    }

    public void RemoveJavaScriptInterface(string name)
    {
        currentActivity.Call("runOnUiThread", new RemoveJavaScriptInterfaceRunnable(name).runnable);
    }
    #endregion

    #region Properties

    protected Canvas rootCanvas
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed canvas as missing.
            // GetComponentInChildren also checks the root object itself, so the first Canvas found
            // in the root hierarchy is used.
            if (!m_RootCanvas)
            {
                m_RootCanvas = rectTransform.root.GetComponentInChildren<Canvas>();
            }
            return m_RootCanvas;
        }
    }

    protected RectTransform rectTransform
    {
        get
        {
            // The first GetComponent result is cached for later reads.
            return mCachedRectTransform ?? (mCachedRectTransform = GetComponent<RectTransform>());
        }
    }

    protected Rect contentRect
    {
        get
        {
            Vector3[] worldConers = new Vector3[4];
            Vector2 leftBottom, rightTop;
            // An overlay canvas has no worldCamera. With a null camera, WorldToScreenPoint treats
            // world positions as screen positions.
            Camera uiCamera = rootCanvas.worldCamera;

            // GetWorldCorners fills the array in order bottom-left, top-left, top-right,
            // bottom-right.
            rectTransform.GetWorldCorners(worldConers);
            // worldConers[1] : left top
            // worldConers[3] : right bottom
            // use them to calculate rectangle
            leftBottom = RectTransformUtility.WorldToScreenPoint(uiCamera, worldConers[1]);
            // leftBottom therefore holds the top-left screen point and rightTop holds the
            // bottom-right, both measured from the screen's bottom edge.
            rightTop = RectTransformUtility.WorldToScreenPoint(uiCamera, worldConers[3]);
            // Convert it to top left based coordination.
            leftBottom.y = Screen.height - leftBottom.y;
            // With the same screen, a bottom-right y of 900 becomes 1020.
            rightTop.y = Screen.height - rightTop.y;

            // Continuing the example, with x values 100 and 700 the result is Rect(100, 420, 600,
            // 600), which gives the origin and size in top-left-based pixels.
            return new Rect(leftBottom.x, leftBottom.y, rightTop.x - leftBottom.x, rightTop.y - leftBottom.y);
        }
    }

    #endregion
}
