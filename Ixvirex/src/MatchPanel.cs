/*
 * Drives the match-making screen. Show fills in the player's battle power and requests opponents
 * over the socket. Competitors_Updated fills the fixed Competitor slots from
 * Tactics.Instance.Status, and selecting a slot switches the main action from refreshing opponents
 * to starting a battle. Both requests arm a 5 s timeout whose mRetryType decides which retry
 * prompt appears and what the confirm button resends. A server reply stops that timeout, and Hide
 * tears down every coroutine and sub-window before handing control back to the world dragger and
 * main menu.
 */
using DaikonForge.Tween.Components;
using Ixvirex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Tactics/Matching/MatchPanel")]
public class MatchPanel : PanelEx
{
    [SerializeField]
    private GameObject m_CompetitorTogglePrefab;
    [SerializeField]
    private ToggleGroup m_CompetitorContainer;
    [SerializeField]
    private Text m_BattlePowerText;
    [SerializeField]
    private PanelEx m_LoadingPanel;
    [SerializeField]
    private Text m_LoadingText;
    [SerializeField]
    private PanelEx m_MessageWindow;
    [SerializeField]
    private PanelEx m_RetryWindow;
    [SerializeField]
    private Text m_RetryText;
    [SerializeField]
    private GameObject m_RetryCancelButton;
    [SerializeField]
    private Text m_MessageWindowText;
    [SerializeField]
    private Competitor[] m_Competitors;
    [SerializeField]
    private Button m_RefreshCompetitorButton;
    [SerializeField]
    private Button m_BattleButton;

    /// <summary>
    /// Write-only value that GoBattle sends as the second argument of the battle request; if it is
    /// unset, string.Format renders it as an empty string.
    /// </summary>
    public string BattlePoint
    {
        set
        {
            mBattlePoint = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Escape behaves like the close button.
        m_EventRaycaster.EscapeKeyPressed += EscapeKey_Pressed;

        Tactics.Instance.Status.UpdateCompetitors += Competitors_Updated;
        Tactics.Instance.PerformDatabase.WeakBattleReceived += WeakBattleReceived;

        // Until opponents arrive, neither refreshing nor battling is available.
        m_RefreshCompetitorButton.gameObject.SetActive(false);
        m_BattleButton.interactable = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed;

        Tactics.Instance.Status.UpdateCompetitors -= Competitors_Updated;
        Tactics.Instance.PerformDatabase.WeakBattleReceived -= WeakBattleReceived;
    }

    private void EscapeKey_Pressed()
    {
        CloseButton_OnClicked();
    }

    /// <summary>
    /// Reply to the battle request: ret 1 closes the whole panel. Any other value keeps the panel
    /// open, drops the loading panel and shows msg as a localization key.
    /// </summary>
    private void WeakBattleReceived(int ret, string msg)
    {
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }
        mTimeoutCoroutine = null;

        if (ret == 1)
        {
            Hide();
        }
        else
        {
            m_LoadingPanel.Hide();
            m_MessageWindowText.text = Localization2.instance.Get(msg);
            m_MessageWindow.Show();
        }
    }

    /// <summary>
    /// Hides every slot, clears the toggle selection and requests a new opponent list. mRetryType 1
    /// makes a timeout offer a cancellable retry of this same request.
    /// </summary>
    private void RefreshCompetitors()
    {
        for (int i = 0; i < m_Competitors.Length; ++i)
        {
            m_Competitors[i].gameObject.SetActive(false);
        }
        m_CompetitorContainer.SetAllTogglesOff();
        m_LoadingPanel.Show();
        m_BattleButton.interactable = false;
        m_RefreshCompetitorButton.gameObject.SetActive(false);

        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }
        mRetryType = 1;
        mTimeoutCoroutine = StartCoroutine(TimeoutHandler(5.0f));

