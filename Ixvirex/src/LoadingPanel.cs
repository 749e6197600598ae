/*
 * Fades a modal loading overlay in and out with a tween, spinning an image while it is visible and
 * optionally showing tips and a progress bar. Show and Hide only set the tween's direction and
 * play it. The tween's Started event enables the canvas when a forward play begins, and its
 * Completed event stops the spin, disables the canvas and hides the sub-panels when a reverse play
 * ends. Show can also arm a timeout coroutine that calls a supplied action; Hide and any later
 * Show cancel it.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;
using System.Collections;
using UnityEngine.Events;
using Ixvirex;

[AddComponentMenu("Tactics/Modal/LoadingPanel")]
public class LoadingPanel : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private CanvasGroup m_CanvasGroup;
    [SerializeField]
    private Image m_BackgroundImage;
    [SerializeField]
    private Text m_LoadingText;
    [SerializeField]
    private Image m_LoadingImage;
    [SerializeField]
    private TweenFloatProperty m_ShowHideTween;
    [SerializeField]
    private TweenVector3Property m_RotateImageTween;
    [SerializeField]
    private TipPanel m_TipPanel;
    [SerializeField]
    private ProgressPanel m_ProgressPanel;

    /// <summary>
    /// The background color set in the inspector is kept as the transparent-mode color.
    /// mOpaqueBackgroundColor has the same RGB with alpha forced to 1.
    /// </summary>
    private Color mBackgroundColor;
    private Color mOpaqueBackgroundColor;

    private Coroutine mTimeoutCoroutine;
    private UnityAction mTimeoutAction;

    private void Awake()
    {
        m_ShowHideTween.TweenStarted += ShowHideTween_Started;
        m_ShowHideTween.TweenCompleted += ShowHideTween_Completed;

        // The overlay starts hidden, with the canvas off and alpha at 0, until the first Show
        // plays the tween forward.
        m_Canvas.enabled = false;
        m_CanvasGroup.alpha = 0;

        m_TipPanel.Hide();
        m_ProgressPanel.Hide();

        mBackgroundColor = m_BackgroundImage.color;
        mOpaqueBackgroundColor = new Color(mBackgroundColor.r, mBackgroundColor.g, mBackgroundColor.b, 1.0f);
    }

    private void OnDestroy()
    {
        m_ShowHideTween.TweenStarted -= ShowHideTween_Started;
        m_ShowHideTween.TweenCompleted -= ShowHideTween_Completed;
    }

    /// <summary>
    /// The canvas is enabled when a forward play starts rather than in Show, so rendering begins
    /// together with the fade-in.
    /// </summary>
    private void ShowHideTween_Started(TweenPlayableComponent sender)
    {
        // 表示開始
        if (m_ShowHideTween.PlayDirection == DaikonForge.Tween.TweenDirection.Forward)
        {
            // 回転開始
            m_RotateImageTween.Play();

            // 表示開始
            m_Canvas.enabled = true;
        }
    }

    /// <summary>
    /// Disabling waits for a reverse play to complete, so the fade-out stays visible until it
    /// finishes. A forward completion changes nothing.
    /// </summary>
    private void ShowHideTween_Completed(TweenPlayableComponent sender)
    {
        // 非表示開始
        if (m_ShowHideTween.PlayDirection == DaikonForge.Tween.TweenDirection.Reverse)
        {
            // 回転停止
            m_RotateImageTween.Stop();

            // 非表示開始
            m_Canvas.enabled = false;

            m_TipPanel.Hide();
            m_ProgressPanel.Hide();
        }
    }

    /// <summary>
    /// Waits in scaled time, then calls whatever action is stored at that moment.
    /// </summary>
    private IEnumerator TimeoutHandler(float timeout)
    {
        yield return new WaitForSeconds(timeout);

        if (mTimeoutAction != null)
        {
            mTimeoutAction();
        }
    }

    /// <summary>
    /// A negative timeout, the default, arms no timer, while zero or more starts one. The previous
    /// timer is always stopped first, so only the newest call's timeout can fire. For example,
    /// Show(text, onFail, 10) followed by Show(text) cancels onFail.
    /// </summary>
    public void Show(string text, bool transparent = true, UnityAction timeout_action = null, float timeout = -1)
    {
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }

        mTimeoutAction = timeout_action;
        mTimeoutCoroutine = timeout < 0 ? null : StartCoroutine(TimeoutHandler(timeout));

        // transparent=true keeps the inspector color; false uses the copy with alpha 1.
        m_BackgroundImage.color = transparent ? mBackgroundColor : mOpaqueBackgroundColor;
        m_LoadingText.text = text;
        m_ShowHideTween.PlayDirection = DaikonForge.Tween.TweenDirection.Forward;
        m_ShowHideTween.Play();
    }

    public void Hide()
    {
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
        }
        mTimeoutCoroutine = null;
        mTimeoutAction = null;

        m_ShowHideTween.PlayDirection = DaikonForge.Tween.TweenDirection.Reverse;
        m_ShowHideTween.Play();
    }

    public void ShowTip(string[] tipAry, bool shuffle = false)
    {
        m_TipPanel.ShowTip(tipAry, shuffle);
    }

    public void ShowProgress()
    {
        m_ProgressPanel.ShowProgress();
    }

    /// <summary>
    /// Passes the values through unchanged; ProgressPanel turns progress/max into its target
    /// fraction.
    /// </summary>
    public void SetProgress(float progress, int max)
    {
        m_ProgressPanel.SetProgress(progress, max);
    }

    /// <summary>
    /// Pressing Space in the editor or a development build shows the panel with sample tips.
    /// </summary>
    private void Update()
    {
        if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Space))
        {
            Show("Test");
            ShowTip(new string[] { "tip004", "tip005", "tip006", "tip007", "tip008" }, true);
        }
    }
}
