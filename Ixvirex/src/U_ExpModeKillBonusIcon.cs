/*
 * Shows a row of kill-bonus icons up to the current bonus level and animates a "+score" label
 * through a looping tween cycle. PlayBonus turns on the icons, sets the label text and where it
 * will slide to, then starts the bottom-to-top and color tweens. When the color tween finishes in
 * reverse, the right-to-left slide starts. OnRToLPosTweenCompleted adds the score through
 * U_ExpModeUIMgr.BonusScore and plays the color tween forward while moving the label down. The
 * forward completion then resets the label for the next PlayBonus. m_BonusPending tracks a bonus
 * whose score has not yet been added.
 */
using UnityEngine;
using System.Collections.Generic;
using DaikonForge.Tween.Components;
using UnityEngine.UI;
public class U_ExpModeKillBonusIcon : MonoBehaviour
{
    [SerializeField]
    RectTransform m_ScoreRectTrans;
    [SerializeField]
    Text m_ScoreText;
    [SerializeField]
    TweenColorProperty m_ScoreTweenColor;
    [SerializeField]
    TweenVector2Property m_ScoreTweenBToTPos;
    [SerializeField]
    TweenVector2Property m_ScoreTweenRToLPos;

    /// <summary>
    /// Icons in display order. PlayBonus activates the first bonusLevel entries and replays the
    /// tween only on the last one shown.
    /// </summary>
    public List<TweenComponentGroup> KillIconList = new List<TweenComponentGroup>();
    
    [SerializeField]
    float m_TweenR = -290;
    [SerializeField]
    float m_TweenSpace = 48;

    /// <summary>
    /// Set by PlayBonus and cleared by OnRToLPosTweenCompleted, which is where the bonus score is
    /// added.
    /// </summary>
    bool m_BonusPending;
    // Use this for initialization
    void Awake()
    {
        // Color-tween completion drives the cycle. A reverse run hands off to the right-to-left
        // slide, and a forward run prepares the label for the next PlayBonus.
        m_ScoreTweenColor.TweenCompleted += (TweenPlayableComponent tween) =>
        {
            if (m_ScoreTweenColor.PlayDirection == DaikonForge.Tween.TweenDirection.Reverse)
            {
                m_ScoreTweenRToLPos.Play();
            }
            else if (m_ScoreTweenColor.PlayDirection == DaikonForge.Tween.TweenDirection.Forward)
            {
                // The forward run ends the cycle. The label goes back to its start below the
                // origin, and the color tween is set to reverse so the next PlayBonus plays it
                // that way. The rise tween is also aimed from that start up to the origin.
                m_ScoreRectTrans.anchoredPosition = new Vector2(0,-35);
                m_ScoreTweenColor.PlayDirection = DaikonForge.Tween.TweenDirection.Reverse;
                m_ScoreTweenBToTPos.StartValue = m_ScoreRectTrans.anchoredPosition;
                m_ScoreTweenBToTPos.EndValue = Vector2.zero;
            }


        };

        m_ScoreTweenRToLPos.TweenCompleted += OnRToLPosTweenCompleted;
    }

    /// <summary>
    /// Only hides the icons. The score tweens keep running and m_BonusPending keeps its value.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < KillIconList.Count; i++)
        {
            KillIconList[i].gameObject.SetActive(false);
        }
    }
    public void PlayBonus(int bonusLevel,bool forceRefresh = false)
    {
        // Caps the display at 6 icons. U_ExpModeUIMgr can pass 7 when forceRefresh is set.
        if (bonusLevel > 6)
        {
            bonusLevel = 6;
        }
        for (int i = 0; i < KillIconList.Count; i++)
        {
                KillIconList[i].gameObject.SetActive(i < bonusLevel);
                if (i == bonusLevel - 1)
                {
                    KillIconList[i].Play();
                }

        }
        // Level 0 leaves every icon hidden and shows no label or score.
        if (bonusLevel == 0)
        {
            return;
        }
        // forceRefresh only syncs the icons, as U_ExpModeUIMgr.InitValue does when it restores
        // state. No text, sound, message or score is produced.
        if (forceRefresh == false)
        {
            // ComboExp is indexed by level minus 1, so level 3 shows "+" plus ComboExp[2]. The
            // table needs at least bonusLevel entries.
            m_ScoreText.text = U_ExpModeUIMgr.ComboExp == null ? "+ 150" : ("+"+U_ExpModeUIMgr.ComboExp[bonusLevel - 1]);
            // Example with the default fields: level 3 gives -290 - 48 * 2 = -386.
            m_ScoreTweenRToLPos.EndValue = new Vector2(m_TweenR - m_TweenSpace * (bonusLevel - 1), 0);
            // If an earlier bonus is still animating and its score has not been added, add it now,
            // before the tweens restart for the new bonus.
            if (m_BonusPending && (m_ScoreTweenBToTPos.IsPlaying || m_ScoreTweenRToLPos.IsPlaying || m_ScoreTweenColor.IsPlaying))
            {
                U_ExpModeUIMgr.Instance.BonusScore();
            }
            m_BonusPending = true;

            m_ScoreTweenBToTPos.Play();
            m_ScoreTweenColor.Play();
            SoundMgr.PlaySfx2D("ExpMode_KillBonus");

            if (MonoSingleton<U_BattleMsgManager>.Instance != null)
            {
                // bonusLevel * 5 matches the five kills per level used by
                // U_ExpModeUIMgr.RefreshUI.
                MonoSingleton<U_BattleMsgManager>.Instance.AddExpModeMsg(bonusLevel * 5, U_ExpModeUIMgr.ComboExp == null ? 150 : U_ExpModeUIMgr.ComboExp[bonusLevel - 1]);
            }

        }

    }

    /// <summary>
    /// Ends the slide. It adds the pending score, then fades forward while moving straight down
    /// from the current spot to the slide's x at -35.
    /// </summary>
    public void OnRToLPosTweenCompleted(TweenPlayableComponent tween)
    {
        m_ScoreTweenColor.PlayDirection = DaikonForge.Tween.TweenDirection.Forward;
        m_ScoreTweenBToTPos.StartValue = m_ScoreRectTrans.anchoredPosition;
        m_ScoreTweenBToTPos.StartValue = m_ScoreRectTrans.anchoredPosition;
        m_ScoreTweenBToTPos.EndValue = new Vector2(m_ScoreTweenRToLPos.EndValue.x, -35);
        m_BonusPending = false;
        U_ExpModeUIMgr.Instance.BonusScore();
        m_ScoreTweenColor.Play();
        m_ScoreTweenBToTPos.Play();
    }
}
