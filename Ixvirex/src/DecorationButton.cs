/*
 * Supplies the sprite names a scroll button shows when it is in its default, selected and locked
 * states.
 */
using UnityEngine;

public class DecorationButton : ScrollButton
{

    public override string BTN_DEFAULT
    {
        get { return "painting_btn0"; }
    }

    public override string BTN_SELECTED
    {
        get { return "painting_btn2"; }
    }

    public override string BTN_LOCK
    {
        get { return "painting_btn1"; }
    }
}
