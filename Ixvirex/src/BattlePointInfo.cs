/*
 * Shows a selected battle point's details in a panel with an information page and a detail page,
 * and starts a match from it. SetBattlePointInfo stores the point data and fills the texts and
 * both inner panels, and it must run before Show, which reads that stored data. Show hides the
 * main menu's function panel, and closing shows it again and unselects the map point. The two
 * toggles switch pages through SwitchPage, whose remembered page is reset to -1 once hiding
 * completes. The battle button checks fuel first and then opens either the not-enough-fuel window
 * or the match panel.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/BattlePointInfo")]
public class BattlePointInfo : PanelEx
{
    [SerializeField]
    private ToggleGroup m_ToggleGroup;

    [SerializeField]
    private Toggle m_InfoToggle;

    [SerializeField]
    private Toggle m_DetailToggle;

    [SerializeField]
    private InformationPanel m_PointInformationPanel;

    [SerializeField]
    private DetailPanel m_PointDetailPanel;

    // Information Page Fields
    [SerializeField]
    private Text m_AreaText;

    [SerializeField]
    private Text m_TerrainText;

    [SerializeField]
    private Image m_TerrainIconImage;

    [SerializeField]
    private Text m_FuelConsumeText;

    [SerializeField]
    private Text m_CurrentStateText;

    // Controls

    [SerializeField]
    private Button m_BattleButton;

    [SerializeField]
    private PanelEx m_NotEnoughFuelWindow;

    [SerializeField]
    private PanelEx m_BattleFinishedWindow;

    [SerializeField]
    private PanelEx m_BonusTipPanel;

    [SerializeField]
    private Text m_BonusTipText;

    private int mShowType;

    /// <summary>
    /// Starts at -1 so that the first switch to page 0 is not skipped by SwitchPage's equal-page
    /// check.
    /// </summary>
    private int mCurrentPage = -1;

    private TacticsBattlePointData mSelectedPointData;

    protected override void Awake()
    {
        base.Awake();

        // Escape behaves exactly like pressing the close button.
        m_EventRaycaster.EscapeKeyPressed += EscapeKey_Pressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed;
    }

    protected override void HideCompleted()
    {
        // Resetting to -1 lets the next open switch to page 0 again and run its show and hide
        // calls, even if page 0 was the last page shown.
        SwitchPage(-1);
    }

    #region Event Handlers

    private void EscapeKey_Pressed()
    {
        CloseButton_OnClicked();
    }

    #endregion

    private void SetShowType(int type)
    {
        m_PointInformationPanel.SetShowType(type);
        m_PointDetailPanel.SetShowType(type);
        // The start-battle button is shown only for points in battle status.
        m_BattleButton.gameObject.SetActive(type == TacticsBattlePointData.STATUS_BATTLE);
    }

    #region PanelEx Methods & Callbacks

    public override void Show(bool immediate = false)
    {
        // Turning the info toggle on makes the information page the starting page each time the
        // panel opens.
        m_InfoToggle.isOn = true;
        m_DetailToggle.isOn = false;

        // The hidden function panel is shown again by CloseButton_OnClicked.
        MonoSingleton<TacticsUI>.Instance.MainMenu.MenuFunctionPanel.Hide(false);

        // This reads the stored point data, so SetBattlePointInfo must have been called before
        // Show.
        if (mSelectedPointData.Status == 6)
        {
            m_BattleFinishedWindow.Show(false);
        }
        
        base.Show(immediate);
    }

    public override void Hide(bool immediate = false)
    {
        // Clearing every toggle means Show's setting of the info toggle is a real change on the
        // next open.
        m_ToggleGroup.SetAllTogglesOff();
        m_NotEnoughFuelWindow.Hide(false);
        m_BonusTipPanel.Hide(false);
        base.Hide(immediate);
    }

    #endregion

    #region UI Controller

    public void StartBattleButton_OnClicked()
    {
        TacticsUI.PlayClickSound();

        // Compares the player's current fuel with this point's fuel cost, and an equal amount is
        // enough: 10 fuel against a cost of 10 starts the battle.
        bool enoughFuel = MonoSingleton<Tactics>.Instance.Status.FuelData.CurrentFuel >= mSelectedPointData.Element.FuelConsume;
        if (enoughFuel == false)
        {
            m_NotEnoughFuelWindow.Show(false);
            return;
        }

        Hide(false);

        // Set battle point unselected
        MonoSingleton<Tactics>.Instance.Map.BattlePoint_UnSelect();

        // The match panel receives the point id before it is shown.
        MonoSingleton<TacticsUI>.Instance.MatchPanel.BattlePoint = mSelectedPointData.Id;
        MonoSingleton<TacticsUI>.Instance.MatchPanel.Show(false);
    }

    public void CloseButton_OnClicked()
    {
        TacticsUI.PlayCancelSound();
        Hide(false);
        MonoSingleton<TacticsUI>.Instance.MainMenu.MenuFunctionPanel.Show(false);
        MonoSingleton<Tactics>.Instance.Map.BattlePoint_UnSelect();
    }

    public void NotEnoughFuelWindow_ConfirmButtonClicked()
    {
        // Closes the whole info panel first, then opens the charge panel in its place.
        CloseButton_OnClicked();
        MonoSingleton<TacticsUI>.Instance.MainMenu.ChargeMagnetPanel.Show(false);
    }

    public void NotEnoughFuelWindow_CancelButtonClicked()
    {
        m_NotEnoughFuelWindow.Hide(false);
    }

    public void InformationToggle_OnStageChanged(bool check)
    {
        if (check) SwitchPage(0);
    }

    public void DetailToggle_OnStateChanged(bool check)
    {
        if (check) SwitchPage(1);
    }

    #endregion

    #region Tacitcs Logic

    public void SetBattlePointInfo(TacticsBattlePointData data)
    {
        // Store for later use
        mSelectedPointData = data;

        // Area
        m_AreaText.text = string.Format(Localization2.instance.Get("war027"), data.Element.Name);

        // Terrain
        m_TerrainText.text = Localization2.instance.Get(data.Element.Terrain);
        m_TerrainIconImage.sprite = MonoSingleton<Tactics>.Instance.GetTerrainSpriteByName(data.Element.Terrain);

        // Fuel
        m_FuelConsumeText.text = data.Element.FuelConsume.ToString();

        // Current State

        string text = GetStateText(data.Team == MonoSingleton<Tactics>.Instance.Status.Team, data.Status);
        // owned is true when the point's team matches the player's team; GetStateText returns a
        // localization key, and that key is looked up here.
        m_CurrentStateText.text = Localization2.instance.Get(text);

        // Bonus Tip
        m_BonusTipText.text = Localization2.instance.Get(string.Format("{0}i", mSelectedPointData.Reward.Msg));
        
        // Refresh Inner Panels
        m_PointInformationPanel.RefreshByData(data);
        m_PointDetailPanel.RefreshByData(data);

        // Applies the status-dependent visibility after the inner panels have been filled.
        SetShowType(data.Status);
    }

    public void BonusTipButton_OnClick()
    {
        m_BonusTipPanel.Show(false);
    }

    #endregion

    private void SwitchPage(int page)
    {
        // Repeated requests for the current page do nothing, so the click sound does not play
        // twice.
        if (page == mCurrentPage) return;

        mCurrentPage = page;
        // Values other than 0 and 1, such as the -1 set on hide, only record the page and show or
        // hide nothing.
        switch (mCurrentPage)
        {
            case 0: // Information
                TacticsUI.PlayClickSound();
                m_PointInformationPanel.Show();
                m_PointDetailPanel.Hide();
                m_BonusTipPanel.Hide(false);
                break;
            case 1: // Detail
                TacticsUI.PlayClickSound();
                m_PointInformationPanel.Hide();
                m_PointDetailPanel.Show();
                m_BonusTipPanel.Hide(false);
                break;
        }
    }

    private static string GetStateText(bool owned, int state)
    {
        switch (state)
        {
            case TacticsBattlePointData.STATUS_BATTLE:
                return owned ? "war033" : "war032";
            case TacticsBattlePointData.STATUS_OCCUPY:
            case TacticsBattlePointData.STATUS_ENSURE:
                return "war030";
            case TacticsBattlePointData.STATUS_FINISHED:
            case TacticsBattlePointData.STATUS_REINFORCE:
                return "war031";
        }

        // An unknown state falls back to its number as text, and the caller passes that text to
        // the localization lookup.
        return state.ToString();
    }
}
