/*
 * Keeps lobby-side copies of tank, sub-weapon and driver data in step with server events. A single
 * component created by EnsureInstance fills the tank and sub-weapon lists from GameDataDownloader
 * in Awake, subscribes to Client events in Start and unsubscribes in OnDestroy. Each handler
 * patches the lists in place. Static accessors expose the lists and three "need refresh" flags: a
 * handler clears a flag once fresh data arrives and sets it when a change makes cached data stale,
 * so callers know when to ask the server again.
 */
using System;
using System.Collections.Generic;
using Ixvirex.Networking;
using UnityEngine;

public class LobbyData : MonoBehaviour
{
    /// <summary>
    /// Assigned only by EnsureInstance and cleared in OnDestroy. Any other LobbyData component is
    /// never reachable through the static accessors.
    /// </summary>
    private static LobbyData instance;
    private readonly List<ClientSubWeapon> mAllSubWeapons;
    private readonly List<Driver> mAllDrivers;
    private readonly List<ClientTankInfo> mAllTankInfo;

    /// <summary>
    /// All three flags start true, so data counts as stale until the first matching server reply
    /// clears the flag.
    /// </summary>
    private bool mIsTankNeedRefresh = true;
    private bool mIsSubWeaponNeedRefresh = true;
    private bool mIsDriverNeedRefresh = true;

    /// <summary>
    /// The lists are built here so that Awake can add to them. Because they are readonly, handlers
    /// change their contents but never replace them, and list references held by callers stay
    /// valid.
    /// </summary>
    public LobbyData()
    {
        mAllSubWeapons = new List<ClientSubWeapon>();
        mAllDrivers = new List<Driver>();
        mAllTankInfo = new List<ClientTankInfo>();
    }

    /// <summary>
    /// Unlike the flags below, the list accessors dereference instance without a check, so
    /// EnsureInstance must have run first.
    /// </summary>
    public static List<Driver> AllDrivers
    {
        get { return instance.mAllDrivers; }
    }

    public static List<ClientTankInfo> AllTankInfo
    {
        get { return instance.mAllTankInfo; }
    }

    public static List<ClientSubWeapon> AllSubWeapons
    {
        get { return instance.mAllSubWeapons; }
    }

    /// <summary>
    /// With no instance, the getter reports true and the setter drops the value, so a caller that
    /// checks before EnsureInstance is told to refresh. The other two flags follow the same rule.
    /// </summary>
    public static bool isTankNeedRefresh
    {
        get
        {
            if (instance == null)
            {
                return true;
            }

            return instance.mIsTankNeedRefresh;
        }
        set
        {
            if (instance == null)
            {
                return;
            }

            instance.mIsTankNeedRefresh = value;
        }
    }

    public static bool isSubWeaponNeedRefresh
    {
        get
        {
            if (instance == null)
            {
                return true;
            }

            return instance.mIsSubWeaponNeedRefresh;
        }
        set
        {
            if (instance == null)
            {
                return;
            }

            instance.mIsSubWeaponNeedRefresh = value;
        }
    }

    public static bool isDriverNeedRefresh
    {
        get
        {
            if (instance == null)
            {
                return true;
            }

            return instance.mIsDriverNeedRefresh;
        }
        set
        {
            if (instance == null)
            {
                return;
            }

            instance.mIsDriverNeedRefresh = value;
        }
    }

    /// <summary>
    /// AddComponent runs Awake straight away on the new active object, so the lists are filled from
    /// downloaded data before this method returns.
    /// </summary>
    public static void EnsureInstance()
    {
        if (instance == null)
        {
            var go = new GameObject("LobbyData");
            instance = go.AddComponent<LobbyData>();
        }
    }

    private void Awake()
    {
        // Each downloaded entry becomes one client-side object. If the downloader has no data yet,
        // the list stays empty because this component does not fill it again later.
        if (GameDataDownloader.TankData != null)
        {
            foreach (var tankPair in GameDataDownloader.TankData)
            {
                mAllTankInfo.Add(new ClientTankInfo(tankPair.Value));
            }
        }

        if (GameDataDownloader.GunData != null)
        {
            foreach (var gunPair in GameDataDownloader.GunData)
            {
                mAllSubWeapons.Add(new ClientSubWeapon(gunPair.Value));
            }
        }
    }

