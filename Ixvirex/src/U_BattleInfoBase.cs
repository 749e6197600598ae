using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the battle scoreboards: TotalList holds one row per player, ranked, built from the
/// latest in-game player data.
/// </summary>
public class U_BattleInfoBase : UGUISingleton<U_BattleInfoBase>
{
    /// <summary>
    /// One player's battle figures as the judge reports them.
    /// </summary>
    public class PlayerData
    {
        public string Account = string.Empty;
        public int Team;
        public int Score;
        public int Kills;
        public int Deaths;
        public int FirstKill;
        public int RevengeCount;
        public string RevengeTarget = string.Empty;
        public int AssistKillCount;
        public int RobCount;
        public int SubWeaponKillCount;
        public int GaveDamage;
        public int ReceivedDamage;
        public float HitRate;
        public int MaxHitCombo;
        public int PeriscopeUseCount;
        public int WeaknessHitCount;
        public int PingTime = -1;
    }

    public static List<BattleData> TotalList = new List<BattleData>();

    /// <summary>
    /// The latest player data received in battle.
    /// </summary>
    public static List<PlayerData> BATTLE_DATA_LIST;

    /// <summary>
    /// Rebuilds and ranks TotalList from BATTLE_DATA_LIST; highlightMe marks the local player's row.
    /// </summary>
    public void UpdateNow(bool highlightMe)
    {
        TotalList = new List<BattleData>();
        if (BATTLE_DATA_LIST == null)
        {
            return;
        }
        foreach (PlayerData data in BATTLE_DATA_LIST)
        {
            Tank tank = FindTank(data.Account);
            TotalList.Add(new BattleData
            {
                Account = data.Account,
                Nickname = tank != null ? tank.PlayerName : data.Account,
                Score = data.Score,
                Kills = data.Kills,
                Deaths = data.Deaths,
                TextColor = MainGame.GetTeamLabelColor(data.Team),
                IsHighLight = highlightMe && MainGame.RefTank != null && MainGame.RefTank.Account == data.Account,
                IsRevenge = MainGame.RefTank != null && data.RevengeTarget == MainGame.RefTank.Account,
            });
        }
        BattleSort.Sort(TotalList);
    }

    private static Tank FindTank(string account)
    {
        foreach (Tank tank in AI.TankList)
        {
            if (tank != null && tank.Account == account) return tank;
        }
        return null;
    }
}
