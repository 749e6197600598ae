using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One team's block in the game info: title, score and the team HP bar, which flashes when low.
/// </summary>
public class U_TeamHPUILayout : MonoBehaviour
{
    public Text TitleLabel;
    public Text ScoreLabel;
    public Text HPLabel;
    public Slider HPBar;
    public GameObject Warning;

    private int mMaxHP = 1;

    public void Initial(int hp, int max)
    {
        mMaxHP = Mathf.Max(1, max);
        if (HPBar != null) HPBar.maxValue = mMaxHP;
        SetNowHP(hp);
    }

    public void SetNowHP(int hp)
    {
        if (HPBar != null) HPBar.value = Mathf.Clamp(hp, 0, mMaxHP);
        if (HPLabel != null) HPLabel.text = string.Format("{0}/{1}", Mathf.Max(0, hp), mMaxHP);
    }

    public void SetScore(int score)
    {
        if (ScoreLabel != null) ScoreLabel.text = score.ToString();
    }

    public void HpWarning()
    {
        if (Warning != null) Warning.SetActive(true);
    }
}
