/*
 * Reports UI clicks to the server as one-time event logs. GameModeClickEvent and RecruitEvent map
 * a UI choice, such as a game mode or a recruit tab index, to an EventType and pass it to
 * ClickEvent. ClickEvent sends the numeric id over the socket only while the stored flag for that
 * id is unset, then sets the flag.
 */
using Ixvirex.Tank.UI.V3;

public class EventTriggerLog
{
    /// <summary>
    /// Values start at 1 and follow declaration order. Each member's number is both part of the
    /// stored flag key and the id sent to the server, so inserting or reordering members changes
    /// the ids of every member after it.
    /// </summary>
    public enum EventType
    {
        DeathMatchMode = 1,
        TeamMatchMode,
        BloodyBattleMode,
        ExperienceMode,
        LootMode,
        TacticMode,
        Garage,
        TankPark,
        TankUpgrade,
        SubWeapon,
        DriverPortal,
        Recruit,
        EliteRecruit,
        NormalRecruit,
        ActivityRecruit,
        Ranking,
        Community,
        Friend,
        Legion,
        Mission,
        Inbox,
        IapPlus,
        Iap,
        DailyBonus,
        NewAnnounce,
        MutliMode,
    }

    public static void ClickEvent(EventType type)
    {
        int id = (int)type;
        string key = "ButtonEventType_" + id;
        // Only a stored 1 counts as already logged, and the flag is written after the send. For
        // example, Garage (7) uses key ButtonEventType_7 and sends event_trigger_log ["7"] just
        // once.
        bool hasClickIndex = AccountPrefs.GetInt(key, 0) == 1;
        if (!hasClickIndex)
        {
            Socket.WriteSocket(string.Format("event_trigger_log [\"{0}\"]", id));
            AccountPrefs.SetInt(key, 1);
        }
        
    }
    

    /// <summary>
    /// 點擊模式，記錄狀態
    /// </summary>
    public static void GameModeClickEvent(GameModeUI.GameMode mode)
    {
        // A mode not listed in these cases falls through and logs nothing.
        switch (mode)
        {
            case GameModeUI.GameMode.DeathMatchMode:
                ClickEvent(EventType.DeathMatchMode);
                break;
            case GameModeUI.GameMode.TeamMatchMode:
                ClickEvent(EventType.TeamMatchMode);
                break;
            case GameModeUI.GameMode.BloodyBattleMode:
                ClickEvent(EventType.BloodyBattleMode);
                break;
            case GameModeUI.GameMode.ExperienceMode:
                ClickEvent(EventType.ExperienceMode);
                break;
            case GameModeUI.GameMode.LootMode:
                ClickEvent(EventType.LootMode);
                break;
            case GameModeUI.GameMode.TacticMode:
                ClickEvent(EventType.TacticMode);
                break;
            case GameModeUI.GameMode.MutliMode:
                ClickEvent(EventType.MutliMode);
                break;
        }
    }

    public static void RecruitEvent(int index, bool hasActivity)
    {
        // Index 1 logs ActivityRecruit when hasActivity is true and NormalRecruit otherwise. Index
        // 2 logs NormalRecruit, and any other index logs nothing.
        if (index == 0)
        {
            ClickEvent(EventType.EliteRecruit);
        }
        else if (index == 1)
        {
            if (hasActivity)
            {
                ClickEvent(EventType.ActivityRecruit);
            }
            else
            {
                ClickEvent(EventType.NormalRecruit);
            }
        }
        else if (index == 2)
        {
            ClickEvent(EventType.NormalRecruit);
        }
    }
}
