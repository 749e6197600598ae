/*
 * Models one sub-weapon (bullet) as a permanent store item that unlocks by player level. The
 * config constructor builds an unowned level-0 entry whose upgraded stats equal its base stats.
 * The dictionary constructor builds an owned entry from server data and adds the next-level deltas
 * to get the upgraded stats. UpdateFromSocket copies such a server-built instance onto the config
 * instance with the same Id. PassUpgradeInterval gates each upgrade by player level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// 客户端子弹类
/// </summary>
public class ClientSubWeapon : StoreItem
{  
    //重载基类，因子弹中的成长（培养）是永久性的、无物品类型的
    public override bool IsPermanent { get { return true; } }
    public emBulletType Type;
    public int Level;
    //武器升级间隔，每升一级需要玩家的等级要达到解锁等级加上升级间隔
    public int UpgradeInterval;
    public float Power { get; private set; }
    /// <summary>
    /// Each "Upgraded" value is what the matching stat becomes after the next level-up, so the UI
    /// can show current and next values side by side.
    /// </summary>
    public float PowerUpgraded { get; private set; }
    public float Reload { get; private set; }
    public float ReloadUpgraded { get; private set; }
    public int Amount { get; private set; }
    public int AmountUpgraded { get; private set; }
    //重载基类，子弹的解锁与坦克一样依赖于玩家等级
    public override emUnlockType UnlockType { get { return emUnlockType.Level; } }

    public string GrowGun2;
    public string GrowCost { get; private set; }

    public static readonly int SUBWAPON_MAX_LEVEL = 5;

    public bool isMaxLevel
    {
        // True only when Level equals exactly 5.
        get { return Level == SUBWAPON_MAX_LEVEL; }
    }

    //保存了配置表中可取得的所有信息的数据类
    public SpGunElement element;

    public ClientSubWeapon(SpGunElement e)
    {
        element = e;
        Id = e.Id;
        Type = (emBulletType)e.Type;
        Power = e.Power;
        Reload = e.Reload;
        Amount = e.Amount;
        Level = 0;
        UnlockVariable = e.UnlockLevel;
        UpgradeInterval = e.Upgrade;
        Owned = false;
        MoneyType = (emMoneyType)e.MoneyType;
        Price = e.Price;
        Store = e.Store;
        // Config data carries no next-level increase, so the upgraded stats start equal to the
        // base stats.
        PowerUpgraded = e.Power;
        ReloadUpgraded = e.Reload;
        AmountUpgraded = e.Amount;
        GrowGun2 = e.GrowGun2;
        GrowCost = e.GrowCost;
    }

    //从服务器传回的数据解析出来
    public ClientSubWeapon(Dictionary<string, object> dict)
    {
        // Only server-side stats are read here, and element, UnlockVariable, UpgradeInterval,
        // Price and the other config fields keep their default values.
        Id = Utility.GetStringValue(dict, "id", string.Empty);
        //根据客户端的数据，实时更新数值（已经购买的情况下）
        Power = Utility.GetFloatValue(dict, "power", 0f);
        Reload = Utility.GetFloatValue(dict, "reload", 0f);
        Amount = Utility.GetIntValue(dict, "amount", 0);
        Level = Utility.GetIntValue(dict, "g2_lv", 0);
        Owned = true;

        var nsInfo = Utility.GetDictionaryValue(dict, "next_strengthen_info", null);
        // Upgraded values are base plus the deltas in next_strengthen_info: power 100 with a power
        // delta of 15 gives PowerUpgraded 115.
        PowerUpgraded = Power + Utility.GetFloatValue(nsInfo, "power", 0f);
        ReloadUpgraded = Reload + Utility.GetFloatValue(nsInfo, "reload", 0f);
        AmountUpgraded = Amount + Utility.GetIntValue(nsInfo, "amount", 0);
    }

    //从服务器传送的数据更新（已经购买的情况下） 属性在客户端代码修改
    public void UpdateFromSocket(ClientSubWeapon weapon)
    {
        // A weapon with a different Id is ignored, and config fields such as UnlockVariable,
        // UpgradeInterval, Price and element are kept.
        if (Id == weapon.Id)
        {
            Power = weapon.Power;
            Reload = weapon.Reload;
            Amount = weapon.Amount;
            Level = weapon.Level;
            Owned = true;
            PowerUpgraded = weapon.PowerUpgraded;
            ReloadUpgraded = weapon.ReloadUpgraded;
            AmountUpgraded = weapon.AmountUpgraded;
        }
    }

    //由等级信息，来修改购买情况
    public override void UpdateOwnership(object obj)
    {
        // The ownership object carries the level, converted with ConvertToInt32, and Owned is left
        // unchanged here.
        Level = obj.ConvertToInt32();
    }

    //判断正在查看的子弹是否需要角色到到一定等级才可升级
    public bool PassUpgradeInterval(int playerLevel, out int requiredLevel)
    {
        // With UnlockVariable 10 and UpgradeInterval 3, level 0 needs player level 13 and level 2
        // needs 19, and a player level equal to the requirement passes.
        requiredLevel = UnlockVariable + (Level + 1) * UpgradeInterval;
        return playerLevel >= requiredLevel;
    }
}
