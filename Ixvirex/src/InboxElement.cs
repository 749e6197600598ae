/*
 * Serializable data record for an inbox message: icons, type, text, count, time, message id and
 * reward tip.
 */
using System;

[Serializable]
public class InboxElement : Element
{
    public string BigIcon;
    public int Type;
    public string Msg;
    public string SmallIcon;
    public int Num;
    public int Time;
    public string MsgId;
    public string RewardTip;

    public InboxElement()
    {
    }
}
