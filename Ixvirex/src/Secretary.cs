/*
 * Runs a four-page help panel in which a toggle picks the visible page and one action button
 * changes its label and target with the page. Show and ShowImmediate clear the toggle group, turn
 * the first toggle on and disable the button. HideCompleted switches to -1, so every page is
 * hidden and the next open counts as a page change. World dragging is turned off when showing
 * starts and back on in Hide. The escape key and the close button share one path, which also
 * reopens the menu function panel.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/Secretary/Secretary")]
public class Secretary : PanelEx
{
    [SerializeField]
    private ToggleGroup m_ToogleGroup = null;
    [SerializeField]
    private Toggle[] m_Toggles = null;
    [SerializeField]
    private SecretaryPageBase[] m_Pages = null;

    [SerializeField]
    private Button m_ActionButton = null;
    [SerializeField]
    private Text m_ActionButtonText = null;

    /// <summary>
    /// Built once in Awake from the session's legion tag followed directly by the nickname, with no
    /// separator, and inserted into the messages of pages 0 and 3.
    /// </summary>
    private string mPlayerName;
    /// <summary>
    /// -1 means no page is shown. SwitchPage compares against this value, so it must return to -1
    /// on hide for a reopen on the same page to take effect.
    /// </summary>
    private int mCurrentPage = -1;

    #region Event Handlers

    protected override void Awake()
    {
        base.Awake();

        // Removed again in OnDestroy, so the raycaster keeps no handler pointing at a destroyed
        // panel.
        m_EventRaycaster.EscapeKeyPressed += this.EscapeKey_Pressed;
        // Stays disabled until page 2 or 3 is shown, the only pages that use the button.
        m_ActionButton.interactable = false;
        mPlayerName = string.Format("{0}{1}", Client.Instance.SessionInfo.LegionTag, Client.Instance.SessionInfo.Nickname);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_EventRaycaster.EscapeKeyPressed -= this.EscapeKey_Pressed;
    }

    protected override void ShowStarted()
    {
        MonoSingleton<TacticsUI>.Instance.WorldDragger.AllowDrag = false;
    }

    protected override void HideCompleted()
    {
        // Returns to the no-page state, so every page is hidden and a later SwitchPage(0) is not
        // skipped as a repeat.
        SwitchPage(-1);
    }

    private void EscapeKey_Pressed()
    {
        CloseButton_OnClicked();
    }

    #endregion Event Handlers

    /// <summary>
    /// Hides every page at once, then shows the chosen one and sets the action button for it. A
    /// negative page only hides them all; any other page must be below m_Pages.Length.
    /// </summary>
    private void SwitchPage(int page, bool immediate = false)
    {
        // Choosing the current page again does nothing, not even the click sound.
        if (page == mCurrentPage)
            return;

        mCurrentPage = page;

        for (int i = 0; i < m_Pages.Length; i++)
            m_Pages[i].HideImmediate();

        if (page >= 0)
        {
            TacticsUI.PlayClickSound();

            m_Pages[page].Show(immediate);

            // Page 0 fills its message with the player name and a string picked by Status.Team (1
            // or anything else). Pages 2 and 3 give the button a label and enable it, and every
            // other page disables it.
            switch (page)
            {
                case 0:
                    m_Pages[0].MessageText = string.Format(
                        Localization2.instance.Get("war015"),
                        mPlayerName,
                        Localization2.instance.Get(MonoSingleton<Tactics>.Instance.Status.Team == 1 ? "war012" : "war013")
                        );
                    m_ActionButton.interactable = false;
                    break;
                case 2:
                    m_ActionButtonText.text = Localization2.instance.Get("war022");
                    m_ActionButton.interactable = true;
                    break;
                case 3:
                    m_Pages[3].MessageText = string.Format(Localization2.instance.Get("war021"), mPlayerName);
                    m_ActionButtonText.text = Localization2.instance.Get("war023");
                    m_ActionButton.interactable = true;
                    break;
                default:
                    m_ActionButton.interactable = false;
                    break;
            }
        }
    }

    #region UIDelegate

    public void CloseButton_OnClicked()
    {
        TacticsUI.PlayCancelSound();
        // Reopens the menu function panel before this panel starts hiding.
        MonoSingleton<TacticsUI>.Instance.MainMenu.MenuFunctionPanel.Show(false);
        Hide(false);
    }

    public void ActionButton_OnClicked()
    {
        // Acts only on pages 2 and 3, the same pages for which SwitchPage enables the button; on
        // any other page the click does nothing.
        switch (mCurrentPage)
        {
            case 2:
                Hide(false);
                MonoSingleton<TacticsUI>.Instance.BattleRecord.ShowWithPage(5, false);
                break;
            case 3:
                Hide(false);
                TacticsUI.PlayClickSound();
                MonoSingleton<TacticsUI>.Instance.MainMenu.Function_TroopButton_OnClicked();
                break;
        }
    }

    public void HelpToggle1_OnStateChanged(bool check)
    {
        if (check) SwitchPage(0);
    }

    public void HelpToggle2_OnStateChanged(bool check)
    {
        if (check) SwitchPage(1);
    }

    public void HelpToggle3_OnStateChanged(bool check)
    {
        if (check) SwitchPage(2);
    }

    public void HelpToggle4_OnStateChanged(bool check)
    {
        if (check) SwitchPage(3);
    }

    #endregion
    
    public override void Show(bool immediate = false)
    {
        // The group is cleared first, so toggle 0 can be set on even while another toggle in the
        // group is on.
        m_ToogleGroup.SetAllTogglesOff();

        m_Toggles[0].isOn = true;
        m_ActionButton.interactable = false;

        base.Show(immediate);
    }

    protected override void ShowImmediate()
    {
        m_ToogleGroup.SetAllTogglesOff();

        m_Toggles[0].isOn = true;
        m_ActionButton.interactable = false;

        base.ShowImmediate();
    }

    /// <summary>
    /// Dragging comes back right after base.Hide returns, whether or not the hide is animated.
    /// </summary>
    public override void Hide(bool immediate = false)
    {
        base.Hide(immediate);

        MonoSingleton<TacticsUI>.Instance.WorldDragger.AllowDrag = true;
    }
}
