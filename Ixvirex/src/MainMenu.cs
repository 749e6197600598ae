/*
 * Drives the main menu's start-up and navigation. Initialize records whether a battle result
 * should be shown, sends a session request over the socket, and shows a loading panel whose
 * 5-second timeout opens the retry panel. When the session event arrives, ReceivedSession runs its
 * setup once. It shows the function panel and then does one of three things: blocks the map with a
 * waiting message, opens the final result, or shows the secretary on the first visit for the
 * current GId. The back handlers show a loading panel, wait a second and then leave.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

#pragma warning disable 0618

[AddComponentMenu("Tactics/MainMenu/MainMenu")]
public class MainMenu : MonoBehaviour
{
    [SerializeField]
    private FunctionPanel m_MenuFunctionPanel;
    public FunctionPanel MenuFunctionPanel
    {
        get
        {
            return m_MenuFunctionPanel;
        }
    }
    [SerializeField]
    private ChargeMagnetPanel m_ChargeMagnetPanel;
    public ChargeMagnetPanel ChargeMagnetPanel
    {
        get
        {
            return m_ChargeMagnetPanel;
        }
    }
    [SerializeField]
    private PanelEx m_InitRetryPanel;
    [SerializeField]
    private PanelEx m_BlockingPanel;
    [SerializeField]
    private PanelEx m_ToLoginPanel;
    [SerializeField]
    private Text m_BlockingText;

    /// <summary>
    /// Set once and never reset, so only the first session event after this object is created sets
    /// up the UI; later ones leave it alone.
    /// </summary>
    private bool mInitialized = false;
    /// <summary>
    /// Set by Initialize and cleared once the result is shown, so the result screen appears at most
    /// once per Initialize call.
    /// </summary>
    private bool mNeedShowResult = false;

    private void Awake()
    {
        Tactics.Instance.Status.UpdateSession += ReceivedSession;        
    }
    private void OnDestroy()
    {
        Tactics.Instance.Status.UpdateSession -= ReceivedSession;
    }
    // =======================================================================================
    // ReceievdSession 事件
    //      登入及關卡突破 後會收到 ，以決定開啟的 UI
    // =======================================================================================
    void ReceivedSession()
    {
        if (mInitialized == false)
        {
            mInitialized = true;

            // 先顯示該顯示的 UI
            TacticsUI.Instance.MainMenu.MenuFunctionPanel.Show(true);
            Tactics.Instance.Modal.LoadingPanel.Hide();

            // A remaining time of zero or more means the next battle has not started. In that case
            // world drag is not re-enabled, and the blocking panel shows the localized message
            // with the formatted time.
            if (Tactics.Instance.Status.NextBattleRemainTime >= 0)
            {
                // 未進入戰鬥，還在備戰時間
                ShowBlockingPanel(string.Format(Localization2.instance.Get("war120"), Tactics.GetTimeString(Tactics.Instance.Status.NextBattleRemainTime)));
            }
            else 
            {
                TacticsUI.Instance.WorldDragger.AllowDrag = true;
                // The result screen needs both the flag from Initialize and result data in
                // PerformDatabase. If either is missing, the first-visit check runs instead.
                if (mNeedShowResult && Tactics.Instance.PerformDatabase.HasResultInfo == true)
                {
                    mNeedShowResult = false;
                    // 顯示戰鬥結算畫面
                    TacticsUI.Instance.FinalResult.Refresh(Tactics.Instance.PerformDatabase.ResultInfo);
                    TacticsUI.Instance.FinalResult.Show();
                }
                else
                {
                    // A PlayerPrefs int keyed by the GId string records that the secretary has
                    // been shown. It is set to 1 before showing, so later sessions skip it.
                    if (PlayerPrefs.GetInt(Tactics.Instance.Status.GId, 0) == 0)
                    {
                        PlayerPrefs.SetInt(Tactics.Instance.Status.GId, 1);
                        TacticsUI.Instance.Secretary.Show();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Timeout callback for the session request. Initialize2 hides this retry panel, so calling it
    /// again resends the request.
    /// </summary>
    void HandleTimeout()
    {
        Tactics.Instance.Modal.LoadingPanel.Hide();
        m_InitRetryPanel.Show();
    }
    void HandleToLobbyTimeout()
    {
        Tactics.Instance.Modal.LoadingPanel.Hide();
        m_ToLoginPanel.Show();
    }

    IEnumerator BackToLobbyHandler()
    {
        // If Tactics.End has not moved on within the 5-second timeout, HandleToLobbyTimeout
        // replaces the loading panel with the to-login panel.
        Tactics.Instance.Modal.LoadingPanel.Show("Now Loading...", false, HandleToLobbyTimeout, 5f);        

        yield return new WaitForSeconds(1f);

        Tactics.Instance.End();
    }
    IEnumerator BackToLoginHandler()
    {
        // No timeout handler is passed, so nothing here reacts if loading the NewLoad scene takes
        // long.
        Tactics.Instance.Modal.LoadingPanel.Show("Now Loading...", false, null, -1f);
        
        yield return new WaitForSeconds(1f);
        SceneMgr.LoadLevel("NewLoad");
    }
    public void Initialize2()
    {
        m_InitRetryPanel.Hide();
        // ReceivedSession runs when the status raises UpdateSession, and that is where the loading
        // panel shown next gets hidden.
        Tactics.Instance.WriteSocket("weak_session_status");
        Tactics.Instance.Modal.LoadingPanel.Show("Now Loading...", true, HandleTimeout, 5);
    }
    //必須檢查有沒有戰鬥結標要显示
    public void Initialize(bool need_show_result)
    {
        mNeedShowResult = need_show_result;
        Initialize2();
    }
    public void ShowBlockingPanel(string msg)
    {
        m_BlockingText.text = msg;
        m_BlockingPanel.Show();
    }
    #region EventHandler
    public void ToLobby_ConfirmButton_OnClick()
    {
        StartCoroutine(BackToLoginHandler());
    }
    public void Function_BackButton_OnClicked()
    {
        StartCoroutine(BackToLobbyHandler());        
    }
    /// <summary>
    /// Like the other Function_ handlers, this hides the function panel before opening another
    /// screen.
    /// </summary>
    public void Function_SecretaryButton_OnClicked()
    {
        m_MenuFunctionPanel.Hide();
        TacticsUI.Instance.Secretary.Show();        
    }
    public void Function_MagnetButton_OnClicked()
    {
        m_MenuFunctionPanel.Hide();
        m_ChargeMagnetPanel.Show();
        TacticsUI.PlayClickSound();
    }
    public void Function_BattleRecordButton_OnClicked()
    {
        m_MenuFunctionPanel.Hide();
        TacticsUI.Instance.BattleRecord.Show();
    }
    public void Function_TroopButton_OnClicked()
    {
        TacticsUI.PlayClickSound();
        m_MenuFunctionPanel.Hide();
        TacticsUI.Instance.TroopsArrangeUI.OpenUI();
    }
    /// <summary>
    /// Brings the function panel back when the troop arrangement UI is closed, undoing the Hide in
    /// Function_TroopButton_OnClicked.
    /// </summary>
    public void Function_TroopButton_CloseButton_OnClicked()
    {
        TacticsUI.PlayCancelSound();
        m_MenuFunctionPanel.Show();
    }
    #endregion
}
