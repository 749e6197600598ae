/*
 * Shows a message overlay in front of its siblings by enabling its Canvas and GraphicRaycaster.
 * When a timeout callback is given, a coroutine counts down the timeout, then runs the callback
 * and closes the overlay. Without a callback no timer runs, and the overlay stays until CloseUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpWaitPanel : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private GraphicRaycaster m_Graphic;
    [SerializeField]
    private RectTransform m_SelfPanel;
    [SerializeField]
    private Text m_Message;

    private Action mTimeoutCallback;
    private Coroutine mCoroutine;

    public void OpenUI(string msg = "", Action timeoutCallback = null, float timeOut = 10f)
    {
        SetPanelLast();

        ShowUI(true);
        SetMessage(msg);

        if (timeoutCallback != null)
        {
            StartTimer(timeoutCallback, timeOut);
        }
        else
        {
            StopTimer();
        }
    }

    public void CloseUI()
    {
        ShowUI(false);
        StopTimer();
    }

    private void ShowUI(bool isShow)
    {
        m_Canvas.enabled = isShow;
        m_Graphic.enabled = isShow;
    }

    private void SetMessage(string message)
    {
        m_Message.text = message;
    }

    private void SetPanelLast()
    {
        m_SelfPanel.SetAsLastSibling();
    }

    /// <summary>
    /// Only one timer runs at a time. Starting a new one stops the previous coroutine first.
    /// </summary>
    private void StartTimer(Action timeoutCallback, float timeOut)
    {
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }

        mTimeoutCallback = timeoutCallback;

        mCoroutine = StartCoroutine(Timer(timeOut));
    }

    private void StopTimer()
    {
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }

        mCoroutine = null;
        mTimeoutCallback = null;
    }

    /// <summary>
    /// Counts down by Time.deltaTime once per frame, so time scaling affects it. A 5 second timeout
    /// ends on the first frame where the summed frame times pass 5.
    /// </summary>
    private IEnumerator Timer(float timeOut)
    {
        float timer = timeOut;

        while (timer > 0)
        {
            yield return null;
            timer -= Time.deltaTime;
        }

        if (mTimeoutCallback != null)
        {
            mTimeoutCallback();
            CloseUI();
        }
    }
}
