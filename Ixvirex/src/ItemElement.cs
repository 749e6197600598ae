/*
 * Serializable data record describing an item. It holds its icon, type and use codes, rank limit,
 * quality, bag and key ids, time limit, stacking, price with currency code, obtain method, and
 * four generic float parameters.
 */
using System;

[Serializable]
public class ItemElement : Element
{
    public string IconName;
    public int ItemType;
    public int UseType;
    public int RankLevelLimit;
    public int Quality;
    public string LuckyBagId;
    public string KeyId;
    public int KeyNum;
    public int TimeLimit;
    public int Stacking;
    public int MoneyType;
    public int Price;
    public string ObtainMethod;
    public float Parameter1;
    public float Parameter2;
    public float Parameter3;
    public float Parameter4;

    public ItemElement()
    {
    }
}
