/*
 * Drives the special-fire step of the battle tutorial. Show re-enables the instruction panel,
 * centres it on the object tagged BattleSpFire and starts its click tween. On the first tutorial
 * it also shows the mission panel and starts a coroutine that polls until special fire is pressed.
 * Completion is a chain: the coroutine hides the instruction panel and plays the check fade-in;
 * that tween's end plays the text fade-out, whose end reports the step to BattleTutorialPanel.
 * While the step is visible, Update copies the live special-fire icon.
 */
using UnityEngine;
using System.Collections;
using DaikonForge.Tween.Components;
using UnityEngine.UI;

public class BattleTutorial_SpFire : MonoBehaviour, BattleTutorialPanel.IBattleTutorialStep
{
    #region SerializeField

    [SerializeField]
    private CanvasGroup m_SelfPanel;

    [SerializeField]
    private CanvasGroup m_MissionPanel;

    [SerializeField]
    private RectTransform m_InstructionPanel;

    [SerializeField]
    private RawImage m_SpFireIcon;

    [SerializeField]
    private TweenRectTransformAnchoredPositionPingPong m_ClickTween;

    [SerializeField]
    private TweenFloatProperty m_CheckFadeIn;

    [SerializeField]
    private TweenVector2Property m_TextFadeOut;

    #endregion //SerializeField

    /// <summary>
    /// Handle of the pending wait coroutine, kept so Hide can stop it; null when none is running.
    /// </summary>
    private Coroutine m_WaitCoroutine;

    #region IBattleTutorialStep

    public BattleTutorialPanel.TutorialType tutorialType
    {
        get
        {
            return BattleTutorialPanel.TutorialType.SpFire;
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
        // Cleared up front so the mission panel shows only when the first-tutorial branch below
        // turns it back on.
        m_MissionPanel.alpha = 0;
        
        GameObject target = GameObject.FindGameObjectWithTag("BattleSpFire"); //標籤需要在這個物件上設定
        if (target == null)
        {
            Debug.LogError("BattleTutorial_Controller, Show error, target game object is not found, tag : BattleSpFire");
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
        // Stopping the wait here keeps a hidden step from later hiding its instruction panel and
        // starting the fade chain.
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
        // Subscribed once in Awake, so repeated Show calls do not stack duplicate handlers on the
        // tweens.
        m_CheckFadeIn.TweenCompleted += m_CheckFadeIn_TweenCompleted;
        m_TextFadeOut.TweenCompleted += m_TextFadeOut_TweenCompleted;
    }

    void Update()
    {
        if (m_SelfPanel.alpha == 1)
        {
            // The texture is copied every frame while shown, so the tutorial icon follows any
            // change to the input UI's special-fire icon.
            m_SpFireIcon.texture = UGUISingleton<U_TankInput>.Instance.SpFireIcon.texture;
        }
    }

    #endregion //Unity Methods

    #region Private Methods

    IEnumerator CoWaitComplete()
    {
        while (!BattleTutorialPanel.Instance.isSpFireClick)
        {
            yield return null; //等待按下Sp
        }

        uGUITools.SetActive(m_InstructionPanel, false);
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
