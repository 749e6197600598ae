/*
 * Turns the server's tactics-battle reply into client data and serves it to the battle scene.
 * Refresh reads a list whose first entry says whether the battle may run. If it may not, both
 * teams are filled with placeholder data. Otherwise it builds one TeamData per team (stats, tanks
 * with paint looked up in the GameDataDownloader tables, driver powers and summed power), a queue
 * of ScriptData attack steps from "battle_process", and a result from "game_stat". The static
 * getters reach the instance at MonoSingleton<Tactics>.Instance.PerformDatabase, so Refresh must
 * have run on that instance before the script and result getters return data.
 */
using Ixvirex;
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Tactics/PerformDatabase")]
public class TacticsPerformDatabase
{
    #region Var

    /// <summary>
    /// Team indexes are 0 and 1; the arrays, the per-team loop in Refresh and the modulo in
    /// GetAnotherTeam all rely on this count.
    /// </summary>
    public const int TEAM_NUM = 2;

    /// <summary>
    /// Refresh maps a team_group value of 1 to East and any other value, including a missing one,
    /// to West.
    /// </summary>
    public enum emInfluence { None, East, West }

    /// <summary>
    /// Values of TacticBattleResultInfo.ResultType (the fourth game_stat entry). The battle banner
    /// takes 1 as a loss and 2 and up as a win; the values past 2 are assumed.
    /// </summary>
    public static class WarResult
    {
        public const int TEAM_DEFEAT = 1;
        public const int TEAM_VICTORY = 2;
        public const int TEAM_DRAW = 3;
        public const int TEAM_ALL_WIN = 4;
        public const int TEAM_ALL_LOSE = 5;
    }

    /// <summary>
    /// Raised by Refresh before anything else is parsed. It passes the raw flag from the reply's
    /// first entry and, only when that flag is not 1, the string in the second entry; when the flag
    /// is 1 the string is empty.
    /// </summary>
    public event UnityEngine.Events.UnityAction<int, string> WeakBattleReceived;

    #endregion


    // 一般的
    #region Prop , Func

    public TeamData[] TeamDataList { get; private set; }

    /// <summary>
    /// Dequeuing from this queue consumes it; Refresh replaces it with a new queue rather than
    /// clearing the old one.
    /// </summary>
    public Queue<ScriptData> Scripts { get; private set; }

    /// <summary>
    /// Set only on the allowed path of Refresh, so a refused battle leaves the previous value in
    /// place; before any allowed Refresh it is null, which HasResultInfo reports.
    /// </summary>
    public TacticBattleResultInfo ResultInfo { get; private set; }

    public bool HasResultInfo
    {
        get { return (ResultInfo != null); }
    }

    public bool AllowEnterGame { get; private set; }


    /// <summary>
    /// Empty until an allowed Refresh; GetMapID falls back to "TacticMap001" while it is empty.
    /// </summary>
    public string MapID { get; private set; }

