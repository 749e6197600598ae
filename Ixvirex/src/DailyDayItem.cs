/*
 * Abstract day entry: subclasses decide how its bonus, claim and background are shown.
 */
using UnityEngine;

public abstract class DailyDayItem : MonoBehaviour
{
    public bool Claimed;

    public abstract void SetBonus(string value);
    public abstract void RunClaim();
    public abstract void SetBackground();
}
