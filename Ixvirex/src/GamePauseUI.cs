/*
 * A pause menu shown as a singleton panel. Show either instantiates the pause prefab under the
 * active dfGUIManager or shows the existing panel again, and then stores the callback to run on
 * resume. Start wires the button click handlers. Resume hides the panel and invokes the stored
 * callback, while Quit and Cancel show and hide the quit confirmation panel.
 */
using UnityEngine;
using Ixvirex.Tank.UI.V3;

public class GamePauseUI : MonoSingleton<GamePauseUI>
{
    private const string PREFAB_PATH = "Prefab/UI/GamePauseAll";

    public dfPanel SelfPanel;
    
    public dfControl QuitBtn;
    public dfControl ResumeBtn;

    public dfPanel QuitPanel;
    public dfControl QuitConfirmBtn;
    public dfControl QuitCancelBtn;

    public dfPanel SettingPanel;

    public dfPanel WaitingForQuit;

    private System.Action CloseCallback;

    public static void Show(System.Action closeCallback)
    {
        // With no instance yet, the prefab is added only when a GUI manager is found and is active
        // in the hierarchy; otherwise nothing is shown.
        if (MonoSingleton<GamePauseUI>.Instance == null)
        {
            dfGUIManager gui;
            if(dfGuiTools.TryGetGuiManager(out gui))
            {
                if (gui.gameObject.activeInHierarchy)
                {
                    GameObject goUIObject = Resources.Load(PREFAB_PATH) as GameObject;
                    gui.AddPrefab(goUIObject);
                }
            }
        }
        else
        {
            MonoSingleton<GamePauseUI>.Instance.SelfPanel.Show();
        }
        // Checked again because an instance exists here only if the prefab was added or was
        // already present; each later Show replaces the previous callback.
        if (MonoSingleton<GamePauseUI>.Instance != null)
            MonoSingleton<GamePauseUI>.Instance.CloseCallback = closeCallback;
    }

    void Start()
    {
        SelfPanel.BringToFront();
        RegistUIListener();

		if (PlayerListUI.Instance != null)
			PlayerListUI.Instance.UpdateNow();

        // Disabling the component stops only its per-frame callbacks; the click handlers
        // registered above still fire.
        this.enabled = false;
    }

    /// <summary>
    /// Each handler is attached only if its control is assigned in the inspector, and because Start
    /// runs once, each is attached once.
    /// </summary>
    private void RegistUIListener()
    {
        if (QuitBtn)
            QuitBtn.Click += QuitClicked;

        if (ResumeBtn)
            ResumeBtn.Click += ResumeClicked;

        if (QuitConfirmBtn)
            QuitConfirmBtn.Click += QuitConfirmClicked;

        if (QuitCancelBtn)
            QuitCancelBtn.Click += QuitCancelClicked;
    }

    private void QuitClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        RecordVideoMgr.GameLeave();
        if (QuitPanel)
            QuitPanel.IsVisible = true;
        return;
    }

    private void SettingClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        if (SettingPanel)
            SettingPanel.IsVisible = true;
    }

    private void ResumeClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        SelfPanel.Hide();

        // The callback is optional; a null one is skipped after the panel hides.
        if (CloseCallback != null)
        {
            CloseCallback();
        }
    }

    private void QuitConfirmClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        return;
    }

    private void QuitCancelClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        if (QuitPanel)
            QuitPanel.IsVisible = false;
    }

    private void SettingOkClicked(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        if (SettingPanel)
            SettingPanel.IsVisible = false;

		PlayerListUI.Instance.UpdateNow();
    }

    private void Instance_OnSessionStatus(int result, params string[] messages)
    {
        NetworkFoo.DisconnectNetworkByClient();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnSessionStatus -= new Client.EventNotify(Instance_OnSessionStatus);        
    }
}
