using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number shown in the uGUI Text on the same object (TeamPowerUI's total).
/// </summary>
[RequireComponent(typeof(Text))]
public class NumText : MonoBehaviour
{
    private Text mText;

    public string Text
    {
        get { return Label.text; }
        set { Label.text = value; }
    }

    private Text Label
    {
        get
        {
            if (mText == null)
                mText = GetComponent<Text>();
            return mText;
        }
    }
}
