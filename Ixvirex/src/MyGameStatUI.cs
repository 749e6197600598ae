/*
 * Drives the personal result screen. Awake measures the exp bar and hides the stat labels. Start
 * waits until Client.Instance.MyGameStat is set, fills the counters, shows only the rows used by
 * the current game mode, and splits exp and money between battle and VIP. It then runs ScoreRunner
 * and ExpBarRunner one after the other. ScoreRunner counts the score up and may show the ace mark;
 * ExpBarRunner fills the bar level by level and opens LevelUpUI when the level changed. OnDestroy
 * clears the client's game stats.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class MyGameStatUI : MonoBehaviour
{
    public UILabel Destroied;
    public UILabel Assisted;
    public UILabel Damaged;
    public UILabel BaseDamaged;
    public UILabel Captured;
    public UILabel Mission;
    public UILabel Death;
	
    public UILabel Score;
    public UILabel ExpGainByBattle;
    public UILabel ExpGainByVip;
    public UILabel ExpGain;
    public UILabel GMoneyByBattle;
    public UILabel GMoneyByVip;
    public UILabel GMoney;
    public UILabel ExpBlock;
	
    public GameObject Ace;
    public UISprite RankNow;
    public UISprite RankNext;
    public UISprite ExpBackground;
    public UISprite ExpOld;
    public UISprite ExpNow;
    public UIButton Continue;

    public UIGrid Grid;
    public GameObject ItemDestroyed;
    public GameObject ItemAssisted;
    public GameObject ItemDamaged;
    public GameObject ItemBaseDamaged;
    public GameObject ItemCaptured;
    public GameObject ItemMission;
    public GameObject ItemDeath;
	
	/// <summary>
	/// Width of a full exp bar in local scale units. Awake replaces the initial value, and every
	/// bar fill is a fraction of this width.
	/// </summary>
	float mExpBarWidth = 280;

    void Awake()
    {
		// Bar widths are carried in localScale.x (see SetSpriteWidth), so the background's x scale
		// is the width of a full bar.
		mExpBarWidth = ExpBackground.transform.localScale.x;
        ShowText(false);
    }

    IEnumerator Start()
    {
        if (Continue != null)
        {
            // Destroying the screen also clears the client's game stats through OnDestroy; the
            // pop-up is closed afterwards.
            UIEventListener.Get(Continue.gameObject).onClick += (go) =>
            {
                Destroy(this.gameObject);
                PopManager.ClosePopUI();
            };
        }

        while (Client.Instance.MyGameStat == null) yield return null;
        // The stat arrives from the client at some later point, and the loop above waits one frame
        // at a time until it is set.
        UserGameStat stat = Client.Instance.MyGameStat;

        Destroied.text = stat.KillCount.ToString();
        Assisted.text = stat.AssistKillCount.ToString();
        Damaged.text = stat.TotalDamage.ToString();
        BaseDamaged.text = stat.TotalBaseDamage.ToString();
        Captured.text = stat.CampOccupiedCount.ToString();
        Death.text = stat.Dead.ToString();
        Mission.text = "--";

        ShowItemByGameMode();
        // The label starts at zero because ScoreRunner counts up to the real score.
        Score.text = "0";

        // While the VIP expiry is still ahead of the current time, each gain is split in half and
        // the odd unit goes to VIP. For example, ExpGain 7 shows 3 by battle and 4 by VIP.
        // Otherwise the whole gain is shown as battle and VIP shows 0.
        if (Ixvirex.Utility.GetDateTime(Client.Instance.SessionInfo.VipExpire).ToLocalTime() > System.DateTime.Now)
        {
            ExpGainByBattle.text = (stat.ExpGain / 2).ToString();
            ExpGainByVip.text = (stat.ExpGain - (stat.ExpGain / 2)).ToString();
            GMoneyByBattle.text = (stat.GMoney / 2).ToString();
            GMoneyByVip.text = (stat.GMoney - (stat.GMoney / 2)).ToString();
        }
        else
        {
            ExpGainByBattle.text = stat.ExpGain.ToString();
            ExpGainByVip.text = "0";
            GMoneyByBattle.text = stat.GMoney.ToString();
            GMoneyByVip.text = "0";
        }
        ExpGain.text = stat.ExpGain.ToString();
        GMoney.text = stat.GMoney.ToString();

        ShowText(true);

        // Exp held before the battle, drawn against the first row's total, stat.Exp[0, 1].
        int oldExp = (int)Client.Instance.OldExp;

        SetRank(RankNow, stat.OldLevel);
        SetRank(RankNext, stat.OldLevel + 1);

        // Each row of Exp is a (target, total) pair, and row 0 belongs to the old level. For
        // example, 150 exp out of 600 gives a ratio of 0.25, so the old-exp bar fills a quarter of
        // the width.
        float curRatio = Mathf.Clamp01(((float)oldExp) / stat.Exp[0, 1]);
        SetSpriteWidth(ExpOld.transform, mExpBarWidth * curRatio);
        SetSpriteWidth(ExpNow.transform, 0);

        ExpBlock.text = string.Format("({0:0}/{1:0})", oldExp, stat.Exp[0, 1]);

        // The score count-up finishes before the exp bar starts to fill.
        yield return StartCoroutine(ScoreRunner(stat.Score));

        yield return StartCoroutine(ExpBarRunner(oldExp, stat.OldLevel, stat.CurrentLevel, stat.Exp));
    }
	
	/// <summary>
	/// Hides every stat row, then shows the set for the current mode, so a mode not listed leaves
	/// all rows hidden. The grid is sorted and repositioned so the visible rows close up.
	/// </summary>
	void ShowItemByGameMode()
	{
		ItemDestroyed.SetActive(false);
		ItemAssisted.SetActive(false);
		ItemDamaged.SetActive(false);
        ItemBaseDamaged.SetActive(false);
        ItemCaptured.SetActive(false);
        ItemMission.SetActive(false);
        ItemDeath.SetActive(false);

        switch (Client.Instance.InGameMode)
        {
            case GameMode.Destroy:
                ItemDestroyed.SetActive(true);
				ItemAssisted.SetActive(true);
				ItemDamaged.SetActive(true);
			    ItemDeath.SetActive(true);
                break;

            case GameMode.CampOnly:
                ItemDestroyed.SetActive(true);
				ItemAssisted.SetActive(true);
				ItemDamaged.SetActive(true);
                ItemCaptured.SetActive(true);
                break;

            case GameMode.BaseAndCamp:
                ItemDestroyed.SetActive(true);
				ItemAssisted.SetActive(true);
				ItemDamaged.SetActive(true);
                ItemBaseDamaged.SetActive(true);
                ItemCaptured.SetActive(true);
                break;
		}
		
		Grid.sorted = true;
		Grid.Reposition();
	}

    /// <summary>
    /// Waits one second, then stops if the score is zero. Otherwise it counts the Score label up to
    /// myScore with a looping sound. Afterwards, if this team has more points than the rival and
    /// myScore equals the top score in the team details, it shows the ace mark with its own sound.
    /// </summary>
    IEnumerator ScoreRunner(int myScore)
    {
        yield return new WaitForSeconds(1);
        if (myScore == 0)
        {
            yield break;
        }
		
		AudioSource audio = PlayLoopAudio("Sound/Effect/score_new");
		
        float s = 0;
        while (s < myScore)
        {
            Score.text = s.ToString("0");
            // The int overload of Random.Range excludes its upper bound, so this always adds 1. A
            // score of 300 therefore takes 300 frames to count.
            s += Random.Range(1, 2);
            yield return 0;
        }
        Score.text = myScore.ToString();
		
		if(audio != null)
		{
			audio.Stop();
		}
        if (Client.Instance.TeamGameStat != null)
        {
            int my = 0;
            int rival = 0;
            // Every key other than MainGame.TeamID counts as the rival, so with several other
            // teams the last one read decides rival.
            foreach (var teamScore in Client.Instance.TeamGameStat.TeamScore)
            {
                if (teamScore.Key == MainGame.TeamID)
                {
                    my = teamScore.Value;
                }
                else
                {
                    rival = teamScore.Value;
                }
            }

            if (my > rival)
            {
				// Max runs over every entry in Details, so a tie with another player's top score
				// also shows the ace.
				int topScore = Client.Instance.TeamGameStat.Details.Values.Max(stat => stat.Score);				
				if (topScore == myScore)
				{
					yield return new WaitForSeconds(0.5f);
					this.Ace.SetActive(true);
					if (MonoSingleton<SoundEffectManager>.Instance != null)
					{
						SoundEffectManager.Play("Sound/Effect/best3", Vector3.zero);
					}
					yield return new WaitForSeconds(1);
				}
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each row i of expPair is the level oldLevel + i, holding the exp reached there (target) and
    /// the exp that level needs (total). The new bar grows by 1% of the width every 0.02 s from cur
    /// up to target. For example, 150/600 to 450 goes from 0.25 to 0.75 in 50 steps, about one
    /// second. Rows after the first step the rank sprites up with a pulse and hide the old-exp
    /// overlay. A table without exactly two columns ends the run at once.
    /// </summary>
    IEnumerator ExpBarRunner(int oldExp, int oldLevel, int newLevel, int[,] expPair)
    {
        if (expPair.GetLength(1) != 2)
        {
            yield break;
        }

        if (oldExp < 0)
        {
            oldExp = 0;
        }

        int pairCount = expPair.GetLength(0);

        int cur = oldExp;
        
		AudioSource audio = PlayLoopAudio("Sound/Effect/exp_gain_new");
		
        for (int i = 0; i < pairCount; i++)
        {
			if(i != 0)
			{
				SetRank(RankNow, oldLevel + i, true);
				SetRank(RankNext, oldLevel + i + 1, true);
			}
			
            int target = expPair[i, 0];
            int total = expPair[i, 1]; // == 0 means already max level

            // A zero total sets cur and total to target, so a positive target draws the bar full
            // without animating it.
            if (total == 0)
            {
                cur = target;
                total = target;
            }

            float ratio = Mathf.Clamp01(((float)cur) / total);
            float targetRatio = Mathf.Clamp01(((float)target) / total);
            if (i == 0)
            {
                SetSpriteWidth(ExpOld.transform, mExpBarWidth * ratio);
            }
            else
            {
                ExpOld.gameObject.SetActive(false);
            }
            while (ratio < targetRatio)
            {
                SetSpriteWidth(ExpNow.transform, mExpBarWidth * ratio);
                ExpBlock.text = string.Format("({0:0}/{1:0})", total * ratio, total);
                ratio = Mathf.Clamp01(ratio + 0.01f);
                yield return new WaitForSeconds(0.02f);
            }
            // The loop writes the label before each step and stops short of the target or skips
            // entirely, so the exact target is written here.
            ExpBlock.text = string.Format("({0:0}/{1:0})", target, total);

            // Only the first row starts from the old exp; every later level fills from empty.
            cur = 0;
        }
        // LevelUpUI opens only after all rows have played.
        if (oldLevel != newLevel)
        {
            LevelUpUI.Initial(oldLevel, newLevel);
        }
		if(audio != null)
		{
			audio.Stop();
		}
    }

    /// <summary>
    /// Returns null when sound is off or the clip does not load as an AudioClip, which is why
    /// callers check before calling Stop. Both runners share this object's single AudioSource, so a
    /// later call replaces the clip of an earlier one.
    /// </summary>
    AudioSource PlayLoopAudio(string clipPath)
    {
        if (!Option.SoundEnable)
        {
            return null;
        }
		
		AudioClip clip = Resources.Load(clipPath) as AudioClip;
		if(clip == null)
		{
			return null;
		}

		AudioSource audio = this.GetComponent<AudioSource>();
		if (audio == null)
		{
			audio = this.gameObject.AddComponent<AudioSource>();
		}

		audio.clip = clip;
		audio.loop = true;
		audio.Play();
		return audio;
    }
	
	/// <summary>
	/// Width is stored in the local x scale, so w replaces localScale.x directly.
	/// </summary>
	void SetSpriteWidth(Transform t, float w)
	{
		Vector3 size = t.localScale;
		size.x = w;
		t.localScale = size;
	}

    /// <summary>
    /// Public and static, and GameStatPlayer calls it too. It sets "lv_" plus the two-digit rank
    /// only when the atlas has that sprite. Otherwise nothing changes, so a rank beyond the last
    /// sprite keeps the previous icon.
    /// </summary>
    public static void SetRank(UISprite sprite, int rank, bool playAnimation = false)
    {
        string rankKey = "lv_" + rank.ToString("00");
        if (sprite.atlas.GetSprite(rankKey) != null)
        {
            sprite.spriteName = rankKey;
            sprite.MakePixelPerfect();
			
			// The pulse uses the scale measured after MakePixelPerfect: it grows to 1.25 times
			// that scale over 0.2 s, then returns to it over 0.2 s.
			if(playAnimation)
			{
				Vector3 size = sprite.transform.localScale;
				TweenScale tw = TweenScale.Begin(sprite.gameObject, 0.2f, size * 1.25f);
				tw.onFinished = (t)=>{
					TweenScale.Begin(sprite.gameObject, 0.2f, size);	
				};
			}
        }
    }
	
	/// <summary>
	/// Toggles the stat count labels so they stay hidden until Start has filled them.
	/// </summary>
	void ShowText(bool b)
	{
		Destroied.gameObject.SetActive(b);
        Assisted.gameObject.SetActive(b);
        Damaged.gameObject.SetActive(b);
        BaseDamaged.gameObject.SetActive(b);
        Captured.gameObject.SetActive(b);
        Mission.gameObject.SetActive(b);
	}

    /// <summary>
    /// The client's game stats are reset whenever this screen is destroyed, whether through
    /// Continue or any other way.
    /// </summary>
    void OnDestroy()
    {
        Client.Instance.ClearGameStat();
    }
}
