/*
 * Sub-menu mode button whose click does exactly what ModeObj's does.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SubModeObj : ModeObj
    {

        protected override void ClickAction()
        {
            base.ClickAction();
        }
    }
}
