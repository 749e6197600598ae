/*
 * Looks up localization keys for the client's current game mode, returning a localized title
 * (overridden in exp mode) or the raw key pair.
 */
using System.Collections.Generic;

public static class ModeManager
{
    public class ModeData
    {
        public string TitleLangKey = string.Empty;
        public string DescriptionLangKey = string.Empty;
    }

    /// <summary>
    /// Only three modes have entries; any other mode gets "Unknown" from GetModeTitle and null from
    /// GetModeData.
    /// </summary>
    private static Dictionary<GameMode, ModeData> LangDict = new Dictionary<GameMode, ModeData>
    {
        { GameMode.Destroy, new ModeData() { TitleLangKey = "mod001", DescriptionLangKey = "mod003" } },
        { GameMode.Melee, new ModeData() { TitleLangKey = "mod002", DescriptionLangKey = "mod004" } },
        { GameMode.BloodyBattle, new ModeData() { TitleLangKey = "mod006", DescriptionLangKey = "mod008" } }
    };
    
    /// <summary>
    /// Read on every call, so results follow the client's current mode.
    /// </summary>
    private static GameMode Mode
    {
        get
        {
            return Client.Instance.InGameMode;
        }
    }
    
    public static string GetModeTitle()
    {
        ModeData data;

        // Checked before the lookup, so this title wins even for modes that have an entry.
        if (Client.Instance.IsExpMode)
        {
            return Localization2.GetLang("mod014");
        }

        if (LangDict.TryGetValue(Mode, out data))
        {
            return Localization2.GetLang(data.TitleLangKey);
        }

        return "Unknown";
    }
    
    public static ModeData GetModeData()
    {
        ModeData data;

        if (LangDict.TryGetValue(Mode, out data))
        {
            return data;
        }

        // Unlike GetModeTitle, exp mode is ignored here; callers must handle null.
        return null;
    }
}
