/*
 * Runs a three-step beginner tutorial panel. ShowMission1 shows the panel at step 0. Each later
 * call reveals the next mission sub-panel and plays the tween of the previous one, and that
 * tween's completion handler hides its sub-panel. missionStep makes calls that come out of order
 * do nothing, and the IsPlaying checks ignore a step asked for while the previous tween is still
 * running.
 */
using UnityEngine;

public class BeginnerMission : MonoBehaviour
{
    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private dfPanel m_Mission1;
    [SerializeField]
    private dfPanel m_Mission2;
    [SerializeField]
    private dfPanel m_Mission3;

    [SerializeField]
    private dfTweenGroup m_Mission1Tween;
    [SerializeField]
    private dfTweenGroup m_Mission2Tween;
    [SerializeField]
    private dfTweenGroup m_Mission3Tween;

    /// <summary>
    /// Holds -1 until ShowMission1 runs, then 0, 1 and 2 as each mission is revealed.
    /// CloseMissionPanel does not move it past 2.
    /// </summary>
    private int missionStep = -1;

    void Awake()
    {
        m_Mission1Tween.TweenCompleted += m_Mission1Tween_TweenCompleted;
        m_Mission2Tween.TweenCompleted += m_Mission2Tween_TweenCompleted;
        m_Mission3Tween.TweenCompleted += m_Mission3Tween_TweenCompleted;
    }

    void OnDestroy()
    {
        m_Mission1Tween.TweenCompleted -= m_Mission1Tween_TweenCompleted;
        m_Mission2Tween.TweenCompleted -= m_Mission2Tween_TweenCompleted;
        m_Mission3Tween.TweenCompleted -= m_Mission3Tween_TweenCompleted;
    }

    public void SetMissionVisible(bool visible)
    {
        m_SelfPanel.IsVisible = visible;
    }

    public void ShowMission1()
    {
        SetMissionVisible(true);
        missionStep = 0;
    }

    public void ShowMission2()
    {
        if (missionStep == 0)
        {
            m_Mission2.IsVisible = true;
            m_Mission1Tween.Play();
            missionStep = 1;
        }
    }

    public void ShowMission3()
    {
        // The request is dropped, not queued, while the first tween runs, so the caller has to
        // call again after the tween completes.
        if (m_Mission1Tween.IsPlaying) return;

        if (missionStep == 1)
        {
            m_Mission3.IsVisible = true;
            m_Mission2Tween.Play();
            missionStep = 2;
        }
    }

    public void CloseMissionPanel()
    {
        // If this is called again later, missionStep is still 2, so the third tween is played
        // again.
        if (m_Mission2Tween.IsPlaying) return;

        if (missionStep == 2)
        {
            m_Mission3Tween.Play();
        }
    }


    private void m_Mission1Tween_TweenCompleted(dfTweenPlayableBase sender)
    {
        m_Mission1.IsVisible = false;
    }

    private void m_Mission2Tween_TweenCompleted(dfTweenPlayableBase sender)
    {
        m_Mission2.IsVisible = false;
    }

    private void m_Mission3Tween_TweenCompleted(dfTweenPlayableBase sender)
    {
        // The third tween hides the whole panel, not only its sub-panel, which ends the tutorial
        // display.
        SetMissionVisible(false);
    }
}
