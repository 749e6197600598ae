/*
 * Drives one row of the player list: the row starts hidden and is shown or hidden by whether a
 * tank is given. A private overload fills the row with a name, a tank-type icon, a kill count and
 * a star grid.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.PlayerList
{
    public class PlayerUI : MonoBehaviour
    {
        public dfLabel NickName;
        public dfSprite TankType;
        public dfScrollPanel StarsGrid;
        public dfLabel Kill;

        #region private

        private dfSprite[] dfStar = new dfSprite[0];
        #endregion

        /// <summary>
        /// Keeps the row hidden from the moment it loads until WriteData is given a tank.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only toggles visibility: a null tank hides the row and any other tank shows it, with no
        /// labels changed.
        /// </summary>
        public void WriteData(global::Tank tank)
        {
            if (tank == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        void WriteData(string nickName, global::TankType tankType, int kill)
        {
            // The name turns green only when a reference tank exists and its player name matches
            // exactly; every other name, and every name when there is no reference tank, is white.
            NickName.Color = MainGame.RefTank != null && nickName == MainGame.RefTank.PlayerName ? Color.green : Color.white;
            NickName.Text = nickName;

            switch (tankType)
            {
                case global::TankType.Light:
                    TankType.SpriteName = "icon_type_01";
                    break;
                case global::TankType.Medium:
                    TankType.SpriteName = "icon_type_02";
                    break;
                case global::TankType.Heavy:
                    TankType.SpriteName = "icon_type_03";
                    break;
                // Any type other than Light, Medium or Heavy falls through to the fourth icon.
                default:
                    TankType.SpriteName = "icon_type_04";
                    break;
            }

            if (Kill != null)
            {
                Kill.Text = kill.ToString();
            }

            if (this.StarsGrid != null)
            {
                Utility.SetActive(this.StarsGrid, true);

                // Finds the star sprites once and reuses them; if the grid has no child sprites
                // the array stays empty and the search repeats on every call.
                if (dfStar.Length == 0)
                {
                    dfStar = StarsGrid.GetComponentsInChildren<dfSprite>();
                }

                // The rating is always set to zero stars here.
                CommonTools.SetRatingStar(dfStar, 0);
                this.StarsGrid.Reset();
            }
        }
    }
}
