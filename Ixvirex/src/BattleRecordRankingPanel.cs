/*
 * Shows one player's ranking row (rank, flag, battle-power icon, name and score), or hides the row
 * when no rank exists.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/RankingElementPanel")]
public class BattleRecordRankingPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Text m_RankingText;
    [SerializeField]
    private Image m_FlagImage;
    [SerializeField]
    private Image m_BattlePowerIconImage;
    [SerializeField]
    private Text m_PlayerNameText;
    [SerializeField]
    private Text m_ScoreText;

    #endregion

    #region Function

    public void RefreshByData(int rank, PlayerRankingData data)
    {
        // int.MaxValue marks a missing record, so the whole row is deactivated and no field is
        // touched.
        if(rank == int.MaxValue) // No record data
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Ranks above 200 or below 0 show the localized rak021 text instead of the number; ranks 0
        // to 200 print as they are, e.g. 37 gives "37".
        m_RankingText.text = rank > 200 || rank < 0 ? Localization2.instance.Get("rak021") : rank.ToString();
        m_FlagImage.sprite = Tactics.Instance.GetFlagSprite(data.Flag);
        m_BattlePowerIconImage.sprite = Tactics.Instance.GetBattlePowerSpriteFromValue(data.Ability);
        m_PlayerNameText.text = data.ShowingName;
        m_ScoreText.text = data.Score.ToString();
    }

    #endregion
}
