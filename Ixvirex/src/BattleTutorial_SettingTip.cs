/*
 * Shows the settings-menu tip, which highlights two tagged UI elements at once, BattleSettingMove
 * and BattleSettingResume. Show forces a canvas layout pass. For each target, Alignment copies its
 * position and size onto a panel and its mask and shifts both onto its centre. The step is then
 * revealed by alpha and both tweens start. Hide sets alpha to 0 and stops both tweens.
 */
using UnityEngine;

public class BattleTutorial_SettingTip : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
{
    #region SerializeField

    [SerializeField]
    private CanvasGroup m_SelfPanel;

    [SerializeField]
    private RectTransform m_MovePanel;

    [SerializeField]
    private RectTransform m_ResumePanel;

    [SerializeField]
    private RectTransform m_MoveMask;

    [SerializeField]
    private RectTransform m_ResumeMask;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_MoveTween;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_ResumeTween;

    #endregion //SerializeField

    #region IBattleTutorialStep

    public BattleTutorialPanel.TutorialType tutorialType
    {
        get
        {
            return BattleTutorialPanel.TutorialType.SettingTip;
        }
    }

    public bool isOpen
    {
        get
        {
            return m_SelfPanel.alpha == 1;
        }
    }

    public void Show()
    {
        // Layout is flushed first so the positions and sizeDelta that Alignment reads reflect the
        // current layout rather than values from before a rebuild.
        Canvas.ForceUpdateCanvases();

        Alignment(m_MovePanel, m_MoveMask, "BattleSettingMove");
        Alignment(m_ResumePanel, m_ResumeMask, "BattleSettingResume");
        m_SelfPanel.alpha = 1;

        m_MoveTween.Play();
        m_ResumeTween.Play();
    }

    public void Hide()
    {
        m_SelfPanel.alpha = 0;
        m_MoveTween.Stop();
        m_ResumeTween.Stop();
    }

    #endregion //IBattleTutorialStep

    #region Private Methods

    /// <summary>
    /// Moves obj and objMask onto the tagged target together. A missing tag only logs and leaves
    /// that pair where it was, and Show still goes on to reveal the step.
    /// </summary>
    private void Alignment(RectTransform obj, RectTransform objMask, string alignmentTag)
    {
        GameObject target = GameObject.FindGameObjectWithTag(alignmentTag); //標籤需要在這個物件上設定
        if (target == null)
        {
            Debug.LogError("BattleTutorial_Controller, Show error, target game object is not found, tag : " + alignmentTag);
            return;
        }

        RectTransform targetRectTrans = target.transform as RectTransform;

        obj.position = targetRectTrans.position;
        objMask.position = targetRectTrans.position;
        // sizeDelta is measured relative to the anchors, so copying it gives a matching size only
        // when the panel, mask and target use comparable anchor setups.
        obj.sizeDelta = targetRectTrans.sizeDelta;
        objMask.sizeDelta = targetRectTrans.sizeDelta;

        Vector2 offset = BattleTutorialPanel.GetCenterOffset(targetRectTrans);
        obj.anchoredPosition += offset;
        objMask.anchoredPosition += offset;
    }

    #endregion //Private Methods
}