    private void Start()
    {
        // Every subscription here has a matching removal in OnDestroy. Keep the two lists in step,
        // or the Client will keep calling handlers on a destroyed component.
        Client.Instance.PreTankOwnInfo += Instance_PreTankOwnInfo;
        Client.Instance.PreGetGarageTankNumber += Instance_PreGetGarageTankNumber;
        Client.Instance.PreSetTankDesignate += Instance_PreSetTankDesignate;
        Client.Instance.PreOpenLockTank += Instance_PreOpenLockTank;
        Client.Instance.PreTankRepair += Instance_PreTankRepair;

        Client.Instance.PreOpenLockDecoration += Instance_PreOpenLockDecoration;
        Client.Instance.PreSetDecoration += Instance_PreSetDecoration;

        Client.Instance.PreGetDriverAllInfo += Instance_PreGetDriverAllInfo;
        Client.Instance.PreSetDriverDesignate += Instance_PreSetDriverDesignate;
        Client.Instance.PreSellDriver += Instance_PreSellDriver;
        Client.Instance.PreDriverCombine += Instance_PreDriverCombine;
        Client.Instance.PreSetGrowLevelDriver += Instance_PreSetGrowLevelDriver;
        Client.Instance.OnDriverLottery += Instance_OnDriverLottery;

        Client.Instance.OnGetGun2OwnInfo += Instance_OnGetGun2OwnInfo;
        Client.Instance.PreGetGarageGun2Number += Instance_PreGetGarageGun2Number;

        Client.Instance.PreFinishStrengthen += Instance_PreFinishStrengthen;
        Client.Instance.PreFinishStrengthenByCash += Instance_PreFinishStrengthenByCash;
    }

    private void OnDestroy()
    {
        // Clearing instance makes the refresh flags report true again and lets EnsureInstance
        // create a new component.
        instance = null;
        Client.Instance.PreTankOwnInfo -= Instance_PreTankOwnInfo;
        Client.Instance.PreGetGarageTankNumber -= Instance_PreGetGarageTankNumber;
        Client.Instance.PreSetTankDesignate -= Instance_PreSetTankDesignate;
        Client.Instance.PreOpenLockTank -= Instance_PreOpenLockTank;
        Client.Instance.PreTankRepair -= Instance_PreTankRepair;

        Client.Instance.PreOpenLockDecoration -= Instance_PreOpenLockDecoration;
        Client.Instance.PreSetDecoration -= Instance_PreSetDecoration;

        Client.Instance.PreGetDriverAllInfo -= Instance_PreGetDriverAllInfo;
        Client.Instance.PreSetDriverDesignate -= Instance_PreSetDriverDesignate;
        Client.Instance.PreSellDriver -= Instance_PreSellDriver;
        Client.Instance.PreDriverCombine -= Instance_PreDriverCombine;
        Client.Instance.PreSetGrowLevelDriver -= Instance_PreSetGrowLevelDriver;
        Client.Instance.OnDriverLottery -= Instance_OnDriverLottery;

        Client.Instance.OnGetGun2OwnInfo -= Instance_OnGetGun2OwnInfo;
        Client.Instance.PreGetGarageGun2Number -= Instance_PreGetGarageGun2Number;

        Client.Instance.PreFinishStrengthen -= Instance_PreFinishStrengthen;
        Client.Instance.PreFinishStrengthenByCash -= Instance_PreFinishStrengthenByCash;
    }

    #region SubWeapon
    /// <summary>
    /// On failure nothing changes. On success, if at least one item is owned, it writes
    /// "get_garage_gun2_number" followed by the owned IDs as a JSON array, for example ["g1","g2"].
    /// When nothing is owned, no request is sent. The refresh flag is cleared in
    /// Instance_PreGetGarageGun2Number, not here.
    /// </summary>
    private void Instance_OnGetGun2OwnInfo(bool success, Dictionary<string, object> own, object[] discounts)
    {
        if (success)
        {
            mAllSubWeapons.UpdateFromSocket(own, discounts);
            mAllSubWeapons.FilterByStore();
            if (own.Count > 0)
            {
                string[] ownIDs = new string[own.Count];
                own.Keys.CopyTo(ownIDs, 0);
                NetworkManager.Instance.WriteSocket("get_garage_gun2_number " + JsonFx.Json.JsonWriter.Serialize(ownIDs));
            }
        }
    }

