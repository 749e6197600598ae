/*
 * Reveals Text on a UILabel a growing number of characters each frame.
 */
using UnityEngine;

/// <summary>
/// Types Text into the label a few characters per second; TypeAll shows the rest at once.
/// </summary>
public class TypeWriterEffect : MonoBehaviour
{
    public float CharsPerSecond = 20f;

    private UILabel mLabel;
    private string mText = string.Empty;
    /// <summary>
    /// Kept as a float so fractions carry over between frames. At 20 characters per second and 0.03
    /// seconds per frame it grows by 0.6, so over four frames the label shows 0, 1, 1 and 2
    /// characters.
    /// </summary>
    private float mShown;

    public bool IsDone { get { return mShown >= mText.Length; } }

    public string Text
    {
        get { return mText; }
        set
        {
            // null becomes an empty string, and each new text starts again from no characters
            // shown.
            mText = value ?? string.Empty;
            mShown = 0f;
            Show();
        }
    }

    public void TypeAll()
    {
        mShown = mText.Length;
        Show();
    }

    private void Update()
    {
        if (!IsDone)
        {
            mShown = Mathf.Min(mText.Length, mShown + CharsPerSecond * Time.deltaTime);
            Show();
        }
    }

    private void Show()
    {
        if (mLabel == null) mLabel = GetComponent<UILabel>();
        if (mLabel != null) mLabel.text = mText.Substring(0, (int)mShown);
    }
}
