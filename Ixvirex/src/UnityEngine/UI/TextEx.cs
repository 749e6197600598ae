/*
 * Text whose setter raises TextChanged with the old and new strings, but only when the value
 * actually differs.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
[AddComponentMenu("UI/Extension/TextEx")]
public class TextEx : Text 
{
    public event UnityAction<string,string> TextChanged;

    public override string text 
    {
        get { return base.text; }
        set 
        {
            // Read from the backing field before the base setter overwrites it.
            var old = m_Text;
            base.text = value;
            if(TextChanged != null && !string.Equals(old, value)) TextChanged(old, value);
        }
    }
}
}
