/*
 * Holds one configuration record per driver, plus dictionary extensions that turn a table of
 * drivers into id lists. Each helper walks the whole dictionary in its enumeration order. Each
 * collects the element's own Id field, not the dictionary key, so the two should agree. The list
 * helpers hand back a fresh list through an out parameter. GetRelatedWeaponList instead builds a
 * reverse index from weapon key to driver ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DriverElement : Element
{
    public int Rank;
    public int LevelToMax;
    public int Armor;
    public string GrowArmor;
    public int Power;
    public string GrowPower;
    public string Effect1Id;
    public int Effect1Num;
    public int Effect1Max;
    public string Effect2Id;
    public int Effect2Num;
    public int Effect2Max;
    public string Effect3Id;
    public int Effect3Num;
    public int Effect3Max;
    public string SuitTank;
    public float TankUpdate;
    public int MoneyType;
    public int Price;
    public string Title;
    public string GrowExp;
    public string TerrainFit;
    public float TerrainNum;
    public string FormationFit;
    public int FormationNum;
    public int WeaponType;
    public bool IsActivity;
    public string RelatedWeapon;

    public DriverElement()
    {
    }
}

public static class DriverElementExtension
{
    public static void GetAllDriverList(this Dictionary<string, DriverElement> driverDict, out List<string> driverList)
    {
        driverList = new List<string>();
        foreach (KeyValuePair<string, DriverElement> current in driverDict)
        {
            // Every driver is included, with no filtering.
            driverList.Add(current.Value.Id);
        }
    }

    public static void GetWeaponTypeDriverList(this Dictionary<string, DriverElement> driverDict, int weaponType, out List<string> driverList)
    {
        driverList = new List<string>();
        foreach (KeyValuePair<string, DriverElement> current in driverDict)
        {
            // Only drivers whose WeaponType equals the argument exactly are kept. No match yields
            // an empty list.
            if (current.Value.WeaponType == weaponType)
            {
                driverList.Add(current.Value.Id);
            }
        }
    }

    public static void GetActivityDriverList(this Dictionary<string, DriverElement> driverDict, out List<string> driverList)
    {
        driverList = new List<string>();
        foreach (KeyValuePair<string, DriverElement> current in driverDict)
        {
            if (current.Value.IsActivity)
            {
                driverList.Add(current.Value.Id);
            }
        }
    }

    public static Dictionary<string, List<string>> GetRelatedWeaponList(this Dictionary<string, DriverElement> driverDict)
    {
        Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
        foreach (KeyValuePair<string, DriverElement> current in driverDict)
        {
            // RelatedWeapon must be non-null and holds semicolon-separated keys. A driver listing
            // "a;b" is added under both "a" and "b".
            string[] array = current.Value.RelatedWeapon.Split(new char[]
            {
                ';'
            });
            for (int i = 0; i < array.Length; i++)
            {
                string key = array[i];
                // A list is created the first time a key appears, so drivers sharing a key collect
                // in one list in enumeration order.
                if (!dictionary.ContainsKey(key))
                {
                    List<string> value = new List<string>();
                    dictionary.Add(key, value);
                }
                dictionary[key].Add(current.Value.Id);
            }
        }
        return dictionary;
    }
}
