/*
 * Drives a dfLabel that shows either plain text or a countdown refreshed once per second.
 * Countdown starts a coroutine that shows the label and rewrites the remaining time each second
 * until the finish time passes, then hides the label and runs the optional callback. Setting Text,
 * hiding the label, starting a new countdown or calling StopCountdown stops the running coroutine,
 * so at most one countdown runs at a time.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

[RequireComponent(typeof(dfLabel))]
public class CountdownLabel : MonoBehaviour {
    #region Member Variables
    dfLabel mLabel;
    
    DateTime mFinishTime;
    Action mCallback;
    #endregion
    
    #region Member Properties
    public string Text {
        set {
            // Stops the countdown first so that its next tick does not overwrite the new text.
            StopAllCoroutines();
            mLabel.Text = value;
        }
        get {
            return mLabel.Text;
        }
    }

    public bool IsVisible {
        set {
            if ( !value ) StopAllCoroutines();
            
            mLabel.IsVisible = value;
        }
        get {
            return mLabel.IsVisible;
        }
    }

    public Color32 Color {
        set {
            mLabel.Color = value;
        }
        get {
            return mLabel.Color;
        }
    }
    
    #endregion
    
    #region Member Methods
    void Awake() {
        mLabel = GetComponent<dfLabel>();
    }
    
    IEnumerator CoUpdateRemainTime() {
        mLabel.IsVisible = true;
        // If the finish time has already passed, the loop body never runs, so the label is hidden
        // and the callback runs before Countdown returns.
        while ( mFinishTime > DateTime.Now ) {
            UpdateRemainTime();
            yield return new WaitForSeconds(1f);
        };

        mLabel.IsVisible = false;
        // The callback is skipped when the coroutine is stopped early.
        if ( mCallback != null ) mCallback();
        
        yield break;
    }
    
    void UpdateRemainTime() {
        mLabel.Text = GetRemainTimeString(mFinishTime);
    }

    // date = DateTime.Now + ( seconds )
    public void Countdown(int secondsLeft, Action callback = null) {
        // Converts a relative number of seconds into an absolute finish time.
        Countdown ( DateTime.Now.AddSeconds(secondsLeft), callback );
    }
    
    public void Countdown(DateTime finishTime, Action callback = null) {
        mFinishTime = finishTime;
        mCallback = callback;
        
        StopAllCoroutines();
        StartCoroutine(CoUpdateRemainTime());
    }


    public static string GetRemainTimeString(TimeSpan ts)
    {
	    string remainTime = string.Empty;

	    // Each unit is shown when the total span reaches it. For 3605 seconds TotalHours is 1, so
	    // the result is "1h: 0m: 5s", and 90061 seconds gives "1d: 1h: 1m: 1s".
	    if (Mathf.FloorToInt((float)ts.TotalDays) > 0) remainTime += ts.Days.ToString() + "d: ";
	    if (Mathf.FloorToInt((float)ts.TotalHours) > 0) remainTime += ts.Hours.ToString() + "h: ";
	    if (Mathf.FloorToInt((float)ts.TotalMinutes) > 0) remainTime += ts.Minutes.ToString() + "m: ";

	    remainTime += ts.Seconds.ToString() + "s";
	    return remainTime;
    }

    public static string GetRemainTimeString(float seconds)
    {
	    return GetRemainTimeString( TimeSpan.FromSeconds(seconds) );
    }

    public static string GetRemainTimeString(DateTime time)
    {
	    // Measures the time remaining from the current local time to the given time.
	    return GetRemainTimeString( time - DateTime.Now );
    }

    public void StopCountdown() { StopAllCoroutines(); }
    #endregion
}
