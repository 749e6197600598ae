/*
 * Wraps a UI Button so its click runs a single replaceable UnityAction. Awake subscribes
 * Button_OnClicked once and OnDestroy removes it, while the onClick setter only swaps the stored
 * action, so changing the action needs no re-subscription.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ダイアログボタン
/// </summary>
[AddComponentMenu("Tactics/Modal/Dialog/DialogButton")]
public class DialogButton : MonoBehaviour
{
    /// <summary>
    /// ボタン
    /// </summary>
    [SerializeField]
    protected Button m_Button = null;

    /// <summary>
    /// テキスト
    /// </summary>
    [SerializeField]
    protected Text m_Text = null;

    /// <summary>
    /// タップして呼び出すアクション
    /// </summary>
    protected UnityAction mClickAction;

    public string ButtonText
    {
        get { return m_Text.text; }
        set { m_Text.text = value; }
    }

    public UnityAction onClick { set { mClickAction = value; } }

    protected virtual void Awake()
    {
        m_Button.onClick.AddListener(Button_OnClicked);
    }

    protected virtual void OnDestroy()
    {
        m_Button.onClick.RemoveListener(Button_OnClicked);
    }

    /// <summary>
    /// ボタンをタップしたとき
    /// </summary>
    protected virtual void Button_OnClicked()
    {
        // A null action, as set by Dialog.Initialize, makes a click do nothing.
        if (mClickAction != null)
        {
            mClickAction();
        }
    }
}