    /// <summary>
    /// Updates only the sub-weapons whose Id appears in the socket dictionary; entries for ids not
    /// in AllSubWeapons are ignored.
    /// </summary>
    private void Instance_PreGetGarageGun2Number(Dictionary<string, ClientSubWeapon> socketSubWeapons)
    {
        foreach (var subWeapon in AllSubWeapons)
        {
            if (socketSubWeapons.ContainsKey(subWeapon.Id))
            {
                subWeapon.UpdateFromSocket(socketSubWeapons[subWeapon.Id]);
            }
        }

        mIsSubWeaponNeedRefresh = false;
    }

    #endregion
    #region Tank

    private void Instance_PreTankOwnInfo(Dictionary<string, object> owned,
                                         object[] discounts,
                                         string errMsg)
    {
        // The flag is cleared before the list update, whatever errMsg holds.
        mIsTankNeedRefresh = false;
        mAllTankInfo.UpdateFromSocket(owned, discounts);
        mAllTankInfo.FilterByStore();
    }

    /// <summary>
    /// Finds the tank by Id; an id not in the list changes nothing. The unlock and repair handlers
    /// below look tanks up the same way.
    /// </summary>
    private void Instance_PreGetGarageTankNumber(ClientTankInfo socketTankInfo)
    {
        var tank = AllTankInfo.Find(t => t.Id == socketTankInfo.Id);
        if (tank != null)
        {
            tank.UpdateFromSocket(socketTankInfo);
        }
    }

    /// <summary>
    /// Marks only sub-weapon data stale; tank data is left as it is.
    /// </summary>
    private void Instance_PreSetTankDesignate(string tankId)
    {
        mIsSubWeaponNeedRefresh = true;
    }

    private void Instance_PreOpenLockTank(string tankId)
    {
        var tank = AllTankInfo.Find(t => t.Id == tankId);
        if (tank != null)
        {
            tank.SetOwnd(true);
        }
    }

    private void Instance_PreTankRepair(string tankId)
    {
        var tank = AllTankInfo.Find(t => t.Id == tankId);
        if (tank != null)
        {
            tank.Repair();
        }
    }

    #endregion

    #region Decoraton

    /// <summary>
    /// Only skins are handled, and other decoration types fall through the switch without changing
    /// anything. A skin is added as owned to every tank whose AllSkins lists it, so a skin shared
    /// by two tanks is unlocked on both.
    /// </summary>
    private void Instance_PreOpenLockDecoration(int decorationType, string itemId)
    {
        var itemType = (DecorationType)decorationType;
        switch (itemType)
        {
            case DecorationType.Skin:
            {
                foreach (var tank in mAllTankInfo)
                {
                    foreach (var skinId in tank.AllSkins)
                    {
                        if (skinId == itemId)
                        {
                            tank.AddOwnedSkin(itemId);
                        }
                    }
                }
            }
                break;
        }
    }

    private void Instance_PreSetDecoration(string tankId, int decorationType, string itemId)
    {
        ClientTankInfo tank = mAllTankInfo.Find(t => t.Id == tankId);
        if (tank != null)
        {
            tank.SetDecoration((DecorationType)decorationType, itemId);
        }
    }

    #endregion

    #region Driver


    /// <summary>
    /// Rebuilds the driver pool from the dictionary's values and ignores its keys. Clear followed
    /// by AddRange replaces the contents but keeps the same list object. Drivers already in a
    /// tank's Drivers list remain the earlier objects.
    /// </summary>
    private void Instance_PreGetDriverAllInfo(Dictionary<string, object> dict)
    {
        var list = new List<object>();
        foreach (var pair in dict)
        {
            list.Add(pair.Value);
        }
        mAllDrivers.Clear();
        mAllDrivers.AddRange(Driver.Parse(list));
        mIsDriverNeedRefresh = false;
    }

