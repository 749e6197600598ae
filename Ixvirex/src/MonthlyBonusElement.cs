/*
 * Serializable data record for a monthly bonus: type, item icon, count and time.
 */
using System;

[Serializable]
public class MonthlyBonusElement : Element
{
    public int Type;
    public string ItemIcon;
    public int ItemNum;
    public int ItemTime;

    public MonthlyBonusElement()
    {
    }
}
