/// <summary>
/// One player's record in a battle (judge side): experience, camps occupied and the tank played.
/// KILL_ONE_EXP and COMBO_EXP come from the mode settings: experience per kill and the bonus
/// for each combo step.
/// </summary>
public class PlayerReport
{
    public static int KILL_ONE_EXP;
    public static int[] COMBO_EXP = new int[0];

    public string Account = string.Empty;
    public int Exp;
    public int OccupyCampCount;
    public int GaveDamage;
    public int ReceivedDamage;
    public int TankIndex = -1;
    public int SubWeaponIndex = -1;
    public bool IsPlaying;

    public PlayerReport(string account)
    {
        Account = account;
    }

    public void GameStart()
    {
        IsPlaying = true;
        Exp = 0;
        OccupyCampCount = 0;
        GaveDamage = 0;
        ReceivedDamage = 0;
    }

    public void SelectTank(int tankIndex, int subWeaponIndex)
    {
        TankIndex = tankIndex;
        SubWeaponIndex = subWeaponIndex;
    }

    public void OccupyCamp()
    {
        ++OccupyCampCount;
    }

    public void AddExp(int exp)
    {
        Exp += exp;
    }

    /// <summary>
    /// The combo step a kill streak has reached: the last index of comboExp, capped at its end;
    /// -1 with no streak or no steps.
    /// </summary>
    public static int ComboCountToIndex(ref int[] comboExp, int comboCount)
    {
        if (comboExp == null || comboExp.Length == 0 || comboCount <= 0)
        {
            return -1;
        }
        return System.Math.Min(comboCount, comboExp.Length) - 1;
    }

    /// <summary>
    /// The bonus experience for a streak of comboCount kills.
    /// </summary>
    public static int GetComboExp(ref int[] comboExp, int comboCount)
    {
        int index = ComboCountToIndex(ref comboExp, comboCount);
        return index < 0 ? 0 : comboExp[index];
    }
}
