/*
 * Fills the three number images of a map point label from sprites chosen by TacticsMap. Each
 * non-null sprite is set on its matching slot and each null one disables that slot, so a
 * two-character point name shows two images.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/Map/TacticsMapPointPanel")]
public class TacticsMapPointPanel : MonoBehaviour {
    [SerializeField]
    private Image[] m_NumImages;
    public void SetNumImages(Sprite a, Sprite b, Sprite c)
    {
        if (a != null)
        {
            m_NumImages[0].sprite = a;
        }
        else
        {
            m_NumImages[0].enabled = false;
        }
        if (b != null)
        {
            m_NumImages[1].sprite = b;
        }
        else
        {
            m_NumImages[1].enabled = false;
        }
        if (c != null)
        {
            m_NumImages[2].sprite = c;
        }
        else
        {
            m_NumImages[2].enabled = false;
        }
    }
}
