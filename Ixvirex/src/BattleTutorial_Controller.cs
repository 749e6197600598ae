/*
 * Shows the movement-control step of the battle tutorial. On the first tutorial, Show makes the
 * tank controls visible with the second flag off. It then places the instruction panel on the
 * object tagged BattleController, sets alpha to 1 and starts the four arrow tweens. Hide sets
 * alpha to 0 and stops all four tweens.
 */
using UnityEngine;

public class BattleTutorial_Controller : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
{
    #region SerializeField

    [SerializeField]
    private CanvasGroup m_SelfPanel;

    [SerializeField]
    private RectTransform m_InstructionPanel;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_UpArrow;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_DownArrow;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_RightArrow;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_LeftArrow;

    #endregion //SerializeField

    #region IBattleTutorialStep

    public BattleTutorialPanel.TutorialType tutorialType
    {
        get
        {
            return BattleTutorialPanel.TutorialType.Controller;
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
            // Unlike the settings and fire steps, this step passes false as the second flag; what
            // each flag selects is decided inside U_TankInput.
            UGUISingleton<U_TankInput>.Instance.SetControlVisible(true, false);
        }

        GameObject target = GameObject.FindGameObjectWithTag("BattleController"); //標籤需要在這個物件上設定
        if (target == null)
        {
            Debug.LogError("BattleTutorial_Controller, Show error, target game object is not found, tag : BattleController");
            return;
        }

        // Only world position is copied, with no GetCenterOffset shift, so the panel sits on the
        // target's pivot rather than its centre.
        m_InstructionPanel.position = target.transform.position;

        m_SelfPanel.alpha = 1;

        m_UpArrow.Play();
        m_DownArrow.Play();
        m_RightArrow.Play();
        m_LeftArrow.Play();
    }

    public void Hide()
    {
        m_SelfPanel.alpha = 0;
        m_UpArrow.Stop();
        m_DownArrow.Stop();
        m_RightArrow.Stop();
        m_LeftArrow.Stop();
    }

    #endregion //IBattleTutorialStep
}
