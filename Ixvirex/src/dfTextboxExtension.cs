/*
 * Shows a localized placeholder in a dfTextbox while it is empty and hides it from callers. The
 * placeholder appears in DefaultTextColor, is removed when focus arrives, and comes back when
 * focus leaves or text is submitted with nothing but whitespace. Password masking is turned off
 * while the placeholder shows and restored from the field's original setting.
 */
using UnityEngine;

[RequireComponent(typeof(dfTextbox))]
public class dfTextboxExtension : MonoBehaviour
{
    public dfTextbox Textbox;
    public string LocalizeKey;
    public dfControl FocusControlOnSubmit;
    public Color TextColor = Color.black;
    public Color DefaultTextColor = Color.gray;

    bool mIsPassword;
    string mDefaultText;

    public string Text
    {
        // Input typed to equal the placeholder exactly also reads as empty.
        get { return Textbox.Text == mDefaultText ? string.Empty : Textbox.Text; }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                Textbox.TextColor = DefaultTextColor;
                Textbox.Text = mDefaultText;
                Textbox.IsPasswordField = false;    // for passwords only
            }
            else
            {
                Textbox.TextColor = TextColor;
                Textbox.Text = value;
                Textbox.IsPasswordField = mIsPassword;  // for passwords only
            }
        }
    }

    void Start()
    {
        if (Textbox == null) Textbox = GetComponent<dfTextbox>();

        // Captured before the placeholder turns masking off, so later restores use the original
        // setting.
        mIsPassword = Textbox.IsPasswordField;
        mDefaultText = dfGuiTools.GetLang(LocalizeKey);

        if (string.IsNullOrEmpty(Textbox.Text))
        {
            Textbox.Text = mDefaultText;
            Textbox.TextColor = DefaultTextColor;
            Textbox.IsPasswordField = false;    // for passwords only
        }
        else
            Textbox.TextColor = TextColor;

        // Both focus-in events are hooked; the second call is harmless because after the first the
        // text no longer equals the placeholder.
        Textbox.EnterFocus += ClearDefaultText;
        Textbox.GotFocus += ClearDefaultText;
        Textbox.LeaveFocus += ChangeToDefaultText;
        Textbox.LostFocus += ChangeToDefaultText;
        Textbox.TextSubmitted += (c, s) =>
        {
            if (FocusControlOnSubmit != null)
                FocusControlOnSubmit.Focus();
            else
                c.Unfocus();

            // Runs after focus moves, so a blank field shows the placeholder again.
            ChangeToDefaultText(c, null);
        };
    }

    void ClearDefaultText(dfControl control, dfFocusEventArgs args)
    {
        if (Textbox.Text == mDefaultText)
        {
            Textbox.TextColor = TextColor;
            Textbox.Text = string.Empty;
            Textbox.IsPasswordField = mIsPassword;  // for passwords only
        }
    }

    void ChangeToDefaultText(dfControl control, dfFocusEventArgs args)
    {
        // Trimming means input such as "  " counts as empty and is replaced by the placeholder.
        if (string.IsNullOrEmpty(Textbox.Text.Trim()))
        {
            Textbox.TextColor = DefaultTextColor;
            Textbox.Text = mDefaultText;
            Textbox.IsPasswordField = false;    // for passwords only
        }
    }
}