    // 刷新
    public void Refresh ( List<object> list )
    {
        // Entry 0 is the permission flag; only exactly 1 counts as allowed, so a missing entry
        // (default 0) refuses the battle.
        int canBattle = Utility.GetIntValue( list, 0, 0 );
        AllowEnterGame = ( canBattle == 1 );
        if ( WeakBattleReceived != null )
        {
            WeakBattleReceived( canBattle, ( canBattle == 1 ) ? String.Empty : Utility.GetStringValue( list, 1, String.Empty ) );
        }
        if ( !AllowEnterGame )
        {
            // A refusal still leaves two placeholder teams and an empty script queue, so
            // TeamDataList and Scripts are non-null after any Refresh.
            TeamDataList = new TeamData[] { GetFakeDriverData( 0 ), GetFakeDriverData( 1 ) };
            Scripts = new Queue<ScriptData>();
            return;
        }

        // On the allowed path entry 1 holds a dictionary of parallel per-team lists, each indexed
        // by team number.
        Dictionary<string, object> dict = Utility.GetDictionaryValue( list, 1, new Dictionary<string, object>() );

        // MapID is this value with "terrain" replaced by "TacticMap", e.g. "terrain003" gives
        // "TacticMap003"; a missing key gives an empty MapID.
        string terrain = Utility.GetStringValue( dict, "terrain", String.Empty );
        List<object> nick = Utility.GetListValue( dict, "team_nick", null );
        List<object> group = Utility.GetListValue( dict, "team_group", null );
        List<object> hp = Utility.GetListValue( dict, "team_HP", null );
        List<object> basePower = Utility.GetListValue( dict, "orignal_battle_score", null );
        List<object> terrainPower = Utility.GetListValue( dict, "array2terrain", null );
        List<object> arrangePower = Utility.GetListValue( dict, "array2array", null );

        List<object> driver = Utility.GetListValue( dict, "driver_bonus", null );

        List<object> arrangeType = Utility.GetListValue( dict, "battle_array", null );
        List<object> tanks = Utility.GetListValue( dict, "tanks", null );

        TeamDataList = new TeamData[ TEAM_NUM ];
        // Missing list entries fall back to defaults: name "---", numeric fields 0, and
        // arrangement -1 from AnalyticArrangeType.
        for ( int i = 0; i < TEAM_NUM; i++ )
        {
            TeamData data = new TeamData();

            data.Influence = ( Utility.GetIntValue( group, i, 0 ) == 1 ) ? emInfluence.East : emInfluence.West;
            data.Name = Utility.GetStringValue( nick, i, "---" );
            data.TeamHP = Utility.GetIntValue( hp, i, 0 );

            data.BasePower = Utility.GetIntValue( basePower, i, 0 );
            data.TerrainPower = Utility.GetIntValue( terrainPower, i, 0 );
            data.ArrangeType = AnalyticArrangeType( Utility.GetStringValue( arrangeType, i, String.Empty ) );
            data.ArrangePower = Utility.GetIntValue( arrangePower, i, 0 );

            // Each tank gets team i, and its position in the team's tank list becomes
            // TacticTankInfo.Index.
            data.TankInfos = AnalyticTankInfo( i, Utility.GetListValue( tanks, i, null ) );
            data.DriverInfos = AnalyticDriverPowers( Utility.GetDictionaryValue( driver, i, null ) );
            // Order matters: DriversSum must be set before GetPowerSum, which adds it to the base,
            // terrain and arrangement powers. For example, 1200 + 150 + 100 + 250 gives a PowerSum
            // of 1700.
            data.DriversSum = GetDriverSum( data.DriverInfos );
            data.PowerSum = GetPowerSum( data );
            // replace "terrain" with "TacticMap"
            MapID = terrain.Replace( "terrain", "TacticMap" );
            TeamDataList[ i ] = data;
        }

        Scripts = new Queue<ScriptData>();
        List<object> process = Utility.GetListValue( dict, "battle_process", null );
        // Each battle_process entry is a six-int list: attacking team, attacker id, damaged team,
        // damaged id, damage and remaining HP; missing fields become 0.
        int scriptCount = process.Count;
        for ( int i = 0; i < scriptCount; i++ )
        {
            List<object> script = Utility.GetListValue( process, i, null );
            int atkTeam = Utility.GetIntValue( script, 0, 0 );
            int atkId = Utility.GetIntValue( script, 1, 0 );
            int dmgTeam = Utility.GetIntValue( script, 2, 0 );
            int dmgId = Utility.GetIntValue( script, 3, 0 );
            int damage = Utility.GetIntValue( script, 4, 0 );
            int remainHp = Utility.GetIntValue( script, 5, 0 );

            ScriptData s = new ScriptData(atkTeam, atkId, dmgTeam, dmgId, damage, remainHp);
            Scripts.Enqueue( s );
        }


        List<object> lastBattleData = Utility.GetListValue( process, scriptCount - 1, null );
        ResultInfo = AnalyticBattleResult( lastBattleData, Utility.GetListValue( dict, "game_stat", null ) );
    }

    private void DebugTeamInfo ()
    {
        for ( int i = 0; i < TeamDataList.Length; ++i )
        {
            TeamData team = TeamDataList[ i ];
        }
    }

