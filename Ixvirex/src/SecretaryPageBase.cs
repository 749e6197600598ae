/*
 * A fading page that moves its CanvasGroup alpha between 0 and 1 over 0.3 seconds with a single
 * tween, played forward to show and in reverse to hide. The tween's start and completion callbacks
 * switch the Canvas and raycast blocking. A page takes input only while fading in or fully shown,
 * and its Canvas turns off once it has faded out. The immediate variants set all three values at
 * once and skip the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween;

[AddComponentMenu("Tactics/Secretary/PageBase")]
public class SecretaryPageBase : MonoBehaviour
{
    [SerializeField]
    protected Canvas m_Canvas;
    [SerializeField]
    protected CanvasGroup m_CanvasGroup;
    [SerializeField]
    protected Text m_Text = null;

    /// <summary>
    /// Created in Awake; Show, Hide and both callbacks depend on it, so Awake must run before any
    /// of them.
    /// </summary>
    protected Tween<float> mShowHideTween;

    public virtual string MessageText
    {
        set { m_Text.text = value; }
    }

    protected virtual void Awake()
    {
        mShowHideTween = m_CanvasGroup.TweenProperty<float>("alpha");
        mShowHideTween.StartValue = 0;
        mShowHideTween.EndValue = 1;
        mShowHideTween.Duration = 0.3f;
        mShowHideTween.TweenStarted += this.ShowHideTween_Started;
        mShowHideTween.TweenCompleted += this.ShowHideTween_Completed;

        // Pages start hidden and take no input until Show is called.
        m_Canvas.enabled = false;
        m_CanvasGroup.blocksRaycasts = false;
        m_CanvasGroup.alpha = 0;
    }

    protected virtual void OnDestroy()
    {
        mShowHideTween.TweenStarted -= this.ShowHideTween_Started;
        mShowHideTween.TweenCompleted -= this.ShowHideTween_Completed;
    }

    protected virtual void ShowHideTween_Started(TweenBase sender)
    {
        switch (sender.PlayDirection)
        {
            case TweenDirection.Forward:
                // The Canvas is switched on when the fade-in starts so the fade can be seen.
                // Raycasts are cut when the fade-out starts, so a fading page can't be clicked.
                m_Canvas.enabled = true;
                m_CanvasGroup.blocksRaycasts = true;
                break;

            case TweenDirection.Reverse:
                m_CanvasGroup.blocksRaycasts = false;
                break;
        }
    }

    protected virtual void ShowHideTween_Completed(TweenBase sender)
    {
        switch (sender.PlayDirection)
        {
            case TweenDirection.Forward:
                break;

            case TweenDirection.Reverse:
                // The Canvas is switched off only after the reverse fade has finished, so the
                // fade-out stays visible.
                m_Canvas.enabled = false;
                break;
        }
    }

    public virtual void Show(bool immediate = false)
    {
        if (immediate)
        {
            ShowImmediate();
        }
        else
        {
            mShowHideTween.PlayDirection = TweenDirection.Forward;
            mShowHideTween.Play();
        }
    }

    public virtual void ShowImmediate()
    {
        m_Canvas.enabled = true;
        m_CanvasGroup.alpha = 1;
        m_CanvasGroup.blocksRaycasts = true;
    }

    public virtual void Hide()
    {
        mShowHideTween.PlayDirection = TweenDirection.Reverse;
        mShowHideTween.Play();
    }

    public virtual void HideImmediate()
    {
        m_Canvas.enabled = false;
        m_CanvasGroup.alpha = 0;
        m_CanvasGroup.blocksRaycasts = false;
    }
}