    /// <summary>
    /// Replaces the tank's driver list with drivers looked up by SerialId in AllDrivers. Empty ids
    /// and ids missing from the pool are skipped: ["d1","","dx"] with only d1 known leaves one
    /// driver.
    /// </summary>
    private void Instance_PreSetDriverDesignate(string tankId, List<string> drivers)
    {
        mIsSubWeaponNeedRefresh = true;
        ClientTankInfo tank = AllTankInfo.Find(t=> t.Id == tankId);
        if (tank == null)
        {
            return;
        }
        tank.Drivers.Clear();
        foreach (string driverId in drivers)
        {
            if(string.IsNullOrEmpty(driverId))
            {
                continue;
            }
            Driver driver = AllDrivers.Find(d=>d.SerialId == driverId);
            if(driver != null)
            {
                tank.Drivers.Add(driver);
            }
        }
    }

    /// <summary>
    /// Sold drivers are removed from the pool and from every tank's list.
    /// </summary>
    private void Instance_PreSellDriver(List<string> drivers)
    {
        mIsSubWeaponNeedRefresh = true;
        RemoveDriver(drivers);
        foreach (var tank in AllTankInfo)
        {
            tank.Drivers.RemoveAll(d=>drivers.Contains(d.SerialId));
        }
    }

    /// <summary>
    /// Combined drivers are removed from the pool only.
    /// </summary>
    private void Instance_PreDriverCombine(List<string> list)
    {
        RemoveDriver(list);
    }

    /// <summary>
    /// Acts only when exactly one entry arrives; null, empty or multi-entry payloads are ignored,
    /// so the loop runs once.
    /// </summary>
    private void Instance_PreSetGrowLevelDriver(Dictionary<string, object> dict)
    {
        if (dict == null || dict.Count != 1)
        {
            return;
        }

        foreach (var driverData in dict)
        {
            OnDriverDataUpdate(driverData);
        }
    }

    /// <summary>
    /// The lottery result is not merged here. Setting the flag makes the next check fetch the whole
    /// driver list again.
    /// </summary>
    private void Instance_OnDriverLottery(int returnCode,
                                          Ixvirex.Tank.UI.V3.DriverData[] drivers,
                                          int currency,
                                          string errMsg)
    {
        mIsDriverNeedRefresh = true;
    }

    /// <summary>
    /// Updates the pool entry and then any driver with the same SerialId in the tanks' lists, since
    /// after a rebuild those can be separate objects. An empty id, or a driver missing from the
    /// pool, returns before any tank is touched.
    /// </summary>
    private void OnDriverDataUpdate(KeyValuePair<string, object> pair)
    {
        var Id = pair.Key;
        var dict = pair.Value as Dictionary<string, object>;
        if (string.IsNullOrEmpty(Id))
        {
            return;
        }

        var driver = AllDrivers.Find(d => d.SerialId == Id);
        if (driver == null)
        {
            return;
        }

        driver.UpdateDriver(dict);

        foreach (var tankInfo in AllTankInfo)
        {
            var tankDriver = tankInfo.Drivers.Find(d => d.SerialId == Id);
            if (tankDriver != null)
            {
                tankDriver.UpdateDriver(dict);
            }
        }
    }

    /// <summary>
    /// A null list is ignored.
    /// </summary>
    private void RemoveDriver(List<string> list)
    {
        if (list != null)
        {
            AllDrivers.RemoveAll(d => list.Contains(d.SerialId));
        }
    }

    #endregion

    /// <summary>
    /// Both strengthening events go through the same handler.
    /// </summary>
    private void Instance_PreFinishStrengthen(string tankOrSubId, int part /*1基本2装甲3裝填4機動*/, int level)
    {
        Instance_PreFinishStrengthenByCash(tankOrSubId, part, level);
    }

    /// <summary>
    /// Only parts 1 to 4 change a tank's component level, so part 5, for example, is ignored. The
    /// id is searched among tanks only, so a sub-weapon id finds nothing here.
    /// </summary>
    private void Instance_PreFinishStrengthenByCash(string tankOrSubId, int part, int level)
    {
        if (part >= 1 && part <= 4)
        {
            var tank = mAllTankInfo.Find(t => t.Id == tankOrSubId);
            if (tank != null)
            {
                tank.SetComponentLevel(part, level);
            }
        }
    }
}
