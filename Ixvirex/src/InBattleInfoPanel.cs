/*
 * Shows a battle point's live state: each side's score against the occupation target, the player's
 * total score, the best player per side and a countdown to battle end. RefreshByData rewrites
 * every field and restarts the countdown coroutine, so repeated refreshes never run two countdowns
 * at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Information/InBattleInfoPanel")]
public class InBattleInfoPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private Slider[] m_TeamProgresses;
    [SerializeField]
    private Text[] m_TeamProgressText;

    [SerializeField]
    private InBattleTeamInfoPanel[] m_TeamInfoPanels;

    [SerializeField]
    private Text m_MyTotalScoreText;
    [SerializeField]
    private Text m_BattleEndTimeText;

    private Coroutine mCountdownCoroutine;

    #endregion

    #region Property

    public bool Visible
    {
        set { m_Canvas.enabled = value; }
    }

    #endregion

    #region Function

    void Awake()
    {
        // Both sliders start at zero; RefreshByData sets only their maximum and value.
        m_TeamProgresses[0].minValue = 0.0f;
        m_TeamProgresses[1].minValue = 0.0f;
    }

    public void RefreshByData(TacticsBattlePointData data)
    {
        // Both bars share OccupiedScore as their maximum, so a side's bar fills when its score
        // reaches the occupation target.
        m_TeamProgresses[0].maxValue = data.Element.OccupiedScore;
        m_TeamProgresses[0].value = data.WestScore;
        m_TeamProgressText[0].text = data.WestScore.ToString();

        m_TeamProgresses[1].maxValue = data.Element.OccupiedScore;
        m_TeamProgresses[1].value = data.EastScore;
        m_TeamProgressText[1].text = data.EastScore.ToString();

        m_MyTotalScoreText.text = data.MyScore.ToString();

        m_TeamInfoPanels[0].RefreshByData(1, data.EastBestPlayer);
        m_TeamInfoPanels[1].RefreshByData(2, data.WestBestPlayer);

        // Stopping the previous countdown keeps two coroutines from writing the same label.
        if(mCountdownCoroutine != null)
        {
            StopCoroutine(mCountdownCoroutine);
        }
        mCountdownCoroutine = StartCoroutine(BattleEndCountDown(data.RemainTime));
    }

    /// <summary>
    /// Ticks once per second from remain down to 0 inclusive, so remain 3 shows 3, 2, 1, 0 and then
    /// stops. A negative remain shows nothing and leaves the old label. WaitForSeconds follows
    /// scaled time, so a changed time scale changes the tick rate.
    /// </summary>
    private IEnumerator BattleEndCountDown(int remain)
    {
        while(remain >= 0)
        {
            m_BattleEndTimeText.text = Tactics.GetTimeString(remain);
            yield return new WaitForSeconds(1.0f);
            --remain;
        }
        yield break;
    }

    #endregion
}
