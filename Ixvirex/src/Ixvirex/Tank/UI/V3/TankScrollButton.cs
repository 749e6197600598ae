/*
 * Gives a tank scroll button its sprite names: btn2 when selected, and btn1 for the default and
 * locked states.
 */
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.V3
{
    public class TankScrollButton : StoreItemScrollButton
    {
        public override string BTN_DEFAULT
        {
            get { return "btn1"; }
        }

        public override string BTN_SELECTED
        {
            get { return "btn2"; }
        }

        public override string BTN_LOCK
        {
            get { return "btn1"; }
        }
    }
}
