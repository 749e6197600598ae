/*
 * Highlights the fire button in the battle tutorial, aimed at the object tagged BattleFire. Show
 * centres the instruction panel on that object, reveals the step by alpha and starts the click
 * tween; Hide undoes both.
 */
using UnityEngine;

public class BattleTutorial_Fire : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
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
            return BattleTutorialPanel.TutorialType.Fire;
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
        if (BattleTutorialPanel.Instance.isFirstTutorial)
        {
            // This runs before the tag lookup, so the controls are made visible even when the
            // target is missing and the step stays hidden.
            UGUISingleton<U_TankInput>.Instance.SetControlVisible(true, true);
        }

        GameObject target = GameObject.FindGameObjectWithTag("BattleFire"); //標籤需要在這個物件上設定
        if (target == null)
        {
            Debug.LogError("BattleTutorial_Controller, Show error, target game object is not found, tag : BattleFire");
            return;
        }

        m_InstructionPanel.position = target.transform.position;
        // target.transform is cast to RectTransform, so the tagged object must be a UI element for
        // the centre offset to apply.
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
