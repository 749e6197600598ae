/*
 * Keeps the main menu's status panel in step with the shared Tactics status. Awake subscribes to
 * session, fuel, map and troop/power events, and OnDestroy unsubscribes from them. Each handler
 * pushes the latest status values into write-only properties that update the UI. Two coroutines
 * are held in fields so a new update stops the previous run before starting a fresh one: one
 * counts the remaining battle time down each second, the other animates fuel recovery and asks the
 * status to recover fuel each time the bar fills. The Escape key opens the exit window.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[AddComponentMenu("Tactics/MainMenu/FunctionPanel")]
public class FunctionPanel : PanelEx
{
    [SerializeField]
    private Text m_RemainTimeText;
    [SerializeField]
    private Text m_FuelCountText;
    [SerializeField]
    private Image m_FuelTimeImage;
    [SerializeField]
    private Text m_TeamText;
    [SerializeField]
    private Image m_TeamColorBarImage;
    [SerializeField]
    private Image m_MyBattlePowerIconImage;
    [SerializeField]
    private Image m_MyTroopIconImage;
    [SerializeField]
    private PanelEx m_ExitWindowPanel;

    /// <summary>
    /// Handle of the running countdown, kept so a later remainTime assignment can stop it before
    /// starting another that writes the same text.
    /// </summary>
    private Coroutine mCountDownCoroutine;    
    private Coroutine mFuelProgressCoroutine;

    #region UnityMethod
    /// <summary>
    /// Every subscription made here is matched in OnDestroy, because the status object is a shared
    /// singleton that outlives this panel.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Tactics.Instance.Status.UpdateSession += UpdateBySession;
        Tactics.Instance.Status.FuelData.Updated += UpdateByFuelInfo;
        Tactics.Instance.Status.UpdateMapInfo += UpdateByMapInfo;
        Tactics.Instance.Status.UpdateTroopAndBattlePower += UpdateTroopAndBattlePower;
		m_EventRaycaster.EscapeKeyPressed += EscapeKey_Pressed;
	}

	protected override void OnDestroy ()
    {
		base.OnDestroy ();
		m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed;
        Tactics.Instance.Status.UpdateSession -= UpdateBySession;
        Tactics.Instance.Status.FuelData.Updated -= UpdateByFuelInfo;
        Tactics.Instance.Status.UpdateMapInfo -= UpdateByMapInfo;
        Tactics.Instance.Status.UpdateTroopAndBattlePower -= UpdateTroopAndBattlePower;
	}
    #endregion
    #region SettingWrapper
    /// <summary>
    /// Write-only setter: each assignment restarts the countdown from the new value rather than
    /// adjusting the one already running.
    /// </summary>
    int remainTime
    {
        set
        {
            if (mCountDownCoroutine != null)
            {
                StopCoroutine(mCountDownCoroutine);
            }
            mCountDownCoroutine = StartCoroutine(UpdateRemainTime(value));
        }
    }
    int team
    {
        set
        {
            // Only the values 1 and 2 change the label and bar colour; any other value leaves the
            // previous text and colour in place.
            switch (value)
            {
                case 1:
                    m_TeamText.text = Localization2.instance.Get("war012");
                    m_TeamColorBarImage.color = Tactics.TACTICS_COLOR_BLUE;
                    break;
                case 2:
                    m_TeamText.text = Localization2.instance.Get("war013");
                    m_TeamColorBarImage.color = Tactics.TACTICS_COLOR_RED;
                    break;
            }
        }
    }
    int battlePower
    {
        set
        {
            m_MyBattlePowerIconImage.sprite = Tactics.Instance.GetBattlePowerSpriteFromValue(value);
        }
    }
    string troop
    {
        set
        {
            m_MyTroopIconImage.sprite = Tactics.Instance.GetTroopSpriteByName(value);
        }
    }
    #endregion

    /// <summary>
    /// Shows remain, then decrements it once per second. With remain 3 it shows 3, 2, 1, 0 over
    /// about four seconds and then ends. A negative start shows nothing and ends at once.
    /// </summary>
    IEnumerator UpdateRemainTime(int remain)
    {
        while (remain >= 0)
        {
            m_RemainTimeText.text = Tactics.GetTimeString(remain);
            yield return new WaitForSeconds(1f);
            remain--;
        }
    }
    

    #region AccessMethod
    void UpdateBySession()
    {
        team = Tactics.Instance.Status.Team;
    }
    void UpdateByMapInfo()
    {
        battlePower = Tactics.Instance.Status.BattlePower;
        troop = Tactics.Instance.Status.TroopName;
        // BattleEndTime goes straight into the countdown, so it is treated as a number of seconds
        // remaining.
        remainTime = Tactics.Instance.Status.BattleEndTime;
    }
    void UpdateByFuelInfo()
    {
        // Restarting keeps only one fuel animation alive; the new run re-reads elapsed time and
        // duration from the status.
        if (mFuelProgressCoroutine != null)
        {
            StopCoroutine(mFuelProgressCoroutine);
        }
        mFuelProgressCoroutine = StartCoroutine(UpdateFuelProgress());        
    }
    public void UpdateTroopAndBattlePower()
    {
        battlePower = Tactics.Instance.Status.BattlePower;
        troop = Tactics.Instance.Status.TroopName;        
    }
    #endregion
    /// <summary>
    /// The fill fraction is elapsed / duration. With elapsed 30 and duration 120 the bar starts at
    /// 0.25 and reaches 1 after 90 more one-second ticks.
    /// </summary>
    IEnumerator UpdateFuelProgress()
    {
        float elasped = Tactics.Instance.Status.FuelData.RecoveryElasped;
        float duration = Tactics.Instance.Status.FuelData.RecoveryDuration;
        float amount = elasped / duration;
        bool full = Tactics.Instance.Status.FuelData.CanDoRecovery;

        // When CanDoRecovery is false the bar is shown empty, the loop below never runs, and only
        // the count text is refreshed.
        m_FuelTimeImage.fillAmount = full ? amount : 0f;
        m_FuelCountText.text = m_FuelCountText.text = string.Format("{0}/{1}", Tactics.Instance.Status.FuelData.CurrentFuel, Tactics.Instance.Status.FuelData.MaxFuel);

        // Each pass waits for the bar to fill, then resets it and calls RecoveryFuel(false). That
        // call's return value decides whether another cycle follows, so the loop stops once it
        // returns false.
        while (full == true)
        {
            // The do/while ticks at least once even if amount has already reached 1, so an overdue
            // recovery still waits a second before RecoveryFuel is called.
            do{
                yield return new WaitForSeconds(1f);
                elasped = elasped + 1f;
                amount = elasped / duration;
                m_FuelTimeImage.fillAmount = amount;
            }
            while (amount < 1f);
            elasped = 0f;
            amount = 0f;
            full = Tactics.Instance.Status.FuelData.RecoveryFuel(false);            
            m_FuelTimeImage.fillAmount = amount;
            m_FuelCountText.text = string.Format("{0}/{1}", Tactics.Instance.Status.FuelData.CurrentFuel, Tactics.Instance.Status.FuelData.MaxFuel);
        }      
    }

    /// <summary>
    /// Bound to the raycaster's Escape event in Awake; shows the exit window with the argument
    /// false.
    /// </summary>
    void EscapeKey_Pressed()
    {
        m_ExitWindowPanel.Show(false);
    }
    
}
