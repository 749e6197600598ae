/*
 * Reads the app's bundle identifier once, when the class is first used, and maps it through a
 * two-entry table to a Region. An identifier missing from the table logs an error and yields TW.
 * IsTWApp and IsRUApp compare the stored identifier directly against the two constants.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// AppInfo 是 App 的包裝層
/// 本類別不屬於 Singleton 類別
/// 因為取得相關參數極少，但 Singleton 類別帶來很多複雜性
/// 且本類別取得的值具有 const 特性，故捨棄 Singleton 包裝
/// </summary>
public static class AppInfo
{
    public enum Region {
        TW,
        RU
    }

    public const string BUNDLE_ID_TW = "com.ixvirex.tank.android";
    public const string BUNDLE_ID_RU = "com.ixvirex.tankhit.android";

    public static readonly string BUNDLE_ID;
    public static readonly Region REGION;

    /// <summary>
    /// Static field initializers run before the static constructor body, so this table is filled by
    /// the time GetRegion reads it.
    /// </summary>
    private static Dictionary<string, Region> DICT_MAP = new Dictionary<string, Region>() {
        { BUNDLE_ID_TW, Region.TW },
        { BUNDLE_ID_RU, Region.RU }
    };

    static AppInfo()
    {
        BUNDLE_ID = Platform.getAppBundleId();
        REGION = GetRegion();
    }

    public static bool IsTWApp { get { return BUNDLE_ID == BUNDLE_ID_TW; } }
    public static bool IsRUApp { get { return BUNDLE_ID == BUNDLE_ID_RU; } }

    private static Region GetRegion()
    {
        Region region;
        if (DICT_MAP.TryGetValue(BUNDLE_ID, out region)) {
            return region;
        } else {
            DebugHelper.FormatLogError("無法找到 App 所屬區域 BUNDLE_ID:{0}", BUNDLE_ID);
            return Region.TW;
        }
    }
}
