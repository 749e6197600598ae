/*
 * Shows a modal alert with a message and one close button, and runs an optional callback when that
 * button is clicked. Awake registers the panel and hides it. Alert and AlertI18n set the texts and
 * the callback, then open the panel. Every hide goes through the overridden Show(false), which
 * clears the callback.
 */
using UnityEngine;
/// <summary>
/// 警告界面
/// </summary>
public class AlertUI : CommonBaseUI
{
    [SerializeField]
    private dfLabel m_MsgLabel;
    [SerializeField]
    private dfButton m_CloseBtn;

    private System.Action mCallback;

    void Awake()
    {
        CommonUIMgr.AlertUI = this;
        m_CloseBtn.Click += OnClose;
        // Hiding right away keeps the alert closed and out of the manager's display registration
        // until Alert or AlertI18n opens it.
        Close();
    }

    void OnDestroy()
    {
        m_CloseBtn.Click -= OnClose;
    }

    private void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        // Takes the callback before Close, since hiding clears mCallback, and runs it after so it may open a new alert.
        System.Action callback = mCallback;
        Close();
        if (callback != null)
        {
            callback();
        }
    }

    public void AlertI18n(string contentKey, string closeBtnKey, System.Action callback = null)
    {
        m_MsgLabel.Text = Localization2.instance.Get(contentKey);
        m_CloseBtn.Text = Localization2.instance.Get(closeBtnKey);
        // If an alert is already open, its pending callback is replaced here and never runs.
        mCallback = callback;
        Open();
    }

    public void Alert(string content, string closeBtnName, System.Action callback = null)
    {
        m_MsgLabel.Text = content;
        m_CloseBtn.Text = closeBtnName;
        mCallback = callback;
        Open();
    }

    private void ResstCallback()
    {
        mCallback = null;
    }

    protected override void Show(bool visible)
    {
        base.Show(visible);
        if (!visible)
        {
            // Because the callback is cleared on every hide, calling Close() from outside drops a
            // pending callback without running it.
            ResstCallback();
        }
    }
}
