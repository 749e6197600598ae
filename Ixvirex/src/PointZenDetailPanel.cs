/*
 * Displays one troop type's terrain effect as a colored, signed percentage and switches its
 * highlight image on or off.
 */
using UnityEngine;
using UnityEngine.UI;

using UO = UnityEngine.Object;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PointBattleInfo/PointZenDetailPanel")]
public class PointZenDetailPanel : MonoBehaviour
{
    #region Variable    

    [SerializeField]
    private ZenPanel m_ZenPanel;
    [SerializeField]
    private Text m_EffectText;
    [SerializeField]
    protected Image m_HighlightedImage;

    #endregion

    #region Property

    /// <summary>
    /// Zero shows white with the war091 text. Negative values are red and positive ones green, both
    /// formatted into war090 with a sign, e.g. 15 gives "+15" and −20 gives "-20", where the minus
    /// comes from the number itself.
    /// </summary>
    public int Effect
    { 
        set
        {
            if (value == 0)
            {
                m_EffectText.color = Color.white;
            }
            else if(value < 0)
            {
                m_EffectText.color = Tactics.TACTICS_COLOR_RED;
            }
            else
            {
                m_EffectText.color = Tactics.TACTICS_COLOR_GREEN;
            }
            m_EffectText.text = value == 0 ? Localization2.instance.Get("war091") : string.Format(Localization2.instance.Get("war090"), string.Format("{0}{1}", value < 0 ? string.Empty : "+" , value));
        }    
    }

    public bool Highlight
    {
        set { m_HighlightedImage.enabled = value; }
    }

    #endregion
}
