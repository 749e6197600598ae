/*
 * Provides the singleton pause panel. Open loads the current options into the controls, shows the
 * panel and keeps a callback that Resume invokes. Start brings the panel to the front, wires the
 * control listeners that write back into Option, and then disables this behaviour's per-frame
 * updates. Quit leads to a confirm panel. Confirming hides the battle controls, asks Client to
 * return to the lobby and subscribes to session status; every session status then disconnects and
 * loads the lobby scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class U_GamePauseUI : UGUISingleton<U_GamePauseUI>
{
    // ============================================================
    // Member Variable
    // ============================================================
    #region Constant

    private const string PREFAB_PATH = "Prefab/UI/GamePauseAll";

    #endregion Constant

    #region Inpsector Variable

    /// <summary>音樂開關紐</summary>
    public Toggle MusicToggle;

    /// <summary>音效開關紐</summary>
    public Toggle SoundToggle;

    /// <summary>一般模式開關鈕</summary>
    public Toggle RealisticToggle;

    /// <summary>簡單模式開關鈕</summary>
    public Toggle SimpleToggle;

    /// <summary>相機靈敏度開關鈕</summary>
    public Slider CameraSensitivitySlider;

    /// <summary>離開鈕</summary>
    public Button QuitBtn;

    /// <summary>繼續鈕</summary>
    public Button ResumeBtn;

    /// <summary> 顯示版本 </summary>
    public Text JudgeVerText;

    /// <summary>離開面板UI容器</summary>
    public UGUIContainer QuitPanel;

    /// <summary>離開確認鈕</summary>
    public Button QuitConfirmBtn;

    /// <summary>離開取消鈕</summary>
    public Button QuitCancelBtn;

    /// <summary>設定面板UI容器</summary>
    public UGUIContainer SettingPanel;

    /// <summary>等待離開提示面板UI容器</summary>
    public UGUIContainer WaitingForQuit;

    #endregion Inpsector Variable

    /// <summary>關閉界面時迴call</summary>
    private System.Action CloseCallback;

    // ============================================================
    // Public Method
    // ============================================================
    #region Public Method

    /// <summary>
    /// 開啟暫停界面
    /// </summary>
    /// <param name="closeCallback">關閉界面時迴call</param>
    public static void Open(System.Action closeCallback)
    {
        // Init runs before Show so the panel appears with current values. The callback is stored
        // after Show, replacing any earlier one.
        Instance.Init();
        Instance.Show();
        Instance.CloseCallback = closeCallback;
    }

    #endregion Public Method

    // ============================================================
    // MonoBehavior Event
    // ============================================================
    #region Public Method

    private void Start()
    {
        // Listeners are registered once here, so calls to Init after Start change controls that
        // already have listeners, and each assignment writes its value back into Option.
        uGUITools.BringToFront(RectTrans);
        RegistUIListener();
        if (MonoSingleton<PlayerListUI>.Instance != null)
            MonoSingleton<PlayerListUI>.Instance.UpdateNow();
        // Disables only this behaviour's per-frame callbacks; the GameObject and the listeners
        // added above stay active.
        this.enabled = false;
    }

    #endregion Public Method

    // ============================================================
    // Local Method
    // ============================================================
    #region Private Method

    private void Init()
    {
        MusicToggle.isOn = Option.MusicEnable;
        SoundToggle.isOn = Option.SoundEnable;
        // The two movement toggles mirror one setting: realistic is on exactly when simple mode is
        // off.
        bool isSimple = Option.SimpleMoveMode;
        RealisticToggle.isOn = !isSimple;
        SimpleToggle.isOn = isSimple;
        // The maximum is set before the value because Slider clamps its value into its range.
        CameraSensitivitySlider.maxValue = 1;
        CameraSensitivitySlider.value = Option.CameraSensitivity;
        JudgeVerText.text = MainGame.JudgeVersion;
    }

    /// <summary>
    /// 註冊UI事件聆聽
    /// </summary>
    private void RegistUIListener()
    {
        // Each control is null-checked, so a panel lacking some controls still wires the rest.
        if (MusicToggle)
            MusicToggle.onValueChanged.AddListener((isOn) =>
            {
                Option.MusicEnable = isOn;
            });
        if (SoundToggle)
            SoundToggle.onValueChanged.AddListener((isOn) =>
            {
                Option.SoundEnable = isOn;
            });
        if (RealisticToggle)
            RealisticToggle.onValueChanged.AddListener((isOn) =>
            {
                // This listener ignores isOn and sets the mode whenever this toggle changes,
                // whether it is turned on or off.
                Option.SimpleMoveMode = false;
            });
        if (SimpleToggle)
            SimpleToggle.onValueChanged.AddListener((isOn) =>
            {
                // Likewise sets simple mode on any change of this toggle.
                Option.SimpleMoveMode = true;
            });
        if (CameraSensitivitySlider)
            CameraSensitivitySlider.onValueChanged.AddListener((v) =>
            {
                Option.CameraSensitivity = v;
            });
        if (QuitBtn)
            QuitBtn.onClick.AddListener(QuitClicked);
        if (ResumeBtn)
            ResumeBtn.onClick.AddListener(ResumeClicked);
        if (QuitConfirmBtn)
            QuitConfirmBtn.onClick.AddListener(QuitConfirmClicked);
        if (QuitCancelBtn)
            QuitCancelBtn.onClick.AddListener(QuitCancelClicked);
    }

    /// <summary>
    /// 按鈕"離開"被點選
    /// </summary>
    private void QuitClicked()
    {
        SoundMgr.ClickSound();
        // GameLeave is called on the first Quit click, before confirmation, so it has already run
        // if the player then cancels.
        RecordVideoMgr.GameLeave();
        if (QuitPanel)
        {
            // SettingPanel is hidden only when a QuitPanel exists.
            QuitPanel.Show();
            SettingPanel.Hide();
        }
    }

    private void SettingClicked()
    {
        SoundMgr.ClickSound();
        if (SettingPanel)
            SettingPanel.IsVisible = true;
    }

    /// <summary>
    /// 按鈕"繼續"被點選
    /// </summary>
    private void ResumeClicked()
    {
        SoundMgr.ClickSound();
        // The panel is hidden before the callback runs, so the callback sees the pause screen
        // closed.
        Hide();
        if (CloseCallback != null)
            CloseCallback();
    }

    /// <summary>
    /// 按鈕"離開-確認"被點選
    /// </summary>
    private void QuitConfirmClicked()
    {
        SoundMgr.ClickSound();
        // Hides the game info panel and every control panel before leaving, so no battle input
        // stays on screen.
        uGUITools.SetActive(UGUISingleton<U_TankInput>.Instance.GameInfoPanel, false);
        UGUISingleton<U_TankInput>.Instance.HideAllControlPanel();
        // With a live socket the lobby return waits for Client's session status. Without one, the
        // handler runs at once with result 2 and no messages, which it ignores.
        if (Socket.SocketExists)
        {
            Client.Instance.ToLobby();
        }
        else
        {
            Instance_OnSessionStatus(2, null);
        }
        // Removing before adding keeps exactly one subscription even if confirm is pressed more
        // than once.
        Client.Instance.OnSessionStatus -= Instance_OnSessionStatus;
        Client.Instance.OnSessionStatus += Instance_OnSessionStatus;

        if (SettingPanel)
            SettingPanel.Hide();
        if (QuitPanel)
            QuitPanel.Hide();
        // The waiting panel stays up until the lobby scene loads.
        if (this.WaitingForQuit)
            this.WaitingForQuit.Show();
    }

    /// <summary>
    /// Every session status, whatever its result, ends the Unity network connection and goes back
    /// to the lobby.
    /// </summary>
    private void Instance_OnSessionStatus(int result, params string[] messages)
    {
        Network.Disconnect();
        SceneMgr.LoadLevel(SceneMgr.SCENE_LOBBY);
    }

    /// <summary>
    /// 按鈕"離開-取消"
    /// </summary>
    private void QuitCancelClicked()
    {
        SoundMgr.ClickSound();
        if (QuitPanel)
        {
            // Cancelling returns from the quit panel to the settings panel.
            QuitPanel.Hide();
            SettingPanel.Show();
        }
    }

    private void SettingOkClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        if (SettingPanel)
            SettingPanel.IsVisible = false;
        MonoSingleton<PlayerListUI>.Instance.UpdateNow();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops the session handler so Client does not call back into a destroyed panel.
        Client.Instance.OnSessionStatus -= Instance_OnSessionStatus;
    }

    #endregion Private Method
}
