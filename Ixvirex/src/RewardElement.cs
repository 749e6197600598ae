/*
 * Serializable data record for a reward: item id, type code, count, buff and magnet cost.
 */
using System;

[Serializable]
public class RewardElement : Element
{
    public string ItemId;
    public int R_Type;
    public int NUM;
    public string Buff;
    public int MagnetCost;

    public RewardElement()
    {
    }
}
