/*
 * Fills the end-of-battle result panel from a result record. It picks a banner sprite by outcome
 * and shows the experience and coin gains with their bonuses, the score and the level. It also
 * sets an experience bar to where the new total sits against the next-level threshold. Experience
 * and level come from Client.Instance.SessionInfo at the moment Refresh runs.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleResult/FinalResult")]
public class TacticsFinalResult : PanelEx {
    /// <summary>
    /// Needs at least five sprites, in this order: all win, victory, draw, defeat, all lose.
    /// </summary>
    [SerializeField] private Sprite[] m_ResultSprites = null;
    [SerializeField] private Image m_ResultImage = null;
    [SerializeField] private Image m_ExpProgressImage = null;
    [SerializeField] private Text m_LevelText = null;
    [SerializeField] private Text m_ExpText = null;
    [SerializeField] private Text m_ExpBonusTitleText = null;
    [SerializeField] private Text m_ExpBonusText = null;
    [SerializeField] private Image m_RewardIconImage = null;
    [SerializeField] private Text m_RewardTitleText = null;
    [SerializeField] private Text m_RewardText = null;
    [SerializeField] private Text m_RewardBonusTitleText = null;
    [SerializeField] private Text m_RewardBonusText = null;
    [SerializeField] private Text m_ScoreText = null;
    
    
    public void Refresh ( TacticsPerformDatabase.TacticBattleResultInfo result ) {
        // An outcome outside the five cases leaves the previous sprite in place.
        switch (result.ResultType)
        {
            case TacticsPerformDatabase.WarResult.TEAM_ALL_WIN:
                m_ResultImage.sprite = m_ResultSprites[0];
                break;
            case TacticsPerformDatabase.WarResult.TEAM_VICTORY:
                m_ResultImage.sprite = m_ResultSprites[1];
                break;
            case TacticsPerformDatabase.WarResult.TEAM_DRAW:
                m_ResultImage.sprite = m_ResultSprites[2];
                break;
            case TacticsPerformDatabase.WarResult.TEAM_DEFEAT:
                m_ResultImage.sprite = m_ResultSprites[3];
                break;
            case TacticsPerformDatabase.WarResult.TEAM_ALL_LOSE:
                m_ResultImage.sprite = m_ResultSprites[4];
                break;
        }
        int currentExp = Client.Instance.SessionInfo.CurrentExp;
        int nextLevel = Client.Instance.SessionInfo.NextLevelExp;
        int newExp = currentExp + result.Exp + result.ExpBonus;
        int level = Client.Instance.SessionInfo.Level;
        bool bLevelUp = newExp >= nextLevel;
        float currentFill = (float)currentExp / (float)nextLevel;
        // With 300 of 1000 experience, a gain of 150 and a bonus of 50 give 500, so the bar shows
        // 0.5. The level shown is the session's, read before any gain.
        float newFill = (float)newExp / (float)nextLevel;

        m_LevelText.text = level.ToString();
        m_ExpProgressImage.fillAmount = newFill;
        m_ExpText.text = string.Format("+{0}", result.Exp);
        m_ExpBonusText.text = string.Format("+{0}", result.ExpBonus);
        m_RewardText.text = string.Format("+{0}", result.TankCoin);
        m_RewardBonusText.text = string.Format("+{0}", result.TankCoinBonus);
        m_ScoreText.text = result.Score.ToString();
    }
}
