/*
 * Shows a level as stars: stars at an index below the level are opaque, and the rest are half
 * faded.
 */
using UnityEngine;

public class StarBar : MonoBehaviour
{
    [SerializeField]
    private dfSprite[] m_Stars;

    public void SetLevel(int _level)
    {
        for (int i = 0; i < m_Stars.Length; ++i)
        {
            var star = m_Stars[i];
            star.Opacity = (i < _level) ? 1f : 0.5f;
        }
    }
}
