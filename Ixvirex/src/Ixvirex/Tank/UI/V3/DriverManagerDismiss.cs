/*
 * Sets the rules for dismissing drivers: locked drivers cannot be picked, and at most
 * MAX_DISMISS_NUMBER can be selected. On action it adds up the selected drivers' prices by money
 * type, opens the DismissCheck popup through DriverManagerUI, and sends the sell request only when
 * the player confirms.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    public class DriverManagerDismiss : IDriverManager
    {
        public int FullNumber
        {
            get { return DriverManagerUI.MAX_DISMISS_NUMBER; }
        }

        public List<Driver> PrepareDriver(List<Driver> allDriverList)
        {
            return allDriverList.FindAll(d => !d.IsLock);
        }

        public void OnClickAction(List<Driver> selectDriver)
        {
            if (selectDriver.Count == 0)
                return;

            int priceGold = 0;
            int priceCoin = 0;
            int priceRecruit = 0;
            bool isNotify = false;
            List<string> sellList = new List<string>();
            for (int index = 0; index < selectDriver.Count; index++)
            {
                sellList.Add(selectDriver[index].SerialId);

                // Money type codes 3, 4 and 6 add to the gold, coin and recruit totals; a driver
                // with any other code adds to none of them.
                switch (selectDriver[index].Element.MoneyType)
                {
                    case 3:
                        priceGold += selectDriver[index].Element.Price;
                        break;
                    case 4:
                        priceCoin += selectDriver[index].Element.Price;
                        break;
                    case 6:
                        priceRecruit += selectDriver[index].Element.Price;
                        break;
                }

                // One driver of rank 3 or higher is enough to show the notice in the popup.
                if (selectDriver[index].Element.Rank >= 3)
                    isNotify = true;
            }

            // When DriverManagerUI has no instance, nothing is shown and nothing is sold.
            if (DriverManagerUI.Instance != null)
            {
                string title = string.Format(Localization2.Localize("drv097"), selectDriver.Count);
                DriverManagerUI.Instance.OpenDismissCheck(title, priceGold, priceCoin,priceRecruit, isNotify, () =>
                {
                    ProcessUI.OpenUI("Wait...");
                    // Sends every selected SerialId in one command; for example, ids a1 and b2
                    // give "sell_driver [a1,b2]".
                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("sell_driver [{0}]", string.Join(",", sellList.ToArray())));

                });
            }
        }

        public void SetTitle(Text title, List<Driver> selectDriver)
        {
            title.text = string.Format(Localization2.Localize("drv068"), selectDriver.Count);
        }
    }
}
