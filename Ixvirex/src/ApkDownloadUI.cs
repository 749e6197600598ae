/*
 * Shows the update prompt for a new APK and carries it from download to install. Show stores the
 * VerifyInfo and reveals either the store button, which opens the store link, or the
 * direct-download button, which starts WaitDownload. That coroutine feeds the WWW progress for
 * AssignUrl into ProgressUI. It then writes the bytes to UpgradeFileFullPath on a worker thread
 * and reveals ProgressUI's setup button, which raises OnSetup and hands the file to
 * Platform.installAppUpdateFile. A download error opens FailAlertUI instead, and its close button
 * raises OnTryAgain to bring the download button back.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Apkを更新
/// </summary>
[AddComponentMenu("Apk Verify/ApkDownloadUI")]
public class ApkDownloadUI : MonoBehaviour {
    private const string UPGRADE_FILE_NAME = "Tank.apk";
    private const string UPGRADE_PATH = "TankUpgrade/";

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private FailAlertUI m_FailAlertUI;
    [SerializeField]
    private ProgressUI m_ProgressUI;
    [SerializeField]
    private Text m_TitleText;
    [SerializeField]
    private Text m_ContentText;
    [SerializeField]
    private Button m_GooglePlayBtn;
    [SerializeField]
    private Button m_LocalDLBtn;

    /// <summary>
    /// Set by Show. Every button handler and ShowDLButton returns early while this is null, so
    /// nothing happens before Show is called.
    /// </summary>
    private VersionVerify.VerifyInfo mValidInfo = null;

    /// <summary>
    /// Static cache shared by all instances and by RemoveApk, filled on the first read of
    /// UpgradePath.
    /// </summary>
    private static string mUpgradePath = string.Empty;
    /// <summary>
    /// アプローチ
    /// </summary>
    private static string UpgradePath
    {
        get
        {
            // GetUpgradePath always appends a suffix, so its result is never empty and the path is
            // computed only once.
            if (string.IsNullOrEmpty(mUpgradePath))
            {
                mUpgradePath = GetUpgradePath();
                Debug.Log(string.Format("mUpgradePath:{0}", mUpgradePath));
            }

            return mUpgradePath;
        }
    }

    private static string UpgradeFileFullPath
    {
        get
        {
            // UpgradePath already ends in a slash, so for a persistent path P plain concatenation
            // gives P/TankUpgrade/Tank.apk.
            return UpgradePath + UPGRADE_FILE_NAME;
        }
    }

    void Awake()
    {
        // The canvas and both buttons start hidden. Show later enables the canvas and at most one
        // button.
        this.Hide();
        HideButtons();

        m_GooglePlayBtn.onClick.AddListener(OnGooglePlay);
        m_LocalDLBtn.onClick.AddListener(OnLocalDL);

        m_ProgressUI.OnSetup += OnSetupHandle;
        m_FailAlertUI.OnTryAgain += OnTryAgain;
    }

    void OnDestroy()
    {
        m_GooglePlayBtn.onClick.RemoveListener(OnGooglePlay);
        m_LocalDLBtn.onClick.RemoveListener(OnLocalDL);

        m_ProgressUI.OnSetup -= OnSetupHandle;
        m_FailAlertUI.OnTryAgain -= OnTryAgain;
    }

    //Google playでダウンロード
    void OnGooglePlay()
    {
        if (mValidInfo == null)
            return;

        Application.OpenURL(mValidInfo.GoogleStore);
    }

    //直接ダウンロード
    void OnLocalDL()
    {
        if (mValidInfo == null)
            return;

        // Hiding the buttons stops a second press from starting a parallel download. OnTryAgain
        // shows them again.
        HideButtons();
        StartCoroutine(WaitDownload());
    }

    void OnSetupHandle ()
    {
        // APKファイルインストール
        Platform.installAppUpdateFile(UpgradeFileFullPath);
    }

    void OnTryAgain ()
    {
        this.ShowDLButton();
    }

    /// <summary>
    /// APK削除
    /// </summary>
    public static void RemoveApk ()
    {
        if(File.Exists(UpgradeFileFullPath))
            File.Delete(UpgradeFileFullPath);
    }

    IEnumerator WaitDownload()
    {
        m_ProgressUI.Show();
        m_ProgressUI.ShowLoading(true);
        WWW request = new WWW(mValidInfo.AssignUrl);

        // Polls once per frame, pushing WWW progress (0 to 1) to the slider until the request
        // finishes.
        while (true)
        {
            m_ProgressUI.SetProgress(request.progress);

            if (request.isDone)
                break;
            yield return null;
        }

        m_ProgressUI.ShowLoading(false);

        // An empty error means success. The progress canvas stays open so the setup button can
        // appear on it once the write completes.
        if (string.IsNullOrEmpty(request.error))
        {
            CreateUpgradeFile(request.bytes);
        }
        else
        {
            ProcesseFail();
        }
    }

    void ProcesseFail()
    {
        m_ProgressUI.Hide();
        m_FailAlertUI.Show();
    }

    /// <summary>
    /// APKファイル作成
    /// </summary>
    /// <param name="bytes"></param>
    private void CreateUpgradeFile(byte[] bytes)
    {
        //ディレクトリ作成
        CreateUpgradeDirectory();

        //ファイル書き込む
        WriteToDisk(
            bytes, 
            UpgradeFileFullPath);
    }

    //ディレクトリ作成
    private void CreateUpgradeDirectory()
    {
        if (!Directory.Exists(UpgradePath))
        {
            Directory.CreateDirectory(UpgradePath);
        }
    }

    //ファイル書き込む
    private void WriteToDisk(byte[] bytes, string path)
    {
        // The file write runs off the main thread. Completion is dispatched back because Unity UI
        // objects may only be touched on the main thread.
        UnityThreading.ActionThread writeThread = UnityThreadHelper.CreateThread((t) =>
        {
            IOTools.WriteToDiskByBuffered(bytes, path);
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                this.WriteToDiskComplete();
            });
        });
    }

    private void WriteToDiskComplete()
    {
        m_ProgressUI.SetButtonVisible(true);
    }

    /// <summary>
    /// アプローチを取得する。
    /// </summary>
    /// <returns></returns>
    private static string GetUpgradePath()
    {
        string path = string.Empty;
        path = Platform.getPersistentDataPath();
        path += "/" + UPGRADE_PATH;

        return path;
    }

    public void Hide()
    {
        m_Canvas.enabled = false;
    }

    public void Show(VersionVerify.VerifyInfo validInfo)
    {
        this.mValidInfo = validInfo;
        m_ContentText.text = this.mValidInfo.Msg;
        ShowDLButton();
        m_Canvas.enabled = true;
    }

    /// <summary>
    /// The store button wins when the app came from the store and a store link exists. Otherwise
    /// the direct button shows only if AssignUrl is set, and with neither set no button appears.
    /// </summary>
    void ShowDLButton ()
    {
        if (mValidInfo == null)
            return;

        if(Platform.isAppDownloadFromStore() && !string.IsNullOrEmpty(mValidInfo.GoogleStore))
            m_GooglePlayBtn.gameObject.SetActive(true);
        else if(!string.IsNullOrEmpty(mValidInfo.AssignUrl))
            m_LocalDLBtn.gameObject.SetActive(true);
    }

    void HideButtons()
    {
        m_GooglePlayBtn.gameObject.SetActive(false);
        m_LocalDLBtn.gameObject.SetActive(false);
    }
}
