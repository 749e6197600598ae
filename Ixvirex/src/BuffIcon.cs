using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A buff's icon on a HP bar or the buff list; BuffID names the buff shown.
/// </summary>
public class BuffIcon : MonoBehaviour
{
    public string BuffID = string.Empty;
    public Image Icon;
    public Image TimeMask;
}