    private static TacticBattleResultInfo AnalyticBattleResult ( List<object> lastBattleData, List<object> list )
    {
        // game_stat layout: [score, [exp, expBonus], [coin, coinBonus], resultType], with every
        // missing part read as 0.
        int score = Utility.GetIntValue( list, 0, 0 );

        List<object> exp = Utility.GetListValue( list, 1, null );
        int expValue = Utility.GetIntValue( exp, 0, 0 );
        int expBonus = Utility.GetIntValue( exp, 1, 0 );

        List<object> coin = Utility.GetListValue( list, 2, null );
        int coinValue = Utility.GetIntValue( coin, 0, 0 );
        int coinBonus = Utility.GetIntValue( coin, 1, 0 );

        int resultType = Utility.GetIntValue( list, 3, 0 );

        TacticBattleResultInfo info = new TacticBattleResultInfo();
        info.ResultType = resultType;
        info.Score = score;
        info.Exp = expValue;
        info.ExpBonus = expBonus;
        info.TankCoin = coinValue;
        info.TankCoinBonus = coinBonus;
        return info;
    }

    /// <summary>
    /// Builds one TacticTankInfo per entry of the team's tank list and keeps list order in Index.
    /// Stats come from the nested each_data dictionary, with missing values read as 0 and missing
    /// ids as empty strings.
    /// </summary>
    private static TacticTankInfo[] AnalyticTankInfo ( int team, List<object> list )
    {
        int count = list.Count;
        TacticTankInfo[] tanks = new TacticTankInfo[ count ];

        for ( int i = 0; i < count; ++i )
        {
            Dictionary<string, object> dict = Utility.GetDictionaryValue( list, i, null );
            string tankId = Utility.GetStringValue( dict, "tank_id", string.Empty );
            int seat = Utility.GetIntValue( dict, "seat", 0 );
            string driverID = Utility.GetStringValue( dict, "driver_id", string.Empty );
            Dictionary<string, object> dataDict = Utility.GetDictionaryValue( dict, "each_data", null );
            int hp = Utility.GetIntValue( dataDict, "hp", 0 );
            int def = Utility.GetIntValue( dataDict, "def", 0 );
            int spd = Utility.GetIntValue( dataDict, "spd", 0 );
            int atk = Utility.GetIntValue( dataDict, "atk", 0 );
            // SeatId comes from the server's seat field and can differ from Index, the list
            // position; TacticTankInfo.ID is built from the seat.
            tanks[i] = new TacticTankInfo(){
                Team = team,
                SeatId = seat,
                Index = i,
                TankId = tankId,
                PaintInfo = GetPaintData(tankId),
                DriverID = driverID,
                Hp = hp,
                Def = def,
                Spd = spd,
                Atk = atk,
            };
        }

        return tanks;
    }

    /// <summary>
    /// Two-step lookup: the tank's DefaultPaint id selects a decal entry that supplies Paint and
    /// Skin, while Tontex comes from the tank's own Skin.
    /// </summary>
    private static PaintData GetPaintData(string tankId)
    {
        PaintData paint = new PaintData();
        string decalID = String.Empty;

        TankDataElement tankData;
        if (GameDataDownloader.TankData.TryGetValue(tankId, out tankData))
        {
            decalID = tankData.DefaultPaint;
            // Only the text before the first '#' is kept: "skinA#x" gives "skinA", and a Skin
            // without '#' is kept whole.
            paint.Tontex = tankData.Skin.Split('#')[0];
        }
        else
        {
            // For an unknown tank id every field stays an empty string.
            return paint;
        }

        DecalElement deData;
        // If the default paint id has no decal entry, Tontex is still set but Paint and Skin stay
        // empty.
        if (GameDataDownloader.DecalData.TryGetValue(decalID, out deData))
        {
            paint.Paint = deData.PaintColor;
            paint.Skin = deData.PaintTex;
        }

        return paint;
    }

    /// <summary>
    /// Returns the 1-based position in TEAM_ARRANGE, e.g. "armyDEF" gives 3; any other key,
    /// including an empty one, gives -1.
    /// </summary>
    private static int AnalyticArrangeType( string arrangeKey )
    {
        for ( int i = 0; i < TEAM_ARRANGE.Length; i++ )
        {
            if ( arrangeKey == TEAM_ARRANGE[ i ] )
            {
                return ( i + 1 );
            }
        }
        return -1;
    }

    private static readonly string[] TEAM_ARRANGE = new string[] { "armyATK", "armyAVG", "armyDEF", "armySPD", "armySRD" };

