/*
 * Base for tweened UI panels: one tween played forwards shows the panel and played backwards hides
 * it. The tween's start and completion events switch the canvas, raycast blocking and the
 * raycaster's input handling. On show, the canvas turns on at the start but input only at the end;
 * on hide, input stops at the start and the canvas turns off at the end. As a result, the panel
 * takes no clicks or Escape presses mid-animation. Subclasses hook ShowStarted and HideCompleted,
 * which only the tweened path calls.
 */
using UnityEngine;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
public class PanelEx : MonoBehaviour
{
    #region Properties

    [SerializeField]        protected Canvas                                m_Canvas;
    [SerializeField]        protected UnityEngine.UI.GraphicRaycasterEx     m_EventRaycaster;
    [SerializeField]        protected CanvasGroup                           m_CanvasGroup;

    [SerializeField]        protected TweenComponentBase                    m_ShowHideTween;


    #endregion

    #region Methods

    #region Virtuals

    /// <summary>
    /// Every panel starts hidden and takes no input; it stays invisible until Show is called.
    /// </summary>
    protected virtual void Awake()
    {
        m_ShowHideTween.TweenStarted += ShowHideTween_Started;
        m_ShowHideTween.TweenCompleted += ShowHideTween_Completed;

        m_Canvas.enabled = false;
        m_EventRaycaster.handleRaycast = false;
        m_CanvasGroup.blocksRaycasts = false;
        m_CanvasGroup.alpha = 0f;
    }
	
    protected virtual void OnDestroy()
    {
        m_ShowHideTween.TweenStarted -= ShowHideTween_Started;
        m_ShowHideTween.TweenCompleted -= ShowHideTween_Completed;
    }

    /// <summary>
    /// blocksRaycasts is set at the start, so the panel already shields what lies behind it while
    /// fading in.
    /// </summary>
    protected virtual void ShowHideTween_Started( TweenPlayableComponent sender )
    {
        switch( m_ShowHideTween.PlayDirection )
        {
            case TweenDirection.Forwards:

                /* show */

                m_Canvas.enabled = true;
                m_CanvasGroup.blocksRaycasts = true;

                ShowStarted();

                break;

            case TweenDirection.Backwards:

                /* hide */

                m_EventRaycaster.handleRaycast = false;

                break;
        }
    }

    /// <summary>
    /// HideCompleted runs after the canvas is disabled, so subclass cleanup sees the panel already
    /// hidden.
    /// </summary>
    protected virtual void ShowHideTween_Completed( TweenPlayableComponent sender )
    {
        switch( m_ShowHideTween.PlayDirection )
        {
            case TweenDirection.Forwards:

                /* show */

                m_EventRaycaster.handleRaycast = true;

                break;

            case TweenDirection.Backwards:

                /* hide */

                m_Canvas.enabled = false;
                m_CanvasGroup.blocksRaycasts = false;

                HideCompleted();

                break;
        }
    }

    protected virtual void ShowStarted(){}
    protected virtual void HideCompleted(){}

    /// <summary>
    /// Sets the visible end state at once and skips the ShowStarted hook.
    /// </summary>
    protected virtual void ShowImmediate()
    {
        m_Canvas.enabled = true;
        m_EventRaycaster.handleRaycast = true;
        m_CanvasGroup.blocksRaycasts = true;

        m_CanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Mirrors ShowImmediate and skips the HideCompleted hook.
    /// </summary>
    protected virtual void HideImmediate()
    {
        m_Canvas.enabled = false;
        m_EventRaycaster.handleRaycast = false;
        m_CanvasGroup.blocksRaycasts = false;

        m_CanvasGroup.alpha = 0f;
    }
    #endregion

    #region Public

    /// <summary>
    /// The tween path sets the direction before Play, so the start handler reads the direction
    /// meant for this call.
    /// </summary>
    public virtual void Show( bool immediate = false )
    {                
        if( immediate )
        {
            ShowImmediate();
        }
        else
        {        
            m_ShowHideTween.PlayDirection = TweenDirection.Forwards;
            m_ShowHideTween.Play();
        }
    }

    public virtual void Hide( bool immediate = false )
    {
        if( immediate )
        {
            HideImmediate();
        }
        else
        {
            m_ShowHideTween.PlayDirection = TweenDirection.Backwards;
            m_ShowHideTween.Play();
        }
    }

    #endregion
		
    #endregion
}
