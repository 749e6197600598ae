/*
 * Shows a rating as a row of star images, full up to the given count and empty after it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class RatingBarUGUI : MonoBehaviour
    {
        // -------------------------------------- 常數 --------------------------------
        #region - Class Constants -
        private const string STAR_FULL = "icon_star_full";
        private const string STAR_NULL = "icon_star_null";
        #endregion


        // -------------------------------------- 函式 --------------------------------
        #region - Serialized Unity Properties -
        [SerializeField]
        private Image[] m_Stars = null;
        #endregion

        #region - Public Methods -
        public void SetRating(int num)
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                // With five stars, 3 fills the first three. A count of 0 or less empties them all,
                // and any count at or over the star count fills them all.
                SetBgIcon(m_Stars[i], (i < num) ? STAR_FULL : STAR_NULL);
            }
        }
        #endregion

        #region - Private Methods -
        private void SetBgIcon(Image icon, string spriteName)
        {
            UGUISpriteTool.ChangerSprite(icon, string.Format("{0}.png", spriteName));
            // Resizes each star to its new sprite's native size.
            icon.SetNativeSize();
        }
        #endregion
    }
}
