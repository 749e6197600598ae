/*
 * Keeps the player's side of the tactics war: session values, fuel, the map's battle points,
 * competitors, two ranking tables and two battle logs. Each is filled by one of the Refresh
 * methods from a server list. RefreshSession is the broad update; it hands "fuel_info" to FuelData
 * and "map_info" to RefreshMapInfoBySession before raising UpdateSession. RefreshByStrongHoldInfo
 * only updates points that a map refresh has already loaded. Most refreshes end by raising one
 * event, and listeners then read the exposed collections, which stay the same objects and are
 * filled in place.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class TacticsStatus {
    
    private string mAccount;
    private string mNickname;
    private string mLegion;
    private string mGId;
    private int mTeam;
    private int mBattlePower;
    private string mTroopName;
    private int mBattleEndTime;
    private int mCurrentExp;
    private int mNextBattleRemainTime;
    private int mGold;
    private int mCoin;
    
    /// <summary>
    /// One gauge for this object's lifetime, so its events need subscribing only once.
    /// </summary>
    private readonly FuelData mFuelData = new FuelData();
    private MyRankingData mMyRankingData;
    private MyRankingData mMyPrevRankingData;
    
    private readonly Dictionary<string, TacticsBattlePointData> mBattlePointData = new Dictionary<string, TacticsBattlePointData>();
    private readonly List<CompetitorData> mCompetitors = new List<CompetitorData>();
    /// <summary>
    /// This sets capacity only; both lists start empty and grow through RefreshRankingData.
    /// </summary>
    private readonly List<PlayerRankingData> mRankingData = new List<PlayerRankingData>(200);
    private readonly List<PlayerRankingData> mPrevRankingData = new List<PlayerRankingData>(200);
    private readonly TacticsBattleLog mWorldBattleLog = new TacticsBattleLog();
    private readonly TacticsBattleLog mPrevBattleLog = new TacticsBattleLog();

    // events
    public event UnityEngine.Events.UnityAction UpdateSession;
    public event UnityEngine.Events.UnityAction UpdateMapInfo;
    public event UnityEngine.Events.UnityAction<int, string> UpdateCompetitors;
    public event UnityEngine.Events.UnityAction<string> UpdateStrongHoldInfo;
    public event UnityEngine.Events.UnityAction UpdateTroopAndBattlePower;
    public event UnityEngine.Events.UnityAction<int> UpdateRankingData;
    public event UnityEngine.Events.UnityAction<int, string> UpdateBattleLogData;

    public int Team { get { return mTeam; } }
    public int BattlePower { get { return mBattlePower; } }
    public string TroopName { get { return mTroopName; } }
    public int BattleEndTime { get { return mBattleEndTime; } }
    public int NextBattleRemainTime { get { return mNextBattleRemainTime; } }
    public int Gold { get { return mGold; } }
    public int Coin { get { return mCoin; } }
    public string GId { get { return mGId; } }

    public Dictionary<string, TacticsBattlePointData> BattlePoints { get { return mBattlePointData; } }
    public List<CompetitorData> Competitors { get { return mCompetitors; } }
    
    public List<PlayerRankingData> RankingData { get { return mRankingData; } }
    public List<PlayerRankingData> PrevRankingData { get { return mPrevRankingData; } }
    
    public MyRankingData MyRankingData { get { return mMyRankingData; } }
    public MyRankingData MyPrevRankingData { get { return mMyPrevRankingData; } }
    
    public TacticsBattleLog WorldBattleLog { get { return mWorldBattleLog; } }
    public TacticsBattleLog PrevBattleLog { get { return mPrevBattleLog; } }

    public FuelData FuelData { get { return mFuelData; } }
    
    public TacticsStatus() {
        this.mGold = 0;
        this.mCoin = 0;
    }
    
    #region refresh functions
    
    /// <summary>
    /// Reads a dictionary at index 1; if it is null, nothing changes and no event is raised.
    /// UpdateMapInfo fires before UpdateSession, because the map is rebuilt inside this call.
    /// </summary>
    public void RefreshSession(List<System.Object> list) {
        Dictionary<string, System.Object> dict = Utility.GetDictionaryValue(list, 1);
        if (dict != null) {
            // member
            mGold = Utility.GetIntValue(dict, "gmoney");
            mCoin = Utility.GetIntValue(dict, "cash");
            mAccount = Utility.GetStringValue(dict, "userid");
            mNickname = Utility.GetStringValue(dict, "nick");
            mLegion = Utility.GetStringValue(dict, "legion");
            mTeam = Utility.GetIntValue(dict, "group");
            mBattlePower = Utility.GetIntValue(dict, "battle_score");
            mCurrentExp = Utility.GetIntValue(dict, "exp");
            mTroopName = Utility.GetStringValue(dict, "array_no");
            mBattleEndTime = Utility.GetIntValue(dict, "war_finish");
            // Defaults to -1 when "week_begin" is absent.
            mNextBattleRemainTime = Utility.GetIntValue(dict, "week_begin", -1);
            mGId = Utility.GetStringValue(dict, "w_id");
            
            // fuel
            mFuelData.RefreshBySession(Utility.GetListValue(dict, "fuel_info"));
        
            // member battle points
            RefreshMapInfoBySession(Utility.GetListValue(dict, "map_info"));
        
            if ( UpdateSession != null ) UpdateSession();
        }
    }
    
    /// <summary>
    /// Replaces the whole map, so point objects obtained earlier stop receiving updates. Points are
    /// keyed by Id, and a later duplicate replaces an earlier one. UpdateMapInfo fires even for a
    /// null list, which leaves the map empty.
    /// </summary>
    public void RefreshMapInfoBySession(List<System.Object> battle_points) {
        // member battle points
        mBattlePointData.Clear();

        if ( battle_points != null ) {
            TacticsBattlePointData element;
            for ( int i = 0; i<battle_points.Count; ++i) {
                element = new TacticsBattlePointData(Utility.GetDictionaryValue(battle_points, i));
                mBattlePointData[element.Id] = element;
            }
        }
        
        if ( UpdateMapInfo != null ) UpdateMapInfo();
    }

    public void RefreshMapInfo(List<System.Object> list) {
        RefreshMapInfoBySession(Utility.GetListValue(list, 1));
    }
    
    /// <summary>
    /// Entry 0 is a status and entry 1 the point's id. A status of 0 or less, or an id not on the
    /// map, is ignored with no event. The whole list is passed to the point, which reads its own
    /// entries.
    /// </summary>
    public void RefreshByStrongHoldInfo(List<System.Object> list) {
        if ( Utility.GetIntValue(list, 0) > 0 ) {
            string id = Utility.GetStringValue(list, 1);
            TacticsBattlePointData elem;
            if ( mBattlePointData.TryGetValue(id, out elem) ) {
                elem.RefreshByStrongHoldInfo(list);
                if ( UpdateStrongHoldInfo != null ) UpdateStrongHoldInfo(id);
            }
        }
    }
    
    /// <summary>
    /// [type, value], as SessionInfo reads it: type 1 is cash (the session's "cash", coin here),
    /// type 2 gmoney (gold here); other selectors are ignored and no event is raised.
    /// </summary>
    public void RefreshCurrentMoney(List<System.Object> list) {
        switch ( Utility.GetIntValue(list, 0) ) {
            case 1: mCoin = Utility.GetIntValue(list, 1); break;
            case 2: mGold = Utility.GetIntValue(list, 1); break; 
        }
    }
    
    public void UpdateOnArrangeChange(string troopName, int battlePower) {
        mTroopName = troopName;
        mBattlePower = battlePower;
        if ( UpdateTroopAndBattlePower != null ) UpdateTroopAndBattlePower();
    }
    
    /// <summary>
    /// Index 1 is read two ways. When the type is 0 it is taken as the string for
    /// UpdateCompetitors, otherwise that string is empty. The same index is also read as the
    /// competitor list. Entries that are not dictionaries are skipped, and the event fires even
    /// when nothing was added.
    /// </summary>
    public void RefreshCompetitors(List<System.Object> list) {
        mCompetitors.Clear();
        
        int lType = Utility.GetIntValue(list, 0);
        string target = ( lType == 0 ) ? Utility.GetStringValue(list, 1) : string.Empty;
        
        List<System.Object> lData = Utility.GetListValue(list, 1);
        if ( lData != null ) {
            Dictionary<string, System.Object> dict;
            for ( int i=0; i<lData.Count; ++i ) {
                dict = Utility.GetDictionaryValue(lData, i);
                if ( dict == null ) continue;
                mCompetitors.Add(new CompetitorData(dict));
            }
        }
        
        if ( UpdateCompetitors != null ) UpdateCompetitors(lType, target);
    }
    
    /// <summary>
    /// Type 1 fills the current table and type 2 the previous one, each with the player's own entry
    /// from index 3. Any other type changes no table but still raises the event. Rows are written
    /// from startIndex on: with 50 stored rows, startIndex 40 and 20 new rows, rows 40 to 49 are
    /// replaced and 10 are appended. A non-dictionary row in the replaced range keeps the old row.
    /// </summary>
    public void RefreshRankingData(List<System.Object> list) {
        int dataType = Utility.GetIntValue(list, 0);
        int startIndex = Utility.GetIntValue(list, 1);
        List<System.Object> lData = Utility.GetListValue(list, 2);
        Dictionary<string, System.Object> playerData = Utility.GetDictionaryValue(list, 3);
        
        Dictionary<string, System.Object> dict;
        List<PlayerRankingData> rankingData = null;
        
        switch(dataType) {
            case 1:
                rankingData = mRankingData;
                mMyRankingData = new MyRankingData(playerData);
                break;
            case 2:
                rankingData = mPrevRankingData;
                mMyPrevRankingData = new MyRankingData(playerData);
                break;
        }
            
        if ( rankingData != null && lData != null ) {
            int i;
            for ( i= startIndex; i<rankingData.Count && i-startIndex < lData.Count; ++i ) {
                dict = Utility.GetDictionaryValue(lData, i-startIndex);
                if ( dict == null ) continue;
                rankingData[i] = new PlayerRankingData(dict);
            }
            for ( ; i-startIndex < lData.Count; ++i ) {
                dict = Utility.GetDictionaryValue(lData, i-startIndex);
                if ( dict == null ) continue;
                rankingData.Add(new PlayerRankingData(dict));
            }
        }
        
        if ( UpdateRankingData != null ) UpdateRankingData(dataType);
    }
    
    /// <summary>
    /// Type 1 rebuilds the world log and type 2 the previous one. Any positive type clears the
    /// string, so the event carries only the type. A type of 0 or less leaves both logs alone and
    /// passes the string at index 1 with the event.
    /// </summary>
    public void RefreshBattleLogData(List<System.Object> list) {
        int dataType = Utility.GetIntValue(list, 0);
        string stringData = Utility.GetStringValue(list, 1);
        
        if ( dataType > 0 ) {
            switch(dataType) {
                case 1: mWorldBattleLog.Refresh(list); break;
                case 2: mPrevBattleLog.Refresh(list); break;
            }
            stringData = string.Empty;
        }
        
        if ( UpdateBattleLogData != null ) UpdateBattleLogData(dataType, stringData);
    }
    #endregion
}
