using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the local player's consecutive hit count for a few seconds after each hit.
/// </summary>
public class U_ComboHitUI : UGUISingleton<U_ComboHitUI>
{
    private const float SHOW_TIME = 3f;

    public Text ComboText;
    private float mHideTime;

    public void Combo(int count)
    {
        if (ComboText != null) ComboText.text = count.ToString();
        Show();
        mHideTime = Time.time + SHOW_TIME;
    }

    private void Update()
    {
        if (IsVisible && Time.time > mHideTime)
        {
            Hide();
        }
    }
}