    /// <summary>
    /// Keys are driver ids and values are their power; Index numbers the entries in the
    /// dictionary's enumeration order, starting at 0.
    /// </summary>
    private static Dictionary<string, DriverPower> AnalyticDriverPowers ( Dictionary<string, object> drivers )
    {
        Dictionary<string, DriverPower> newDict = new Dictionary<string, DriverPower>();
        
        int unitIndex = 0;
        foreach ( var item in drivers )
        {
            string driverId = item.Key;
            newDict[ driverId ] = new DriverPower()
            {
                Index = unitIndex,
                DriverID = driverId,
                Power = Utility.ConvertToInt32( item.Value ),
            };
            ++unitIndex;
        }

        return newDict;
    }

    private static int GetPowerSum (TeamData data)
    {
        return data.BasePower + data.TerrainPower + data.ArrangePower + data.DriversSum;
    }

    /// <summary>
    /// Plain total of Power over all drivers; an empty dictionary gives 0.
    /// </summary>
    private static int GetDriverSum ( Dictionary<string, DriverPower> dict )
    {
        int sum = 0;
        foreach ( var item in dict.Values )
        {
            sum += item.Power;
        }

        return sum;
    }

    #endregion


    // 靜態
    #region Prop , Func
    
    public static string GetMapID()
    {
        // The null check on Instance runs first, so PerformDatabase is read only when the
        // singleton exists; otherwise, or when no allowed Refresh has set MapID, the default map
        // id is returned.
        if (MonoSingleton<Tactics>.Instance == null 
            || String.IsNullOrEmpty(MonoSingleton<Tactics>.Instance.PerformDatabase.MapID) )
        {
            return "TacticMap001";
        }
        return MonoSingleton<Tactics>.Instance.PerformDatabase.MapID;
    }

    public static TeamData GetTeamData( int team )
    {
        // Without the singleton or before any Refresh, a new placeholder team is built on each
        // call. Otherwise the stored TeamData itself is returned, so callers that change it change
        // the shared data.
        if ( MonoSingleton<Tactics>.Instance == null || MonoSingleton<Tactics>.Instance.PerformDatabase.TeamDataList == null )
        {
            return GetFakeDriverData( team );
        }

        return MonoSingleton<Tactics>.Instance.PerformDatabase.TeamDataList[ team ];
    }

    /// <summary>
    /// Unlike GetMapID and GetTeamData, this getter and GetResultInfo have no fallback and need the
    /// Tactics singleton.
    /// </summary>
    public static Queue<ScriptData> GetBattleScripts()
    {
        return MonoSingleton<Tactics>.Instance.PerformDatabase.Scripts;
    }

    public static TacticBattleResultInfo GetResultInfo()
    {
        return MonoSingleton<Tactics>.Instance.PerformDatabase.ResultInfo;
    }

    /// <summary>
    /// For any integer input this equals 2 * team - 1.
    /// </summary>
    public static int GetTeamDirection( int team )
    {
        //          0 : -1
        //          1 : 1
        return (int)( Mathf.FloorToInt( ( team - 0.5f ) * 2 ) );
    }

    public static int GetAnotherTeam( int team )
    {
        // Adding TEAM_NUM keeps the dividend non-negative: 0 gives 3 % 2 = 1, 1 gives 4 % 2 = 0,
        // and -1 gives 2 % 2 = 0.
        return ( ( team + 1 ) + TEAM_NUM ) % TEAM_NUM;
    }


    public static string GetFakeArrange()
    {
        return @"set_battle_array [[""armyATK"",[[90001,5541],[90009,64890],[90002,14],[90003,87530],[90004,64579]]]]";
    }

    public static string GetFakeDesignate()
    {
        return "set_array_designate [\"armyATK\", 1]";
    }

