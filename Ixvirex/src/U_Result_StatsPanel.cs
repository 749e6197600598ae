/*
 * Result-screen rewards panel for the local player's MyGameStat. RefreshUI starts coroutines that
 * count coin, experience and bonus labels up while a looping sound plays, and that animate the
 * level bar across level-ups. It fills score, tank, durability and rob text directly. Bonus labels
 * and reward items show only for positive amounts. When the bar finishes it may open the level-up
 * UI and the result-complete tab button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class U_Result_StatsPanel : UGUIContainer
{
    [SerializeField]
    private Text m_RankText;
    [SerializeField]
    private Image m_RankBar;

    [SerializeField]
    private Text m_Exp_Text;
    [SerializeField]
    private Text m_Bonus_Exp_Text;
    [SerializeField]
    private Text m_Legion_Bonus_Exp_Text;
    [SerializeField]
    private Text m_EXPMode_Bonus_Exp_Text;

    [SerializeField]
    private Text m_Coin_Text;
    [SerializeField]
    private Text m_Bonus_Coin_Text;
    [SerializeField]
    private Text m_EXPMode_Bonus_CoinText;

    [SerializeField]
    private U_RewardBonusItem m_RobGlodText;
    [SerializeField]
    private U_RewardBonusItem m_FuelText;
    [SerializeField]
    private U_RewardBonusItem m_MeritText;

    [SerializeField]
    private Text m_LastRobNum;

    [SerializeField]
    private Text m_TankNameText;
    [SerializeField]
    private Image m_DurabilityBar;
    [SerializeField]
    private Image m_DurabilityDamageBar;
    [SerializeField]
    private Text m_DurabilityText;
    [SerializeField]
    private RawImage m_TankIcon;

    [SerializeField]
    private Text m_WorldScoreText;
    [SerializeField]
    private Text m_7DayScoreText;
    [SerializeField]
    private Text m_SoloTopScoreText;

    [SerializeField]
    private Text m_WorldScorePlus;
    [SerializeField]
    private Text m_7DayScorePlus;

    [SerializeField]
    private RectTransform m_BestScroePanel;
    private UserGameStat mUserGameStat { get { return Client.Instance.MyGameStat; } }
    private TeamGameStat mGameStat { get { return Client.Instance.TeamGameStat; } }

    public void RefreshUI()
    {
        StartCoroutine(ShowAddEffect(m_Coin_Text, 0, mUserGameStat.GMoney, true));
        StartCoroutine(ShowAddEffect(m_Exp_Text, 0, mUserGameStat.ExpGain, true));
        // The level text starts at OldLevel and rises once per extra row of Exp.
        StartCoroutine(ShowAddRaito(m_RankBar, mUserGameStat.OldLevel, mUserGameStat.Exp));


        m_Bonus_Coin_Text.SetActive(mUserGameStat.GBonusMoney > 0);
        // The count-up starts only if the label is active in the hierarchy after the toggle;
        // otherwise its text is left unchanged.
        if (m_Bonus_Coin_Text.isActiveAndEnabled)
            StartCoroutine(ShowAddEffect(m_Bonus_Coin_Text, 0, mUserGameStat.GBonusMoney, true, true , false));

        m_Bonus_Exp_Text.SetActive(mUserGameStat.ExpBonus > 0);
        if (m_Bonus_Exp_Text.isActiveAndEnabled)
            StartCoroutine(ShowAddEffect(m_Bonus_Exp_Text, 0, mUserGameStat.ExpBonus, true, true , false));

        m_Legion_Bonus_Exp_Text.SetActive(mUserGameStat.LegionExpBonus > 0);
        if (m_Legion_Bonus_Exp_Text.isActiveAndEnabled)
            StartCoroutine(ShowAddEffect(m_Legion_Bonus_Exp_Text, 0, mUserGameStat.LegionExpBonus, true, false , true));

        m_EXPMode_Bonus_Exp_Text.SetActive(mUserGameStat.ExpModeBonus>0);
        // Exp-mode bonuses test the value directly and pass expMode for a localized prefix, with
        // no plus sign.
        if (mUserGameStat.ExpModeBonus > 0)
            StartCoroutine(ShowAddEffect(m_EXPMode_Bonus_Exp_Text, 0, mUserGameStat.ExpModeBonus, false, false, false, true));
        m_EXPMode_Bonus_CoinText.SetActive(mUserGameStat.GExpModeBonusMoney > 0);
        if (mUserGameStat.GExpModeBonusMoney > 0)
            StartCoroutine(ShowAddEffect(m_EXPMode_Bonus_CoinText, 0, mUserGameStat.GExpModeBonusMoney, false, false, false, true));

        ShowRobEffect(m_MeritText, mUserGameStat.RobScore);
        ShowRobEffect(m_FuelText, mUserGameStat.GFuel);
        ShowRobEffect(m_RobGlodText, mUserGameStat.GGold);

        //New Score
        int localScore = mUserGameStat.IsRankRecord ? mUserGameStat.Score : 0;

        int worldScore = mUserGameStat.Global_Score;
        int sevenDayScore = mUserGameStat.Self_7_Score;

        // Negative totals display as 0.
        m_WorldScoreText.text = (worldScore < 0 ? 0 : worldScore).ToString();
        m_7DayScoreText.text = (sevenDayScore < 0 ? 0 : sevenDayScore).ToString();
        m_SoloTopScoreText.text = mUserGameStat.HighScore.ToString();

        m_WorldScorePlus.text = "+" + localScore;
        m_7DayScorePlus.text = "+" + localScore;
        m_BestScroePanel.SetActive(mUserGameStat.IsNewHighScroe);

        m_TankNameText.text = Localization2.GetLang(MainGame.RefTank.TankId);

        uGUITools.UGuiLoadingIcon(m_TankIcon, MainGame.RefTank.TankId, Vector2.one * 200);

        m_DurabilityText.text = string.Format("{0}%",mUserGameStat.NowDurability);
        // Bar width is 200 times the durability fraction, e.g. 75 gives width 150 and the text
        // 75%.
        m_DurabilityBar.rectTransform.sizeDelta = new Vector2(200 * (mUserGameStat.NowDurability * 0.01f) , m_DurabilityBar.rectTransform.sizeDelta.y);

        m_LastRobNum.text = string.Format(Localization2.Localize("inf019"), mUserGameStat.HaveRob);
    }

    public void ShowRobEffect(U_RewardBonusItem item, int num)
    {
        // Positive amounts show the item and count up with a plus sign; zero or less hides it.
        if(num > 0)
        {
            item.Show();
            StartCoroutine(ShowAddEffect(item.Text, 0, num, true));
        }
        else
        {
            item.ObjectEnable = false;
        }

    }

    public IEnumerator ShowAddEffect(Text label, int startNum, int finalNum, bool showadd = false, bool showBonus = false , bool legionBouns = false , bool expMode = false)
    {
        // The sign is remembered and stripped; a negative value shows as - plus the number,
        // replacing any prefix text built before it.
        bool minus = finalNum < 0;
		finalNum = Mathf.Abs(finalNum);
        SoundUnit mAddSound = PlayLoopAudio("exp_gain_new");
        if (finalNum >= 0)
        {
			float n = startNum != 0 ? startNum : 0;
			// The step is a twelfth of the target rounded up, so there are about 12 updates:
			// finalNum 100 steps by 9 through 0, 9, ..., 99. A target of 0 skips the loop.
			float add = Mathf.Ceil(finalNum / 12.0f);
			while (n < finalNum)
			{
				label.text = string.Empty;
				label.text += expMode ? Localization2.GetLang("mod014") : string.Empty;
				label.text += legionBouns ? Localization2.GetLang("inf141") : string.Empty;
				label.text += showBonus ? "BONUS " : string.Empty;
				if (minus)
                {
                    label.text = "-";
                }
                else
                {
                    label.text += showadd ? "+" : string.Empty;
                }
				// N0 adds group separators and no decimals, e.g. 1234 shows as 1,234 in an English
				// culture.
				label.text += n.ToString("N0");
				yield return new WaitForSeconds(0.01f);
				n += add;
			}
			// The loop only shows values below the target, so the exact final number is written
			// here.
			label.text = string.Empty;
			label.text += expMode ? Localization2.GetLang("mod014") : string.Empty;
			label.text += legionBouns ? Localization2.GetLang("inf141") : string.Empty;
			label.text += showBonus ? "BONUS " : string.Empty;
			if (minus)
			{
				label.text = "-";
			}
			else
			{
				label.text += showadd ? "+" : string.Empty;
			}
			label.text += finalNum.ToString("N0");
		}

        // PlayLoopAudio returns null when sound is off, hence the guard.
        if (mAddSound != null)
        {
            mAddSound.Stop();
        }
    }

    IEnumerator ShowAddRaito(Image slider, int level, int[,] expPair)
    {
        // Each expPair row is a (progress, needed) pair; every row after the first is a level
        // gained, so the bar restarts empty and the level text goes up.
        int pairCount = expPair.GetLength(0);
        bool mShowLevelUp = false;
        for (int i = 0; i < pairCount; i++)
        {
            int target = expPair[i, 0];
            int total = expPair[i, 1];
            if (i != 0)
            {
                level++;
                mShowLevelUp = true;
                slider.fillAmount = 0;
            }
            m_RankText.text = level.ToString();



            float ratio = 0;
            float targetRatio = Mathf.Clamp01((float)target / total);
            // Each row takes about 30/pairCount steps of 0.03 s, so the whole bar runs about 30
            // steps for any number of levels; e.g. 2 rows with 50/100 step by 0.5/15 for 15 steps.
            float addRatio = targetRatio / (30f / pairCount);
            while (ratio < targetRatio)
            {
                // At level 30 the steps are skipped and the bar jumps to its target.
                if (level == 30)
                {
                    break;
                }
                slider.fillAmount = ratio;
                ratio += addRatio;
                yield return new WaitForSeconds(0.03f);
            }
            slider.fillAmount = targetRatio;
			
		}
		// The level-up UI opens only after the whole animation, and only if expPair had more than
		// one row.
		if (mShowLevelUp)
		{
			NewLevelUpUI.OpenUI();
		}

		if (U_NewResultComplete.isOpen)
		{
			UGUISingleton<U_NewResultComplete>.Instance.ShowTabButton();
		}
    }

    private SoundUnit PlayLoopAudio(string clipPath)
    {
        if (!Option.SoundEnable) return null;
        return SoundMgr.PlayLoopSfx2D(clipPath);
    }
}
