/*
 * Small loading indicator that spins a rotate tween while visible and can run a timeout that calls
 * back after a delay. The spinner starts with the show animation, and both the timer and spinner
 * stop when the hide animation completes.
 */
using UnityEngine;
using System.Collections;
public class TinyLoadingPanel : PanelEx
{
    [SerializeField]        protected DaikonForge.Tween.Components.TweenComponentBase   m_RotateTween;
                            protected Coroutine                                         mTimeoutCoroutine;
                            protected UnityEngine.Events.UnityAction                    mTimeoutCallback;

    protected override void ShowStarted()
    {
        base.ShowStarted();

        // Guarded so that a second show does not restart a spin that is already running.
        if( !m_RotateTween.IsPlaying )
            m_RotateTween.Play();
    }

    protected override void HideCompleted()
    {
        base.HideCompleted();

        if( mTimeoutCoroutine != null )
            StopCoroutine( mTimeoutCoroutine );

        mTimeoutCoroutine = null;

        if( m_RotateTween.IsPlaying )
            m_RotateTween.Stop(); 
    }

    /// <summary>
    /// Only invokes the callback; hiding the panel on timeout is left to that callback.
    /// </summary>
    protected IEnumerator TimeoutHandler( float timeout )
    {
        yield return new WaitForSeconds( timeout );

        if( mTimeoutCallback != null )
            mTimeoutCallback.Invoke();
    }

    public void ShowWithTimeout( float timeout , UnityEngine.Events.UnityAction timeout_callback = null , bool immediate = false )
    {
        if( mTimeoutCoroutine != null )
            StopCoroutine( mTimeoutCoroutine );

        mTimeoutCallback = timeout_callback;
        // A negative timeout starts no timer. Any other value starts one: 10, for example, calls
        // back after ten seconds unless the hide animation completes first.
        mTimeoutCoroutine = timeout < 0.0f ? null : StartCoroutine( TimeoutHandler( timeout ) );

        Show( false );
    }
}
