/*
 * Holds one of the player's drivers: its server fields, the tanks it is assigned to, and values
 * derived from its data-table element. A driver is built from a server dictionary (once per entry
 * in Parse), from explicit values, or from another driver, and UpdateDriver applies partial server
 * updates. The element is looked up by Id on first use and cached, and every derived property
 * returns 0 or false while there is no element.
 */
using System.Collections.Generic;
using Ixvirex;

public class Driver
{
    public string SerialId;
    public string Id;
    public int Level;
    public int Exp;
    public int LevelPlus;
    public int EffPlus1;
    public int EffPlus2;
    public int EffPlus3;
    public bool IsLock;
    public double GetTime;

    public List<string> Tanks;

    /// <summary>
    /// Cached element; it stays null while the lookup fails, so each access tries again.
    /// </summary>
    private DriverElement mElement;

    public Driver(string serialId, string id, double getTime, int level, int exp, int levelPlus, int effPlus1, int effPlus2, int effPlus3, List<string> tanks, bool isLock)
    {
        this.SerialId = serialId;
        this.Id = id;
        this.GetTime = getTime;
        this.Level = level;
        this.Exp = exp;
        this.LevelPlus = levelPlus;
        this.EffPlus1 = effPlus1;
        this.EffPlus2 = effPlus2;
        this.EffPlus3 = effPlus3;
        this.Tanks = tanks;
        this.IsLock = isLock;
    }

    public Driver(Driver driver)
    {
        this.SerialId = driver.SerialId;
        this.Id = driver.Id;
        this.GetTime = driver.GetTime;
        this.Level = driver.Level;
        this.Exp = driver.Exp;
        this.LevelPlus = driver.LevelPlus;
        this.EffPlus1 = driver.EffPlus1;
        this.EffPlus2 = driver.EffPlus2;
        this.EffPlus3 = driver.EffPlus3;
        this.Tanks = driver.Tanks;
        this.IsLock = driver.IsLock;
    }

    public Driver(Dictionary<string, object> dict)
    {
        // Missing keys fall back to empty or zero, and only a lock_flag of exactly 1 counts as
        // locked.
        SerialId = dict.GetStringValue("Did", string.Empty);
        Id = dict.GetStringValue("item_id", string.Empty);
        GetTime = dict.GetDoubleValue("get_time", 0);
        Level = dict.GetIntValue("level", 0);
        Exp = dict.GetIntValue("exp", 0);
        LevelPlus = dict.GetIntValue("lv_plus", 0);
        EffPlus1 = dict.GetIntValue("effect_plus_1", 0);
        EffPlus2 = dict.GetIntValue("effect_plus_2", 0);
        EffPlus3 = dict.GetIntValue("effect_plus_3", 0);
        IsLock = dict.GetIntValue("lock_flag", 0) == 1;
        Tanks = new List<string>();
        var tanks = dict.GetListValue("tanks", null);
        if (tanks != null)
        {
            foreach (var obj in tanks)
            {
                var tankId = Utility.ConvertToString(obj);
                // Tank entries that convert to a null or empty id are skipped.
                if (!string.IsNullOrEmpty(tankId))
                    Tanks.Add(tankId);
            }
        }
    }

    public int NowMaxLevel
    {
        get
        {
            // The base cap plus the plus levels, for example LevelToMax 40 with LevelPlus 3 gives
            // 43.
            return Element == null ? 0 : Element.LevelToMax + LevelPlus;
        }
    }

    public int EffectV1
    {
        get
        {
            // Element base value plus the driver's own bonus; EffectV2 and EffectV3 follow the
            // same rule.
            return Element == null ? 0 : Element.Effect1Num + EffPlus1;
        }
    }

    public int EffectV2
    {
        get
        {
            return Element == null ? 0 : Element.Effect2Num + EffPlus2;
        }
    }

    public int EffectV3
    {
        get
        {
            return Element == null ? 0 : Element.Effect3Num + EffPlus3;
        }
    }
    
    public bool Eff1IsMax
    {
        get
        {
            // True once the combined value reaches the element's maximum for that effect.
            return Element != null && EffectV1 >= Element.Effect1Max;
        }
    }

    public bool Eff2IsMax
    {
        get
        {
            return Element != null && EffectV2 >= Element.Effect2Max;
        }
    }

    public bool Eff3IsMax
    {
        get
        {
            return Element != null && EffectV3 >= Element.Effect3Max;
        }
    }

    public bool IsPlusToMax
    {
        get
        {
            // True when Level has reached the current cap, plus levels included.
            return Element != null && Level >= (Element.LevelToMax + LevelPlus);
        }
    }

    public bool IsLevelToFinal
    {
        get
        {
            // Uses 10, the same limit as LevelPlusIsMax, so this is the cap with every plus level:
            // LevelToMax 40 gives 50.
            return Element != null && Level >= (Element.LevelToMax + 10);
        }
    }

    public bool LevelPlusIsMax
    {
        get
        {
            return Element != null && LevelPlus >= 10;
        }
    }

    public bool IsUseInTank
    {
        get
        {
            return Tanks != null && Tanks.Count > 0;
        }
    }

    public DriverElement Element
    {
        get
        {
            if (mElement == null && !GameDataDownloader.DriverData.TryGetValue(Id, out mElement))
            {
            }
            return mElement;
        }
    }

    /// <summary>
    /// Only keys that are present change. Each one is read again through GetIntValue with default
    /// 0, and the tank list is replaced only when GetListValue returns a list.
    /// </summary>
    public void UpdateDriver(Dictionary<string, object> dict)
    {
        object value;
        if (dict.TryGetValue("level", out value))
        {
            Level = dict.GetIntValue("level", 0);
        }
        if (dict.TryGetValue("exp", out value))
        {
            Exp = dict.GetIntValue("exp", 0);
        }
        if (dict.TryGetValue("lv_plus", out value))
        {
            LevelPlus = dict.GetIntValue("lv_plus", 0);
        }
        if (dict.TryGetValue("effect_plus_1", out value))
        {
            EffPlus1 = dict.GetIntValue("effect_plus_1", 0);
        }
        if (dict.TryGetValue("effect_plus_2", out value))
        {
            EffPlus2 = dict.GetIntValue("effect_plus_2", 0);
        }
        if (dict.TryGetValue("effect_plus_3", out value))
        {
            EffPlus3 = dict.GetIntValue("effect_plus_3", 0);
        }
        if (dict.TryGetValue("tanks", out value))
        {
            var tanks = dict.GetListValue("tanks", null);
            if (tanks != null)
            {
                Tanks.Clear();
                foreach (var obj in tanks)
                {
                    var tankId = Utility.ConvertToString(obj);
                    if (!string.IsNullOrEmpty(tankId))
                        Tanks.Add(tankId);
                }
            }
        }
    }
    
    /// <summary>
    /// A null input gives an empty list, and each entry is cast to a dictionary before it is
    /// parsed.
    /// </summary>
    public static List<Driver> Parse(List<object> objsList)
    {
        var driverList = new List<Driver>();
        if (objsList != null)
        {
            foreach (var obj in objsList)
            {
                var itemDict = obj as Dictionary<string, object>;
                driverList.Add(new Driver(itemDict));
            }
        }
        else
        {
        }
        return driverList;
    }
}
