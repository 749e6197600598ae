/*
 * Day entry that only implements the background change; setting the bonus and claiming do nothing
 * here.
 */
using UnityEngine;

public class DailyItemGoldBox : DailyDayItem
{
    public dfSprite BackGround;
    public dfSprite DailyBox;
    public dfSprite LockIcon;
    public dfLabel DailyLabel;


    public override void SetBackground()
    {
        // Switches to the selected frame sprite and hides the lock icon.
        this.BackGround.SpriteName = "frame_02_selected";
        this.LockIcon.IsVisible = false;
    }


    public override void SetBonus(string value)
    {

    }

    public override void RunClaim()
    {

    }
}
