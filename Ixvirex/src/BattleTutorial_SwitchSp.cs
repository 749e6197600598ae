/*
 * Drives the switch-special step of the battle tutorial. Show centres the instruction panel on the
 * object tagged BattleSwitchSp and plays the click tween. On the first tutorial it also shows the
 * mission panel and starts a wait coroutine. Once a switch press is seen, the instruction panel is
 * hidden and the check fade-in plays; its end plays the text fade-out, and that tween's end
 * reports the step complete. Hide stops any pending wait and the click tween.
 */
using UnityEngine;
using System.Collections;
using DaikonForge.Tween.Components;

public class BattleTutorial_SwitchSp : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
{
    #region SerializeField

    [SerializeField]
    private CanvasGroup m_SelfPanel;

    [SerializeField]
    private CanvasGroup m_MissionPanel;

    [SerializeField]
    private RectTransform m_InstructionPanel;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_ClickTween;

    [SerializeField]
    private TweenFloatProperty m_CheckFadeIn;

    [SerializeField]
    private TweenFloatProperty m_TextFadeOut;

    #endregion //SerializeField

    /// <summary>
    /// Kept so Hide can stop a pending wait; it is reset to null after stopping.
    /// </summary>
    private Coroutine m_WaitCoroutine;

    #region IBattleTutorialStep

    public BattleTutorialPanel.TutorialType tutorialType
    {
        get
        {
            return BattleTutorialPanel.TutorialType.SwitchSp;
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
        uGUITools.SetActive(m_InstructionPanel, true);
        // Hidden first; it becomes visible again only in the first-tutorial branch, which also
        // starts the wait.
        m_MissionPanel.alpha = 0;

        GameObject target = GameObject.FindGameObjectWithTag("BattleSwitchSp"); //標籤需要在這個物件上設定
        if (target == null)
        {
            Debug.LogError("BattleTutorial_Controller, Show error, target game object is not found, tag : BattleSwitchSp");
            return;
        }

        m_InstructionPanel.position = target.transform.position;
        m_InstructionPanel.anchoredPosition += BattleTutorialPanel.GetCenterOffset(target.transform as RectTransform);

        m_SelfPanel.alpha = 1;

        m_ClickTween.Play();

        if (BattleTutorialPanel.Instance.isFirstTutorial)
        {
            m_MissionPanel.alpha = 1;
            m_WaitCoroutine = StartCoroutine(CoWaitComplete());
        }
    }

    public void Hide()
    {
        if (m_WaitCoroutine != null)
        {
            StopCoroutine(m_WaitCoroutine);
            m_WaitCoroutine = null;
        }
        m_SelfPanel.alpha = 0;
        m_ClickTween.Stop();
    }

    #endregion //IBattleTutorialStep

    #region Unity Methods

    void Awake()
    {
        m_CheckFadeIn.TweenCompleted += m_CheckFadeIn_TweenCompleted;
        m_TextFadeOut.TweenCompleted += m_TextFadeOut_TweenCompleted;
    }

    #endregion //Unity Methods

    #region Private Methods

    IEnumerator CoWaitComplete()
    {
        // Because of this one-second delay, a press flag that is already set when the step opens
        // is acted on only after that second has passed.
        yield return new WaitForSeconds(1f);
        while (!BattleTutorialPanel.Instance.isSwitchSpClick)
        {
            yield return null; //等待按下SwitchSp
        }

        uGUITools.SetActive(m_InstructionPanel, false);
        // Completion is not reported here. It follows only after both fade tweens finish, through
        // the handlers subscribed in Awake.
        m_CheckFadeIn.Play();
    }

    void m_CheckFadeIn_TweenCompleted(TweenPlayableComponent sender)
    {
        m_TextFadeOut.Play();
    }

    void m_TextFadeOut_TweenCompleted(TweenPlayableComponent sender)
    {
        BattleTutorialPanel.Instance.CompleteStep(this.tutorialType);
    }

    #endregion //Private Methods
}
