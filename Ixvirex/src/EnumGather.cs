using UnityEngine;

/// <summary>
/// GoldBox is 99, outside the 0–12 run.
/// </summary>
public enum RewardItemType
{
    None = 0,
    Item = 1,
    Magnet = 2,
    Gold = 3,
    TCoin = 4,
    Vip = 5,
    Recruit = 6,
    Meritorious = 7,
    DriverBox = 8,
    Tank = 9,
    Driver = 10,
    LuckyBag = 11,
    Engine = 12,
    // The experience cards (small, medium, large) and loot crystals that level-up rewards show;
    // their numbers are assumed, next after Engine.
    ECard1 = 13,
    ECard2 = 14,
    ECard3 = 15,
    LootPoint = 16,
    GoldBox = 99,
}

public struct RewardVO
{
    public RewardItemType RType;
    public string ItemID, ItemName;
    /// <summary>
    /// Count is uint, so a negative int cast to it wraps to a large value.
    /// </summary>
    public uint Count;
    public string ItemKind;
}
