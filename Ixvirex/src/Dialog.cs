/*
 * Configures a modal dialog with up to three buttons and a scrollable content area. Initialize
 * resets it by clearing each button's click action, hiding all three buttons and detaching the
 * scroll content. After that, SetButton assigns a label and an action for each button type, and
 * Content attaches a body. SetButton does not reactivate a button that Initialize hid.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ダイアログ
/// </summary>
[AddComponentMenu("Tactics/Modal/Dialog/Dialog")]
public class Dialog : PanelEx
{
    /// <summary>
    /// ボタンタイプ
    /// </summary>
    public enum ButtonType
    {
        Positive,
        Negative,
        Neutral
    }

    /// <summary>
    /// ポジティブボタン
    /// </summary>
    [SerializeField]
    protected DialogButton m_PositiveButton = null;

    /// <summary>
    /// ネガティブボタン
    /// </summary>
    [SerializeField]
    protected DialogButton m_NegativeButton = null;

    /// <summary>
    /// ニュートラルボタン
    /// </summary>
    [SerializeField]
    protected DialogButton m_NeutralButton = null;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    [SerializeField]
    protected ScrollRect m_ScrollRect = null;

    /// <summary>
    /// コンテンツ
    /// </summary>
    protected RectTransform mContent;

    /// <summary>
    /// Write-only: assigning replaces the ScrollRect's content directly and leaves mContent
    /// untouched.
    /// </summary>
    public RectTransform Content { set { m_ScrollRect.content = value; } }

    public void Initialize()
    {
        m_PositiveButton.onClick = null;
        m_NegativeButton.onClick = null;
        m_NeutralButton.onClick = null;

        m_PositiveButton.gameObject.SetActive(false);
        m_NegativeButton.gameObject.SetActive(false);
        m_NeutralButton.gameObject.SetActive(false);

        m_ScrollRect.content = null;
    }

    public void SetButton(ButtonType button, string text, UnityAction onclick)
    {
        DialogButton dialogButton = null;
        switch (button)
        {
            case ButtonType.Positive:
                dialogButton = m_PositiveButton;
                break;
            case ButtonType.Negative:
                dialogButton = m_NegativeButton;
                break;
            case ButtonType.Neutral:
                dialogButton = m_NeutralButton;
                break;
        }
        // Unity's bool conversion also skips a button that was never assigned in the inspector or
        // has been destroyed. An enum value outside the three cases leaves dialogButton null, so
        // the call does nothing.
        if (dialogButton)
        {
            dialogButton.ButtonText = text;
            dialogButton.onClick = onclick;
        }
    }
}
