/*
 * Sets the rules for combining drivers in the driver manager: only drivers not yet at their final
 * level can be picked, up to MAX_COMBINE_NUMBER. On action it opens the combine screen with the
 * first selected driver.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    public class DriverManagerCombine : IDriverManager
    {
        public int FullNumber
        {
            get { return DriverManagerUI.MAX_COMBINE_NUMBER; }
        }

        public List<Driver> PrepareDriver(List<Driver> allDriverList)
        {
            return allDriverList.FindAll(d => !d.IsLevelToFinal);
        }

        public void OnClickAction(List<Driver> selectDriver)
        {
            if (selectDriver.Count == 0)
                return;

            // An empty selection does nothing, and so does one larger than FullNumber; only the
            // first driver's SerialId is passed on.
            if (selectDriver.Count <= this.FullNumber)
            {
                DriverCombineUI.OpenUI(selectDriver[0].SerialId);
            }
        }

        public void SetTitle(Text title, List<Driver> selectDriver)
        {
            title.text = Localization2.Localize("drv095");
        }
    }
}
