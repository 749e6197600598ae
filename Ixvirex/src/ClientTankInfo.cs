/*
 * Holds a tank's client-side state as a permanent store item: component levels, durability, repair
 * state, skins, paint, decals and drivers. The config constructor sets defaults, including
 * DefaultSkin and the AllSkins list taken from a '#'-separated string. The dictionary constructor
 * parses one server record into an owned instance, and UpdateFromSocket copies that record onto
 * the config instance with the matching Id and sets SocketUpdated. GetPreviewTank tries a
 * decoration on a partial copy, while SetDecoration, Repair and SetComponentLevel change the live
 * tank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// 客户端坦克类（属于TankData数据类下的一个子类） 
/// 1：为了客户端存储方便，和减少冗余运算更新；2：打包不放在同一个dll下
/// </summary>
public class ClientTankInfo : StoreItem
{
    public ClientTankInfo(TankDataElement e)
    {
        Id = e.Id;
        PowerLv = ArmorLv = ReloadLv = SpeedLv = 0;
        // DurabilityMax is set only here, and Repair later restores Durability to it.
        DurabilityMax = Durability = e.Durablity;
        UnlockType = (emUnlockType)e.UnlockType;
        UnlockVariable = e.UnlockVariable;
        MoneyType = (emMoneyType)e.MoneyType;
        Price = e.Price;
        GrowCost = e.GrowCost;
        Drivers = new List<Driver>();

        OwnedSkins = new List<string>();
        AllSkins = new List<string>();
        if (!string.IsNullOrEmpty(e.Skin)) {
            // "a#b##c" gives Skin and DefaultSkin "a" and AllSkins a, b, c, because empty pieces
            // are skipped; an empty first piece still sets DefaultSkin to the empty string.
            var seps = e.Skin.Split(new char[] { '#' });
            for (int i = 0; i < seps.Length; ++i) {
                if (i == 0) Skin = DefaultSkin = seps[i];
                if (!string.IsNullOrEmpty(seps[i])) AllSkins.Add(seps[i]);
            }
        }

        Paint = e.DefaultPaint;
        DefaultPaint = e.DefaultPaint;

        Star = e.Star;
        Store = e.Store;
        DriverNum = e.DriverNum;
        Owned = false;
        RepairFlag = false;

        SocketUpdated = false;
    }

    //从服务器传过数据结构，解析出来
    public ClientTankInfo(object obj)
    {
        // If obj is not a string-keyed dictionary, none of the properties are set.
        var tankData = obj as Dictionary<string, object>;
        if (tankData != null)
        {
            Id = Utility.GetStringValue(tankData, "id", string.Empty);
            ArmorLv = Utility.GetIntValue(tankData, "armor_lv", 0);
            PowerLv = Utility.GetIntValue(tankData, "power_lv", 0);
            ReloadLv = Utility.GetIntValue(tankData, "reload_lv", 0);
            SpeedLv = Utility.GetIntValue(tankData, "speed_lv", 0);
            Skin = Utility.GetStringValue(tankData, "set_skin", string.Empty);
            Decals = Utility.GetStringValue(tankData, "set_decals", string.Empty);
            Paint = Utility.GetStringValue(tankData, "set_paint", string.Empty);

            // DefaultPaint and DefaultSkin are never assigned in this constructor, so "0" or empty
            // becomes null here; UpdateFromSocket then swaps null for the config defaults through
            // its ?? fallbacks.
            if (Paint == "0" || Paint == string.Empty)
                Paint = DefaultPaint;
            // A decal of "0" means no decal and is stored as an empty string.
            if (Decals == "0")
                Decals = string.Empty;
            if (Skin == "0" || Skin == string.Empty)
                Skin = DefaultSkin;

            Durability = Utility.GetIntValue(tankData, "durability", 0);
            Owned = true;

			var sOwnedSkins = Utility.GetListValue(tankData, "skin_info", null);
			if (sOwnedSkins != null)
				OwnedSkins = new List<string>( sOwnedSkins.ConvertAll(o => o.ToString()) );
			else
				OwnedSkins = new List<string>();
            
            // Without durability_decrease_info no repair is pending, so the cost is 0 and the flag
            // is false.
            var repairInfo = Utility.GetDictionaryValue(tankData, "durability_decrease_info", null);
            if (repairInfo != null)
            {
                RepairCost = Utility.GetIntValue(repairInfo, "price", 0);
                RepairFlag = Utility.GetIntValue(repairInfo, "flag", 0) == 1;
            }
            else
            {
                RepairCost = 0;
                RepairFlag = false;
            }

            //driver解析
            Drivers = Driver.Parse(Utility.GetListValue(tankData, "driver_info", null));
        }

    }

    /// <summary>
    /// Copies only what a decoration preview needs. Drivers is the same list object as the
    /// source's, and AllSkins, OwnedSkins, the defaults and Owned are not copied.
    /// </summary>
    private ClientTankInfo(ClientTankInfo cloneSource)
    {
        Id = cloneSource.Id;
        PowerLv = cloneSource.PowerLv;
        ArmorLv = cloneSource.ArmorLv;
        ReloadLv = cloneSource.ReloadLv;
        SpeedLv = cloneSource.SpeedLv;
        Skin = cloneSource.Skin;
        Decals = cloneSource.Decals;
        Paint = cloneSource.Paint;
        Drivers = cloneSource.Drivers;
        Durability = cloneSource.Durability;
    }

	public const float MAX_ARMOR = 3000;
	public const float MAX_POWER = 600;
	public const float MAX_RELOAD = 8f;
	public const float MAX_SPEED = 70;

	//重载抽象基类的属性
    public override bool IsPermanent { get { return true; } }
    public int ArmorLv { get; private set; }
    public int PowerLv { get; private set; }
    public int ReloadLv { get; private set; }
    public int SpeedLv { get; private set; }
    public int Durability { get; private set; }
    public int DurabilityMax { get; private set; }
    public string Skin { get; private set; }
    public string GrowCost { get; private set; }
    public string Paint { get; private set; }
    public string Decals { get; private set; }

    public string DefaultSkin { get; private set; }
    public List<string> OwnedSkins { get; private set; }
    public List<string> AllSkins { get; private set; }

    public string DefaultPaint { get; private set; }
    public int Star { get; private set; }
	public int RepairCost { get; private set; }
    public bool RepairFlag { get; private set; }
    public int DriverNum { get; private set; }
    public List<Driver> Drivers { get; private set; }

	//客户端TankDatas通过更新这个属性表示相关信息是否是最新的
	public bool SocketUpdated { get; private set; }
	//更新数据
	public void UpdateFromSocket(ClientTankInfo info)
	{
		// Only a record with the same Id is applied, and config-only values such as AllSkins,
		// DurabilityMax and Price stay as they are.
		if (Id == info.Id)
		{
			ArmorLv = info.ArmorLv;
			PowerLv = info.PowerLv;
			ReloadLv = info.ReloadLv;
			SpeedLv = info.SpeedLv;
			Skin = info.Skin ?? DefaultSkin;
	        Decals = info.Decals;
			Paint = info.Paint ?? DefaultPaint;
            Durability = info.Durability;
            RepairCost = info.RepairCost;
            RepairFlag = info.RepairFlag;
            Owned = info.Owned;
            // Owned skins are merged, not replaced: each incoming skin listed in AllSkins is
            // appended to the existing list, and skins not in AllSkins are dropped.
            foreach (var os in info.OwnedSkins)
                if (AllSkins.Contains(os))
                    OwnedSkins.Add(os);
            Drivers = info.Drivers;

			// Marks the data as fresh, which makes NeedRefresh false.
			SocketUpdated = true;
		}
	}

    /// <summary>
    /// True for an owned tank that has not yet received a server update.
    /// </summary>
    public bool NeedRefresh { get { return Owned && !SocketUpdated; } }

	//限定更新范围的推荐写法
	public ClientTankInfo GetPreviewTank(Ixvirex.Tank.UI.V3.DecorationType type, string itemId)
	{
        // The cast maps the UI enum to DecorationType by underlying numeric value.
        return GetPreviewTank((DecorationType)type, itemId); 
	}
    public ClientTankInfo GetPreviewTank(DecorationType type, string itemId)
    {
        //生成一个新的坦克对象。经过核对，PreviewTank的methods不会和myTank同步，以防止出错，直接复制即可
        var tank = new ClientTankInfo(this);
        //新坦克对象替代原有的部件详细信息
        switch (type)
        {
            case DecorationType.Paint:
                tank.Paint = itemId;
                break;
            case DecorationType.Decals:
                tank.Decals = itemId;
                break;
            case DecorationType.Skin:
                tank.Skin = itemId;
                break;
            // Any other type returns an unchanged copy.
            default:
                break;
        }
        return tank;
    }

	public void Repair()
	{
		// Repair restores full durability and clears any pending repair cost and flag.
		Durability = DurabilityMax;
		RepairCost = 0;
        RepairFlag = false;
	}

    public override string ToString()
    {
        return string.Format("[ClientTankInfo] Id: {0}, Owned: {1}, SocketUpdated: {2}", Id, Owned, SocketUpdated);
    }

	//对已经解锁的物品，若支持购买的，则必须重写该方法
    public void SetOwnd(bool own){ this.Owned = own; }
    public override void UpdateOwnership(object obj)
    {
        // For tanks the ownership object sets the repair flag, not Owned.
        RepairFlag = obj.ConvertToBool();
    }

    public void AddOwnedSkin(string skin)
    {
        // Adds the skin only if it is not already listed, so repeated calls keep one entry.
        if (!OwnedSkins.Exists(s => s == skin))
            OwnedSkins.Add(skin);
    }


	//更换装饰、外观(部件等级由传送带来) 公有命名方法
    public void SetDecoration(Ixvirex.Tank.UI.V3.DecorationType decorationType, string itemId) { SetDecoration((DecorationType)decorationType, itemId); }
	public void SetDecoration(DecorationType decorationType, string itemId)
    {
        switch (decorationType)
        {
            case DecorationType.Paint:
                Paint = itemId;
                break;
            case DecorationType.Decals:
                Decals = itemId;
                break;
            case DecorationType.Skin:
                // A skin changes only to the empty string or to an id in AllSkins, and any other
                // id is ignored; paint and decals are not checked.
                if (itemId == string.Empty || AllSkins.Exists(s => s == itemId))
                    Skin = itemId;
                break;
            default:
                break;
        }
    }

    public int GetComponentLevel(TankComponent tankComponent)
    {
        switch(tankComponent)
        {
            // Gun maps to power, Hull to armor, Track to speed and Turret to reload, the same
            // mapping SetComponentLevel uses.
            case TankComponent.Gun:return PowerLv;
            case TankComponent.Hull: return ArmorLv;
            case TankComponent.Track: return SpeedLv;
            case TankComponent.Turret: return ReloadLv;
        }
        // Any component outside the four above gives -1.
        return -1;
    }

    public void SetComponentLevel(int part, int level)
    {
        // The int is cast to TankComponent, and a value outside the four cases changes nothing.
        switch((TankComponent)part)
        {
            case TankComponent.Gun: PowerLv = level; break;
            case TankComponent.Hull: ArmorLv = level; break; 
            case TankComponent.Track: SpeedLv = level; break;
            case TankComponent.Turret: ReloadLv = level; break;
        }
    }
}
