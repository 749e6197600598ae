/*
 * Summarizes one side of a finished battle: side name and background, win or loss, total wins and
 * score, all colored by side.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PreviousBattleDetail/PreviousBattleTeamInfoPanel")]
public class PreviousBattleTeamInfoPanel : MonoBehaviour
{
    #region Variable   

    [SerializeField]
    private Text m_TypeText;
    [SerializeField]
    private Text m_TeamNameText;
    [SerializeField]
    private Image m_TeamBackgroundImage;
    [SerializeField]
    private Text m_BattleResult;
    [SerializeField]
    private Text m_TotalWinCountText;
    [SerializeField]
    private Text m_TotalScoreText;

    [SerializeField]
    private Sprite[] m_TeamBackgroundSprites;

    #endregion

    #region Function

    /// <summary>
    /// team must be 1 or 2 because it indexes m_TeamBackgroundSprites as team − 1, so team 2 picks
    /// index 1 and 0 or below throws. Any team other than 1 gets the war013 name, and colors change
    /// only for 1 and 2.
    /// </summary>
    public void RefreshByData(int team, int win_count, int score, bool win)
    {
        m_TeamBackgroundImage.sprite = m_TeamBackgroundSprites[team - 1];
        m_TeamNameText.text = Localization2.instance.Get(team == 1 ? "war012" : "war013");

        switch(team)
        {
            case 1:
                m_BattleResult.color = Tactics.TACTICS_COLOR_BLUE;
                m_TotalWinCountText.color = Tactics.TACTICS_COLOR_BLUE;
                m_TotalScoreText.color = Tactics.TACTICS_COLOR_BLUE;
                break;
            case 2:
                m_BattleResult.color = Tactics.TACTICS_COLOR_RED;
                m_TotalWinCountText.color = Tactics.TACTICS_COLOR_RED;
                m_TotalScoreText.color = Tactics.TACTICS_COLOR_RED;
                break;
        }

        // win selects between inf007 and inf008, and the looked-up text is itself passed through
        // Get again as a key.
        m_BattleResult.text = Localization2.instance.Get(Localization2.instance.Get(win ? "inf007" : "inf008"));
        // war114 receives the win count as its argument, e.g. 3.
        m_TotalWinCountText.text = string.Format(Localization2.instance.Get("war114"), win_count);
        m_TotalScoreText.text = score.ToString();
    }

    #endregion
}