    /// <summary>
    /// Placeholder team with fixed powers and five tanks, all with TankId "90001" and SeatId equal
    /// to Index. The driver loop writes the same empty-string key five times, so DriverInfos ends
    /// with one entry whose Index is 4, and DriversSum and PowerSum stay 0.
    /// </summary>
    private static TeamData GetFakeDriverData( int team )
    {
        TeamData data = new TeamData();
        data.Influence = ( team == 0 ) ? emInfluence.East : emInfluence.West;
        data.Name = "-----";
        data.BasePower = 1200;
        data.TerrainPower = 150;
        data.ArrangePower = 100;
        data.TeamHP = 1000;
        data.TankInfos = new TacticTankInfo[ 5 ];
        for ( int i = 0; i < data.TankInfos.Length; ++i )
        {
            data.TankInfos[ i ] = new TacticTankInfo()
            {
                Index = i,
                Team = team,
                SeatId = i,
                DriverID = string.Empty,
                TankId = "90001",
            };
        }
        for ( int i = 0; i < 5; ++i )
        {
            data.DriverInfos[ string.Empty ] = new DriverPower()
            {
                Index = i,
                DriverID = string.Empty,
                Power = 50,
            };
        }
        return data;
    }


    /// <summary>
    /// One team's parsed state; PowerSum is derived from the four power fields and is only as
    /// current as the last Refresh.
    /// </summary>
    public class TeamData
    {
        public emInfluence Influence;
        public string Name = string.Empty;
        public int TeamHP;
        public int TerrainPower;
        public int BasePower;
        public int ArrangeType;
        public int ArrangePower;
        public int DriversSum;
        public int PowerSum;
        /// <summary>
        /// Both collections start empty rather than null; Refresh replaces them with parsed ones.
        /// </summary>
        public TacticTankInfo[] TankInfos = new TacticTankInfo[ 0 ];
        public Dictionary<string, DriverPower> DriverInfos = new Dictionary<string, DriverPower>();
        
    }

    public class TacticTankInfo
    {
        public PaintData PaintInfo;

        public int Team;

        public int SeatId;

        public int Index;

        /// <summary>
        /// Team and seat joined with an underscore, e.g. team 1 seat 3 gives "1_3"; it is rebuilt
        /// on each read.
        /// </summary>
        public string ID
        {
            get { return string.Format( "{0}_{1}", Team, SeatId ); }
        }

        public string TankId = string.Empty;

        public string DriverID = string.Empty;

        public int Hp;

        public int Def;

        public int Spd;

        public int Atk;
    }

    public class DriverPower
    {
        public int Index;

        public string DriverID = string.Empty;

        public int Power;
    }

    public class PaintData
    {
        public string Paint = string.Empty;
        public string Skin = string.Empty;
        public string Tontex = string.Empty;
        public string Decal = string.Empty;
    }

    /// <summary>
    /// One attack step as read from battle_process. ID is fixed at construction from the attacker's
    /// team and id, while AtkName and DmgName are rebuilt on each read in the form "[team]id". The
    /// -1 field defaults are always overwritten by the only constructor.
    /// </summary>
    public class ScriptData
    {
        public ScriptData( int atkTeam, int atkId, int dmgTeam, int dmgId, int damage, int remainHp )
        {
            AtkTeam = atkTeam;

            AtkId = atkId;

            DmgTeam = dmgTeam;

            DmgId = dmgId;

            Damage = damage;

            RemainHp = remainHp;

            ID = string.Format( "{0}_{1}", AtkTeam, AtkId );
        }

        public string AtkName
        {
            get { return string.Format( "[{0}]{1}", AtkTeam, AtkId ); }
        }

        public string DmgName
        {
            get { return string.Format( "[{0}]{1}", DmgTeam, DmgId ); }
        }

        public string ID { get; private set; }

        public int AtkTeam = -1;

        public int AtkId = -1;

        public int DmgTeam = -1;

        public int DmgId = -1;

        public int Damage;

        public int RemainHp;

        public override string ToString ()
        {
            return string.Format( "AtkTeam:{0} AtkId:{1} DmgTeam:{2} DmgId:{3} Damage:{4} RemainHp:{5}",
                AtkTeam, AtkId, DmgTeam, DmgId, Damage, RemainHp );
        }
    }

    /// <summary>
    /// Filled from game_stat; ResultType takes the WarResult values.
    /// </summary>
    public class TacticBattleResultInfo
    {
        public int ResultType;

        public int Score;

        public int Exp;

        public int ExpBonus;

        public int TankCoin;

        public int TankCoinBonus;
    }

    #endregion
}
