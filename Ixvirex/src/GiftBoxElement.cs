/*
 * Serializable data record for a gift box, holding icons, type, count, time and a message id.
 */
using System;

[Serializable]
public class GiftBoxElement : Element
{
    public string Icon;
    public int Type;
    public string SmallIcon;
    public int Num;
    public int Time;
    public string MsgId;

    public GiftBoxElement()
    {
    }
}
