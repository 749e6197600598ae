/*
 * Supplies the score-upgrade behaviour for a driver manager screen through IDriverManager. It
 * narrows the driver list to drivers whose IsPlusToMax is false and titles the screen with a
 * localized string. A click opens DriverScoreUpgradeUI for the first selected driver.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;
    using UnityEngine.UI;
    using Driver = global::Driver;

    public class DriverManagerScoreUpgrade : IDriverManager
    {
        public int FullNumber
        {
            get
            {
                return DriverManagerUI.MAX_SCORE_UPGRADE_NUMBER;
            }
        }

        public List<Driver> PrepareDriver(List<Driver> allDriverList)
        {
            return allDriverList.FindAll(d => !d.IsPlusToMax);
        }

        public void OnClickAction(List<Driver> selectDriver)
        {
            if (selectDriver.Count == 0)
            {
                return;
            }

            // Only the first selected driver is ever passed on; a selection larger than FullNumber
            // opens nothing.
            if (selectDriver.Count <= FullNumber)
            {
                DriverScoreUpgradeUI.OpenUI(selectDriver[0].SerialId);
            }
        }

        public void SetTitle(Text title, List<Driver> selectDriver)
        {
            title.text = Localization2.Localize("drv094");
        }
    }
}
