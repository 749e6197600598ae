/*
 * Declares how a driver screen works with its list: it filters or orders all drivers, reacts to a
 * click with the selected drivers, writes a title to a UI Text, and reports a full number.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public interface IDriverManager
    {
        int FullNumber
        {
            get;
        }


        List<global::Driver> PrepareDriver(List<global::Driver> allDriverList);

        void OnClickAction(List<global::Driver> selectDriver);

        void SetTitle(Text title, List<global::Driver> selectDriver);
    }



}
