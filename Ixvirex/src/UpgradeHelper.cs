/*
 * Stores the session's tank and sub-weapon strength info in AccountPrefs under the keys TANK and
 * SUB, and reads it back to tell whether that upgrade has finished. The public methods only pick
 * the key and the info; the private ones serialize, deserialize and compare times. Has and TryGet
 * report nothing until a Log call has stored an entry, and Clear deletes it.
 */
using System;

public class UpgradeHelper
{
    public static void LogTankUpgrade()
    {
        LogUpgrade("TANK", Client.Instance.SessionInfo.TankStrengthInfo);
    }

    public static void LogSubWeaponUpgrade()
    {
        LogUpgrade("SUB", Client.Instance.SessionInfo.Gun2StrengthInfo);
    }

    public static bool HasTankUpgradeDone()
    {
        return HasUpgradeDone("TANK");
    }

    public static bool HasSubWeaponUpgradeDone()
    {
        return HasUpgradeDone("SUB");
    }

    public static bool TryGetTankStrengthInfo(out StrengthInfo strInfo)
    {
        return TryGetStrengthInfo("TANK", out strInfo);
    }

    public static bool TryGetSubWeaponStrengthInfo(out StrengthInfo strInfo)
    {
        return TryGetStrengthInfo("SUB", out strInfo);
    }

    public static void ClearTankUpgrade()
    {
        AccountPrefs.DeleteKey("TANK");
    }

    public static void ClearSubWeaponUpgrade()
    {
        AccountPrefs.DeleteKey("SUB");
    }

    private static void LogUpgrade(string key, StrengthInfo strInfo)
    {
        // A null info leaves any earlier stored entry in place.
        if (strInfo != null)
        {
            AccountPrefs.SetString(key, strInfo.Serialize());
        }
    }

    private static bool HasUpgradeDone(string key)
    {
        StrengthInfo strInfo;
        if (TryGetStrengthInfo(key, out strInfo))
        {
            // Done only once FinishTime is earlier than the current local time.
            return strInfo.FinishTime < DateTime.Now;
        }
        return false;
    }

    private static bool TryGetStrengthInfo(string key, out StrengthInfo strInfo)
    {
        if (AccountPrefs.HasKey(key))
        {
            string str = AccountPrefs.GetString(key, string.Empty);
            strInfo = StrengthInfo.Deserialize(str);
            return true;
        }
        else
        {
            strInfo = null;
        }
        return false;
    }
}
