/*
 * A UGUI version of the alert built on a singleton base. Awake wires the close button and hides
 * the object. Alert and AlertI18n set the message and button text, store an optional callback and
 * enable the object. A click takes the callback, clears it, disables the object and then runs the
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 警告界面
/// </summary>
public class U_AlertUI : UGUISingleton<U_AlertUI>
{
    [SerializeField]
    private Text m_MsgLabel;
    [SerializeField]
    private Button m_CloseBtn;
    [SerializeField]
    private Text m_CloseBtnText;

    private System.Action mCallback;

    protected override void Awake()
    {
        base.Awake();
        m_CloseBtn.onClick.AddListener(OnClose);
        ObjectEnable = false;
    }

    private void OnClose()
    {
        SoundMgr.ClickSound();
        // Takes the callback before hiding, since Hide may clear it, and runs it after so it may open a new alert.
        System.Action callback = mCallback;
        // Clearing it here keeps the callback from running twice, whether or not setting
        // ObjectEnable to false goes through Hide.
        ResstCallback();
        ObjectEnable = false;
        if (callback != null)
        {
            callback();
        }
    }

    public void AlertI18n(string contentKey, string closeBtnKey, System.Action callback = null)
    {
        m_MsgLabel.text = Localization2.instance.Get(contentKey);
        m_CloseBtnText.text = Localization2.instance.Get(closeBtnKey);
        mCallback = callback;
        ObjectEnable = true;
    }

    public void Alert(string content, string closeBtnName, System.Action callback = null)
    {
        m_MsgLabel.text = content;
        m_CloseBtnText.text = closeBtnName;
        // A pending callback from an alert that is still open is overwritten and never runs.
        mCallback = callback;
        ObjectEnable = true;
    }

    private void ResstCallback()
    {
        mCallback = null;
    }

    public override void Hide()
    {
        base.Hide();
        // A Hide called from outside drops any pending callback without running it.
        ResstCallback();
    }

}
