/*
 * Describes one battle point on the tactics map. The constructor takes its id, name, status and
 * team from a map entry and joins it to rows of GameDataDownloader's static tables.
 * RefreshByStrongHoldInfo later adds the point's current battle details. The first entry of the
 * refresh list selects which group of fields it writes; fields outside that group keep what an
 * earlier refresh left. The two best-player objects are created once and refilled in place, so
 * anyone holding them sees new data.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class TacticsBattlePointData {
    // Status values as the stronghold info's first entry gives them (RefreshByStrongHoldInfo):
    // 1 fighting, 2 won by a side (WinTeam), 3 over with its results, 4 and 5 the later phases.
    public const int STATUS_BATTLE = 1;
    public const int STATUS_OCCUPY = 2;
    public const int STATUS_FINISHED = 3;
    public const int STATUS_REINFORCE = 4;
    public const int STATUS_ENSURE = 5;
    // Reward.Type of a reward given to each person (GroundInfoPanel tests the same 11).
    public const int BONUS_TYPE_PERSON = 11;

    private string mId;
    private string mName;
    private int mStatus;
    private int mTeam;
    
    private TacticsWarMapElement mElement;
    private TacticsTerrainElement mTerrain;
    private InboxElement mReward;

    /// <summary>
    /// Created here and refilled in place, never replaced.
    /// </summary>
    private TacticsPlayerData mEastBestPlayer = new TacticsPlayerData();
    private TacticsPlayerData mWestBestPlayer = new TacticsPlayerData();
    
    private int mWinTeam;
    private int mEndTimeInSeconds;
    private int mMyJoinCount;
    private int mMyWinCount;
    private int mMyScore;
    private int mEastScore;
    private int mWestScore;
    /// <summary>
    /// Set only by RefreshByStrongHoldInfo, so it is false right after construction.
    /// </summary>
    private bool mCached;

    private int mAttacker;
    private int mDefender;
    private int mAttackerWinCount;
    private int mDefenderWinCount;
    private int mAttackerScore;
    private int mDefenderScore;
    private int mWinType;

    private string mBestPlayerName;
    private string mBestTroopName;
    private string mWorstTroopName;
    
    /// <summary>
    /// The lookups must run in this order, because the terrain and reward keys come from the map
    /// element. TryGetValue leaves its out value null on a miss, so each null check then puts in an
    /// empty object. After a non-null dict, Element, Terrain and Reward are never null; a null dict
    /// skips all of this and leaves them null.
    /// </summary>
    public TacticsBattlePointData(Dictionary<string, System.Object> dict) {
        if (dict != null) {
            mCached = false;
            mId = Utility.GetStringValue(dict, "id");
            mName = Utility.GetStringValue(dict, "name");
            mStatus = Utility.GetIntValue(dict, "status");
            mTeam = Utility.GetIntValue(dict, "group");
            
            if ( GameDataDownloader.TacticsWarMapData != null )
                GameDataDownloader.TacticsWarMapData.TryGetValue(this.mId, out this.mElement);
            if ( this.mElement == null )
                this.mElement = new TacticsWarMapElement();
            
            if ( GameDataDownloader.TacticsTerrainData != null )
                GameDataDownloader.TacticsTerrainData.TryGetValue(this.mElement.Terrain, out this.mTerrain);
            if ( this.mTerrain == null )
                this.mTerrain = new TacticsTerrainElement{Army1=string.Empty, Army2=string.Empty, Army3=string.Empty};
            
            if ( GameDataDownloader.InboxData != null )
                GameDataDownloader.InboxData.TryGetValue(this.mElement.MissionReward, out this.mReward);
            if ( this.mReward == null )
                this.mReward = new InboxElement();
        }
    }
    
    #region member data
    public string Id { get { return mId; } }
    public string Name { get { return mName; } }
    public int Status { get { return mStatus; } }
    public int Team { get { return mTeam; } }
    
    public int MyScore { get { return mMyScore; } }
    public int EastScore { get { return mEastScore; } }
    public int WestScore { get { return mWestScore; } }
    
    public int MissionJoinCount { get { return mMyJoinCount; } }
    public int MissionWinCount { get { return mMyWinCount; } }
    
    /// <summary>
    /// Returns the server's "end_time" number unchanged; nothing here reads a clock.
    /// </summary>
    public int RemainTime { get { return mEndTimeInSeconds; } }
    
    public TacticsPlayerData EastBestPlayer { get { return mEastBestPlayer; } }
    public TacticsPlayerData WestBestPlayer { get { return mWestBestPlayer; } }
    
    public TacticsWarMapElement Element { get { return mElement; } }
    public TacticsTerrainElement Terrain { get { return mTerrain; } }
    public InboxElement Reward { get { return mReward; } }
    
    public int WinTeam { get { return mWinTeam; } }
    /// <summary>
    /// The same test as Status == STATUS_BATTLE.
    /// </summary>
    public bool Actived { get { return mStatus == 1; } }
    
    public int Attacker { get { return mAttacker; } }
    public int Defender { get { return mDefender; } }
    public int AttackerWinCount { get { return mAttackerWinCount; } }
    public int DefenderWinCount { get { return mDefenderWinCount; } }
    public int AttackerScore { get { return mAttackerScore; } }
    public int DefenderScore { get { return mDefenderScore; } }
    public int WinType { get { return mWinType; } }
    
    public string BestPlayer { get { return mBestPlayerName; } }
    public string BestTroop { get { return mBestTroopName; } }
    public string WorstTroop { get { return mWorstTroopName; } }
    
    public bool Cached { get { return mCached; } }
    #endregion

    // refresh info by stronghold info
    public void RefreshByStrongHoldInfo(List<System.Object> list) {
        Dictionary<string, System.Object> dict;
        switch( Utility.GetIntValue(list, 0) ) {
            case STATUS_BATTLE:
                if ( (dict = Utility.GetDictionaryValue(list, 2)) != null ) {
                    mStatus = STATUS_BATTLE;
                    mMyScore = Utility.GetIntValue(dict, "my_score");
                    mEastScore = Utility.GetIntValue(dict, "east_score");
                    mWestScore = Utility.GetIntValue(dict, "west_score");
                    mEndTimeInSeconds = Utility.GetIntValue(dict, "end_time");
                    
                    // Refresh on a missing dictionary resets that player to empty, so a side with
                    // no best player shows blank.
                    mEastBestPlayer.Refresh(Utility.GetDictionaryValue(dict, "east_best"));
                    mWestBestPlayer.Refresh(Utility.GetDictionaryValue(dict, "west_best"));
                }
                
                // my battle info
                if ( (dict = Utility.GetDictionaryValue(list, 3)) != null ) {
                    mMyJoinCount = Utility.GetIntValue(dict, "num");
                    mMyWinCount = Utility.GetIntValue(dict, "win");
                }
                
                break;
            case STATUS_FINISHED:
                if ( (dict = Utility.GetDictionaryValue(list, 2)) != null ) {
                    mStatus = STATUS_FINISHED;
                    mEastBestPlayer.Refresh(Utility.GetDictionaryValue(dict, "east_best"));
                    mWestBestPlayer.Refresh(Utility.GetDictionaryValue(dict, "west_best"));
                }
                
                if ( (dict = Utility.GetDictionaryValue(list, 3)) != null ) {
                    mAttacker = Utility.GetIntValue(dict, "attacker");
                    mDefender = Utility.GetIntValue(dict, "defender");
                    mAttackerWinCount = Utility.GetIntValue(dict, "attack_win");
                    mDefenderWinCount = Utility.GetIntValue(dict, "defender_win");
                    mAttackerScore = Utility.GetIntValue(dict, "attack_score");
                    mDefenderScore = Utility.GetIntValue(dict, "defender_score");
                    // Here the winning side comes from "group", while STATUS_OCCUPY reads it from
                    // "win".
                    mWinTeam = Utility.GetIntValue(dict, "group");
                    mWinType = Utility.GetIntValue(dict, "v_type");
                    
                    mBestPlayerName = Utility.GetStringValue(dict, "nick");
                    mBestTroopName = Utility.GetStringValue(dict, "best_array_no");
                    mWorstTroopName = Utility.GetStringValue(dict, "worst_array_no");
                }
                break;
            case STATUS_OCCUPY:
                mStatus = STATUS_OCCUPY;
                if ( (dict = Utility.GetDictionaryValue(list, 2)) != null ) {
                    mWinTeam = Utility.GetIntValue(dict, "win");
                }
                break;
            case STATUS_REINFORCE: mStatus = STATUS_REINFORCE; break;
            case STATUS_ENSURE: mStatus = STATUS_ENSURE; break;
        }

        // Runs for every selector, including ones the switch does not handle.
        mCached = true;
    }    
}
