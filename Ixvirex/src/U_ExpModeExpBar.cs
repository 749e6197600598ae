using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The experience mode's combo bonus bar: shows the bonus level reached and the kill count.
/// </summary>
public class U_ExpModeExpBar : MonoBehaviour
{
    public Image[] LevelMarks = new Image[0];
    public Text KillText;

    public void Bonus(int bonusLevel, int killNum)
    {
        for (int i = 0; i < LevelMarks.Length; i++)
        {
            LevelMarks[i].enabled = i < bonusLevel;
        }
        if (KillText != null) KillText.text = killNum.ToString();
    }

    public void Clear()
    {
        Bonus(0, 0);
    }
}
