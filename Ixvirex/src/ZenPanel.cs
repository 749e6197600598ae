/*
 * Shows a troop type's icon and localized title; setting Zen picks both from the troop key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/ZenPanel")]
public class ZenPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    protected Sprite[] m_Sprites;
    [SerializeField]
    protected Image m_IconImage;
    [SerializeField]
    protected Text m_TitleText;

    /// <summary>
    /// Value returned by the Zen getter.
    /// </summary>
    protected string mCurrentZen;

    protected Dictionary<string, Sprite> m_ZenSprites;

    #endregion

    #region Property

    /// <summary>
    /// The five troop keys map to sprites 1–5 and use the key itself as the localization key. Any
    /// other value, null included, shows sprite 0 and an empty title, so m_Sprites needs six
    /// entries. The setter is virtual so a derived panel can replace this mapping.
    /// </summary>
    public virtual string Zen
    {
        get { return mCurrentZen; }
        set 
        {
            switch(value)
            {
                case "armyATK":
                    m_IconImage.sprite = m_Sprites[1];
                    m_TitleText.text = Localization2.instance.Get(value);
                    break;
                case "armyAVG":
                    m_IconImage.sprite = m_Sprites[2];
                    m_TitleText.text = Localization2.instance.Get(value);
                    break;
                case "armyDEF":
                    m_IconImage.sprite = m_Sprites[3];
                    m_TitleText.text = Localization2.instance.Get(value);
                    break;
                case "armySPD":
                    m_IconImage.sprite = m_Sprites[4];
                    m_TitleText.text = Localization2.instance.Get(value);
                    break;
                case "armySRD":
                    m_IconImage.sprite = m_Sprites[5];
                    m_TitleText.text = Localization2.instance.Get(value);
                    break;
                default:
                    m_IconImage.sprite = m_Sprites[0];
                    m_TitleText.text = string.Empty;
                    break;
            }
        }
    }

    #endregion
}
