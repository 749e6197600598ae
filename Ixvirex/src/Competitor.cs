/*
 * Fills one matching-screen entry from a CompetitorData. RefreshByData copies the name, battle
 * power and the three reward values into text fields, picks the ranking sprite from the battle
 * power through Tactics, and asks the tank/driver panel to load the competitor's tank and driver.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 競技対象プレイヤー
/// </summary>
[AddComponentMenu("Tactics/Matching/Competitor")]
public class Competitor : MonoBehaviour
{
    [SerializeField]
    private Text m_PlayerNicknameText;
    [SerializeField]
    private Text m_PlayerBattleScoreText;
    [SerializeField]
    private Image m_PlayerBattleRankingImage;
    [SerializeField]
    private Text m_ScoreRewardText;
    [SerializeField]
    private Text m_ExpRewardText;
    [SerializeField]
    private Text m_CoinRewardText;
    [SerializeField]
    private TankDriverPanel m_TankDriverPanel;

    public void RefreshByData(CompetitorData data)
    {
        m_PlayerNicknameText.text = data.Name;
        m_PlayerBattleScoreText.text = data.BattlePower.ToString();
        // The ranking image is chosen from the same BattlePower value that is shown as text on the
        // line above, so the number and the image always agree.
        m_PlayerBattleRankingImage.sprite = Tactics.Instance.GetBattlePowerSpriteFromValue(data.BattlePower);
        m_ScoreRewardText.text = data.RewardScore.ToString();
        m_ExpRewardText.text = data.RewardExp.ToString();
        m_CoinRewardText.text = data.RewardCoin.ToString();

        m_TankDriverPanel.Load(data.TankId, data.DriverId);
    }
}
