/*
 * Holds the icon, name and attack text fields for one SP info entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_Reslut_Personal_SPInfo : MonoBehaviour
{
    public RawImage SPIcon;
    public Text SPName;
    public Text SPAtk;
}
