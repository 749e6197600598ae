using UnityEngine;

/// <summary>
/// One team's block in the DFGUI game info: title, score and the team HP bar, which flashes when
/// low.
/// </summary>
public class TeamHPUILayout : MonoBehaviour
{
    public dfLabel TitleLabel;
    public dfLabel ScoreLabel;
    public dfLabel HPLabel;
    public dfProgressBar HPBar;
    public dfSprite WarningSprite;

    private int mMaxHP = 1;

    public void Initial(int hp, int max)
    {
        mMaxHP = Mathf.Max(1, max);
        SetNowHP(hp);
    }

    public void SetNowHP(int hp)
    {
        if (HPBar != null) HPBar.Value = Mathf.Clamp01((float)hp / mMaxHP);
        if (HPLabel != null) HPLabel.Text = string.Format("{0}/{1}", Mathf.Max(0, hp), mMaxHP);
    }

    public void SetScore(int score)
    {
        if (ScoreLabel != null) ScoreLabel.Text = score.ToString();
    }

    public void HpWarning()
    {
        if (WarningSprite != null) WarningSprite.Show();
    }
}
