/*
 * Points the battle tutorial at the settings control. Show finds the object tagged BattleSetting,
 * moves the instruction panel onto its centre, reveals the step through the canvas group's alpha
 * and starts the click tween. Hide sets alpha back to 0 and stops the tween.
 */
using UnityEngine;

public class BattleTutorial_ClickSetting : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
{
    #region SerializeField

    [SerializeField]
    private CanvasGroup m_SelfPanel;

    [SerializeField]
    private RectTransform m_InstructionPanel;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_ClickTween;

    #endregion //SerializeField

    #region IBattleTutorialStep

    public BattleTutorialPanel.TutorialType tutorialType
    {
        get
        {
            return BattleTutorialPanel.TutorialType.ClickSetting;
        }
    }

    public bool isOpen
    {
        get
        {
            // Visibility is read from alpha alone, so isOpen is true only after Show runs to its
            // end; an early return on a missing tag leaves it false.
            return m_SelfPanel.alpha == 1;
        }
    }

    public void Show()
    {
        if (BattleTutorialPanel.Instance.isFirstTutorial)
        {
            UGUISingleton<U_TankInput>.Instance.SetControlVisible(true, true);
        }

        GameObject target = GameObject.FindGameObjectWithTag("BattleSetting"); //標籤需要在這個物件上設定
        if(target == null)
        {
            Debug.LogError("BattleTutorial_ClickSetting, Show error, target game object is not found, tag : BattleSetting");
            return;
        }
		
        // Matching world position puts the panel on the target's pivot first; the GetCenterOffset
        // shift in anchored space then moves it onto the target's centre.
        m_InstructionPanel.position = target.transform.position;
        m_InstructionPanel.anchoredPosition += BattleTutorialPanel.GetCenterOffset(target.transform as RectTransform);

        m_SelfPanel.alpha = 1;

        m_ClickTween.Play();
    }

    public void Hide()
    {
        m_SelfPanel.alpha = 0;
        m_ClickTween.Stop();
    }

    #endregion //IBattleTutorialStep
}
