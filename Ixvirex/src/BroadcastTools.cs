/*
 * Turns a broadcast key plus argument strings into display text, and picks a random gun id from
 * downloaded game data. Both parse methods look up the localized template for the key and choose
 * which arguments to localize for each known key. Other arguments go in verbatim, and
 * string.Format fills the template. The two methods differ only in the localizer: Localization2
 * versus the dfGUI language manager. AnnounceMarquee calls ParseBroadcastMsg to build each queued
 * marquee message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BroadcastTools
{
    static Dictionary<string, int> WeaponNameList = new Dictionary<string, int>()
    {
        {"武器代號_1",1},
        {"武器代號_2",2},
        {"武器代號_3",3},
        {"武器代號_4",4},
        {"武器代號_5",5},
        {"武器代號_6",6},
        {"武器代號_7",7},
        {"武器代號_8",8},
        {"武器代號_9",9},
        {"武器代號_10",10},
        {"武器代號_11",11},
        {"武器代號_12",12},
        {"武器代號_13",13},
        {"武器代號_14",14},
        {"武器代號_15",15},
        {"武器代號_16",16},
        {"武器代號_17",17},
        {"武器代號_18",18},
        {"武器代號_19",19},
        {"武器代號_20",20},
        {"武器代號_21",21},
        {"武器代號_22",22},
        {"武器代號_23",23},
        {"武器代號_24",24},
        {"武器代號_25",25},
        {"武器代號_26",26},
        {"武器代號_27",27},
        {"武器代號_28",28},
        {"武器代號_29",29},
        {"武器代號_30",30},
        {"武器代號_31",31},
        {"武器代號_32",32},
        {"武器代號_33",33},
        {"武器代號_34",34},
        {"武器代號_35",35},
        {"武器代號_36",36},
        {"武器代號_37",37},
        {"武器代號_38",38},
        {"武器代號_39",39},
        {"武器代號_40",40},
        {"武器代號_41",41},
        {"武器代號_42",42},
        {"武器代號_43",43},
        {"武器代號_44",44},
        {"武器代號_45",45},
        {"武器代號_46",46},
        {"武器代號_47",47},
        {"武器代號_48",48},
        {"武器代號_49",49},
        {"武器代號_50",50},
        {"武器代號_51",51},
        {"武器代號_52",52},
        {"武器代號_53",53},
        {"武器代號_54",54},
        {"武器代號_55",55},
        {"武器代號_56",56},
        {"武器代號_57",57},
        {"武器代號_58",58},
        {"武器代號_59",59},
        {"武器代號_60",60},
        {"武器代號_61",61},
        {"武器代號_62",62},
    };

    static Dictionary<string, int> Mount_WeaponList = new Dictionary<string, int>()
    {
        {"武器代號_1",1},
        {"武器代號_2",2},
        {"武器代號_3",3},
        {"武器代號_4",4},
        {"武器代號_5",5},
        {"武器代號_6",6},
        {"武器代號_7",7},
        {"武器代號_8",8},
        {"武器代號_9",9},
        {"武器代號_10",10},
        {"武器代號_11",11},
        {"武器代號_12",12},
        {"武器代號_13",13},
        {"武器代號_14",14},
        {"武器代號_15",15},
        {"武器代號_16",16},
        {"武器代號_17",17},
        {"武器代號_18",18},
        {"武器代號_19",19},
        {"武器代號_20",20},
        {"武器代號_21",21},
        {"武器代號_22",22},
        {"武器代號_23",23},
        {"武器代號_24",24},
        {"武器代號_25",25},
        {"武器代號_26",26},
        {"武器代號_27",27},
        {"武器代號_28",28},
        {"武器代號_29",29},
        {"武器代號_30",30},
        {"武器代號_31",31},
        {"武器代號_32",32},
        {"武器代號_33",33},
        {"武器代號_34",34},
        {"武器代號_35",35},
        {"武器代號_36",36},
        {"武器代號_37",37},
        {"武器代號_38",38},
        {"武器代號_39",39},
        {"武器代號_40",40},
        {"武器代號_41",41},
        {"武器代號_42",42},
        {"武器代號_43",43},
        {"武器代號_44",44},
        {"武器代號_45",45},
        {"武器代號_46",46},
        {"武器代號_47",47},
        {"武器代號_48",48},
        {"武器代號_49",49},
        {"武器代號_50",50},
        {"武器代號_51",51},
        {"武器代號_52",52},
        {"武器代號_53",53},
        {"武器代號_54",54},
        {"武器代號_55",55},
        {"武器代號_56",56},
        {"武器代號_57",57},
        {"武器代號_58",58},
        {"武器代號_59",59},
        {"武器代號_60",60},
        {"武器代號_61",61},
        {"武器代號_62",62},
    };
    

    #region  ParseBroadcastMsg 解析廣播訊息內容
    public static string UGUI_ParseBroadcastMsg(string key, string[] msg)
    {
        // The template is looked up before the switch; for an unknown key it is discarded and an
        // empty string returned.
        var source = Localization2.Localize(key);
        switch (key)
        {
            // Needs at least three items: msg[0] and msg[2] are inserted as given, msg[1] is
            // treated as a localization key. A shorter array throws IndexOutOfRangeException.
            case "bct001":
                return string.Format(source, msg[0], Localization2.Localize(msg[1]), msg[2]);
            case "bct002":
                // Both arguments after the first are treated as localization keys.
                return string.Format(source, msg[0], Localization2.Localize(msg[1]), Localization2.Localize(msg[2]));
            case "bct003":
                // bct003 and bct004 handle arguments identically and need at least two items;
                // extra items are ignored.
                return string.Format(source, msg[0], Localization2.Localize(msg[1]));
            case "bct004":
                return string.Format(source, msg[0], Localization2.Localize(msg[1]));
            default:
                return string.Empty;

        }
    }
    #endregion

    #region  ParseBroadcastMsg 解析廣播訊息內容
    /// <summary>
    /// Same key-to-argument mapping as UGUI_ParseBroadcastMsg, localized through the dfGUI language
    /// manager instead.
    /// </summary>
    public static string ParseBroadcastMsg(string key, string[] msg)
    {
        var LanguageManager = dfGuiTools.GetLanguageManager();
        if (LanguageManager == null)
        {
            // The caller queues whatever string comes back, so this text itself becomes the
            // displayed message.
            return "Not Get LanguageManager";
        }

        string source = LanguageManager.GetValue(key);
        switch (key)
        {
            case "bct001":
                return string.Format(source, msg[0], LanguageManager.GetValue(msg[1]), msg[2]);
            case "bct002":
                return string.Format(source, msg[0], LanguageManager.GetValue(msg[1]), LanguageManager.GetValue(msg[2]));
            case "bct003":
                return string.Format(source, msg[0], LanguageManager.GetValue(msg[1]));
            case "bct004":
                return string.Format(source, msg[0], LanguageManager.GetValue(msg[1]));
            default:
                // ShowAnnounceMarquee still passes this empty string to the queue.
                return string.Empty;

        }
    }
    #endregion

    public static string GetRandomGun2
    {
        get
        {
            // The literal text "Null", not a null reference, is returned when no gun data is
            // loaded.
            string result = "Null";
            if (GameDataDownloader.GunData != null)
            {
                // The int overload excludes the upper bound, so the index is 0 to Count-1. With an
                // empty dictionary it returns 0 and the loop runs no iterations, leaving "Null".
                int randomIndex = UnityEngine.Random.Range(0, GameDataDownloader.GunData.Count);
                int count = 0;
                // Dictionary values have no index, so the loop counts up to the chosen position.
                // Example: Count 5 and randomIndex 2 skip two values and return the third gun's
                // Id.
                foreach (var gun in GameDataDownloader.GunData.Values)
                {
                    if (randomIndex != count)
                    {
                        count = count + 1;
                        continue;
                    }
                    else
                    {
                        result = gun.Id; break;
                    }
                }
            }
            return result;
        }
    }
}