        Tactics.Instance.WriteSocket("weak_choice_enemy");
    }

    /// <summary>
    /// The id is stored in mBattleId so that a retry resends the same id rather than a new one.
    /// </summary>
    private void GoBattle(string battleId)
    {
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }
        mRetryType = 2;
        mTimeoutCoroutine = StartCoroutine(TimeoutHandler(5.0f));

        m_LoadingText.text = "Loading...";
        m_LoadingPanel.Show();
        mBattleId = battleId;

        // Sends the chosen opponent's account, mBattlePoint and mBattleId as a bracketed, quoted
        // list after the command name. GoBattle is reached only with mSelectedToggle at 0 or more,
        // either from the battle button or from a retry after an earlier GoBattle.
        Tactics.Instance.WriteSocket(string.Format("weak_battle [\"{0}\", \"{1}\",\"{2}\"]",
            Tactics.Instance.Status.Competitors[mSelectedToggle].Account, mBattlePoint, mBattleId));
    }


    /// <summary>
    /// Shows the first min(list count, slot count) opponents and hides the rest; for example, 2
    /// opponents in 3 slots hides the third slot. It then restarts the 5 s refresh lockout, stops
    /// the request timeout and, for a ret other than 1, shows msg as-is, unlike WeakBattleReceived,
    /// which localizes it.
    /// </summary>
    private void Competitors_Updated(int ret, string msg)
    {
        List<CompetitorData> competitors = Tactics.Instance.Status.Competitors;
        int count = 0;
        for (; count < competitors.Count && count < m_Competitors.Length; ++count)
        {
            m_Competitors[count].gameObject.SetActive(true);
            m_Competitors[count].RefreshByData(competitors[count]);
        }
        for (; count < m_Competitors.Length; ++count)
        {
            m_Competitors[count].gameObject.SetActive(false);
        }

        if (mRefreshBlockCoroutine != null)
        {
            StopCoroutine(mRefreshBlockCoroutine);
        }
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }
        mTimeoutCoroutine = null;
        mRefreshBlockCoroutine = StartCoroutine(BlockingRefreshCompetitors(5.0f));
        RefreshButton();
        m_LoadingPanel.Hide();
        if (ret != 1)
        {
            m_MessageWindowText.text = msg;
            m_MessageWindow.Show();
        }
    }

    /// <summary>
    /// With no slot selected, the refresh button is shown and battle is disabled; with a slot
    /// selected, the reverse.
    /// </summary>
    private void RefreshButton()
    {
        if (mSelectedToggle < 0)
        {
            m_BattleButton.interactable = false;
            m_RefreshCompetitorButton.gameObject.SetActive(true);
        }
        else
        {
            m_BattleButton.interactable = true;
            m_RefreshCompetitorButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts down in whole seconds, so t=5 re-enables the button after five waits and a fractional
    /// t such as 2.5 takes three.
    /// </summary>
    private IEnumerator BlockingRefreshCompetitors(float t)
    {
        m_RefreshCompetitorButton.interactable = false;
        while (t > 0.0f)
        {
            yield return new WaitForSeconds(1.0f);
            t -= 1.0f;
        }
        m_RefreshCompetitorButton.interactable = true;
    }

    /// <summary>
    /// mRetryType 1 (opponent request) shows the retry window with its cancel button. mRetryType 2
    /// (battle request) hides cancel, leaving retry as the only choice. Any other value only drops
    /// the loading panel.
    /// </summary>
    private IEnumerator TimeoutHandler(float t)
    {
        yield return new WaitForSeconds(t);

        m_LoadingPanel.Hide();
        switch (mRetryType)
        {
            case 1:
                m_RetryCancelButton.SetActive(true);
                m_RetryText.text = Localization2.instance.Get("war116");
                m_RetryWindow.Show();
            break;
            case 2:
                m_RetryCancelButton.SetActive(false);
                m_RetryText.text = Localization2.instance.Get("war117");
                m_RetryWindow.Show();
            break;
        }
    }

    /// <summary>
    /// Resends whichever request timed out; a battle retry reuses the stored id.
    /// </summary>
    public void RetryWindow_ConfirmButton_OnClick()
    {
        m_RetryWindow.Hide();
        switch (mRetryType)
        {
            case 1:
                RefreshCompetitors();
                break;
            case 2:
                GoBattle(mBattleId);
                break;
        }
    }

    public void RetryWindow_CancelButton_OnClick() { Hide(); }

    /// <summary>
    /// Serves as both the refresh and the battle button, depending on the selection. Escape is
    /// unsubscribed before the battle request so it can no longer close the panel while the request
    /// is pending.
    /// </summary>
    public void ChangeCompetitorButton_OnClicked()
    {
        TacticsUI.PlayClickSound();
        if (mSelectedToggle < 0)
        {
            RefreshCompetitors();
        }
        else
        {
            m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed;
            GoBattle(ManagedObject.NewGuid());
        }
    }

    /// <summary>
    /// Rescans every slot's Toggle. If several were on, the last one would win; if none is on, the
    /// value stays -1.
    /// </summary>
    public void CompetitorToggles_CheckChanged()
    {
        mSelectedToggle = -1;
        for (int i = 0; i < m_Competitors.Length; ++i)
        {
            if (m_Competitors[i].GetComponent<Toggle>().isOn) mSelectedToggle = i;
        }
        RefreshButton();
    }

    public void CloseButton_OnClicked()
    {
        TacticsUI.PlayCancelSound();
        Hide();
    }

    public void MessageWindowCloseButton_Clicked()
    {
        TacticsUI.PlayCancelSound();
        Hide();
        m_MessageWindow.Hide();
    }

    /// <summary>
    /// Both coroutines are stopped before the sub-windows close, so no timeout can reopen the retry
    /// window once the panel is hidden.
    /// </summary>
    public override void Hide(bool immediate = false)
    {
        base.Hide(immediate);

        if (mRefreshBlockCoroutine != null)
        {
            StopCoroutine(mRefreshBlockCoroutine);
        }
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }
        mRefreshBlockCoroutine = null;
        mTimeoutCoroutine = null;
        m_RetryWindow.Hide();
        m_MessageWindow.Hide();
        m_LoadingPanel.Hide();

        TacticsUI.Instance.WorldDragger.AllowDrag = true;
        TacticsUI.Instance.MainMenu.MenuFunctionPanel.Show();
    }

    public override void Show(bool immediate = false)
    {
        m_BattlePowerText.text = Tactics.Instance.Status.BattlePower.ToString();
        // The opponent request is sent before the base Show runs.
        RefreshCompetitors();

        base.Show(immediate);

        TacticsUI.Instance.WorldDragger.AllowDrag = false;
        //隱藏主選單
        TacticsUI.Instance.MainMenu.MenuFunctionPanel.Hide(false);
    }

    private Coroutine mRefreshBlockCoroutine;
    /// <summary>
    /// Shared by both requests, so starting one cancels the other's timer.
    /// </summary>
    private Coroutine mTimeoutCoroutine;
    private string mBattlePoint;
    private string mBattleId;
    /// <summary>
    /// -1 means no opponent is chosen; otherwise it is an index into both m_Competitors and
    /// Status.Competitors.
    /// </summary>
    private int mSelectedToggle = -1;
    /// <summary>
    /// 1 means the opponent-list request and 2 means the battle request; the timeout and retry
    /// handlers read it.
    /// </summary>
    private int mRetryType;
}
