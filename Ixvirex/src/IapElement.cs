/*
 * Serializable data record for one in-app purchase entry: icon, type, title, coin amount, price
 * and display strings.
 */
using System;

[Serializable]
public class IapElement : Element
{
    public string Icon;
    public int Type;
    public string Title;
    public int Coin;
    public float Price;
    public string Disacount;
    public int Show;
    public string PriceTemp;

    public IapElement()
    {
    }
}
