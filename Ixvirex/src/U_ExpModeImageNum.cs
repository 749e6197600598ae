using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number drawn with digit images: one Image per place, rightmost first, sprite "num_&lt;d&gt;".
/// Unused leading places are hidden.
/// </summary>
public class U_ExpModeImageNum : MonoBehaviour
{
    public Image[] Digits = new Image[0];
    public string SpritePrefix = "num_";

    public void Refresh(int value)
    {
        string text = Mathf.Max(0, value).ToString();
        for (int i = 0; i < Digits.Length; i++)
        {
            bool show = i < text.Length;
            Digits[i].gameObject.SetActive(show);
            if (show)
            {
                UGUISpriteTool.ChangerSprite(Digits[i], SpritePrefix + text[text.Length - 1 - i]);
            }
        }
    }
}
