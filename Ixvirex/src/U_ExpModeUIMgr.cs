/*
 * Keeps the experience-mode kill streak and score, and pushes them to the number displays, the
 * bonus bar and the bonus icon. The per-level combo table and per-kill exp are static and set by
 * InitValue, which rebuilds the score from server totals and refreshes with forceRefresh. AddKill
 * adds per-kill exp and refreshes. Each fifth kill up to 30 starts PlayBonus, whose animation
 * later calls BonusScore to add the combo exp. ClearKillNum resets the streak but keeps the score.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_ExpModeUIMgr : UGUISingleton<U_ExpModeUIMgr>
{
    public const string KILL_ONE_SOUND = "ExpMode_KillOne";
    public const string KILL_BONUS_SOUND = "ExpMode_KillBonus";
    public const string KILL_BONUSBAR_SOUND = "ExpMode_BonusBar";
    [SerializeField]
    U_ExpModeImageNum m_KillNumUI;
    [SerializeField]
    U_ExpModeKillBonusIcon m_KillBonusUI;
    [SerializeField]
    U_ExpModeImageNum m_ScoreUI;
    [SerializeField]
    U_ExpModeExpBar m_ExpBonusBar;
    int mScore = 0;
    int mKillNum = 0;
    int mBonusLevel =0;
    /// <summary>
    /// Combo exp per bonus level, indexed by level minus 1. When null, fallbacks are used: "+ 150"
    /// as text and 100 as score.
    /// </summary>
    public static int[] ComboExp = null;
    public static int KillOneExp = 0;
    public static int TotalComboExp=0;

    public static void InitValue(int[] comboExp, int killOneExp, int totalComboExp, int comboCount, int killCount)
    {
        // Reads comboExp.Length, so comboExp must not be null.
        Debug.LogWarning(string.Format("Socket InitValue => comboExp :{0} killOneExp :{1} totalComboExp :{2} comboCount :{3} killCount :{4}",comboExp.Length,killOneExp, totalComboExp, comboCount, killCount)) ;

        ComboExp = comboExp;
        KillOneExp = killOneExp;
        TotalComboExp = totalComboExp;
        // Writes instance fields from a static method, so Instance must already exist.
        Instance.mKillNum = comboCount;
        // Sums the entries from 0 through the returned index. Example: totalComboExp 1000, index 1
        // over entries 150 and 200, 10 kills at 20 exp each gives 1000 + 350 + 200 = 1550.
        int nIndex = PlayerReport.ComboCountToIndex(ref ComboExp, comboCount);
        int nComboExp=0;
        for (int i = 0; i <= nIndex; i++)
        {
            nComboExp += ComboExp[i];
        }
        Instance.mScore = TotalComboExp;
        Instance.mScore += nComboExp;
        Instance.mScore += killCount * KillOneExp;
        Instance.RefreshUI(true);
    }

    [ContextMenu("顯示擊殺Bonus")]
    void DebugShow()
    {
        AddKill();
    }

    public void RefreshUI(bool forceRefresh = false)
    {
        // Caps at 9999 points and 99 kills; the capped values are stored back.
        if (mScore >= 9999)
        {
            mScore = 9999;
        }
        if (mKillNum >= 99)
        {
            mKillNum = 99;
        }
        m_ScoreUI.Refresh(mScore);
        m_KillNumUI.Refresh(mKillNum);

        // Example: 23 kills gives level 4. With at most 99 kills, 99 / 5 = 19, which is clamped to
        // 7.
        mBonusLevel = Mathf.Clamp(mKillNum / 5, 0, 7);
        m_ExpBonusBar.Bonus(mBonusLevel, mKillNum);

        // A normal refresh animates only on exact multiples of 5 for levels 1 to 6, so kills 5
        // through 30. Levels of 7 or more never animate.
        if(forceRefresh || (mBonusLevel >= 1 && mBonusLevel < 7 && (mKillNum % 5) == 0))
        {
            m_KillBonusUI.PlayBonus(mBonusLevel,forceRefresh);
        }

    }
    public void AddKill()
    {

        mScore += KillOneExp;
        mKillNum++;

        // The bar sound plays only for the first 30 kills, which cover levels 1 to 6.
        if (mKillNum <= 30)
        {
            SoundMgr.PlaySfx2D(KILL_BONUSBAR_SOUND);
        }
        SoundMgr.PlaySfx2D(KILL_ONE_SOUND);
        RefreshUI();
    }
    public void BonusScore()
    {
        // The cap is applied before adding, so the score can go past 9999 until the next
        // RefreshUI.
        if (mScore >= 9999)
        {
            mScore = 9999;
        }
        if(ComboExp != null)
        {
            mScore += PlayerReport.GetComboExp(ref ComboExp, mKillNum);
        }
        else
        {
            mScore += 100;
        }
        

        m_ScoreUI.Refresh(mScore);
    }

    /// <summary>
    /// Resets only the streak; mScore is unchanged.
    /// </summary>
    public void ClearKillNum()
    {
        mKillNum = 0;
        m_KillNumUI.Refresh(mKillNum);
        m_ExpBonusBar.Clear();
        m_KillBonusUI.Clear();
    }
}
