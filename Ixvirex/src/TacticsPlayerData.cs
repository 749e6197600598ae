/*
 * Holds one side's best player from a stronghold update: nickname, group, score, and two-string
 * pairs taken from its "tankdriver" entries.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class TacticsPlayerData {
    private string mNickname;
    private int mGroup;
    private int mScore;
    
    private List<string[]> mTankDrivers = new List<string[]>();
    
    public TacticsPlayerData() {}

    public string Nickname { get { return mNickname; } }
    public int Group { get { return mGroup; } }
    public int Score { get { return mScore; } }
    public List<string[]> TankDrivers { get { return mTankDrivers; } }
    
    /// <summary>
    /// Resets every field first, so a null dict gives an empty nickname, zero group and score, and
    /// no pairs. Each list entry becomes an array of its strings at 0 and 1, and entries that are
    /// not lists are skipped. TankDrivers stays the same list object across refreshes.
    /// </summary>
    public void Refresh(Dictionary<string, System.Object> dict) {
        mNickname = string.Empty;
        mGroup = 0;
        mScore = 0;
        mTankDrivers.Clear();
        
        if ( dict != null ) {
            mNickname = Utility.GetStringValue(dict, "nick");
            mGroup = Utility.GetIntValue(dict, "group");
            mScore = Utility.GetIntValue(dict, "score");
            
            mTankDrivers.Clear();
            List<System.Object> lDriverData = Utility.GetListValue(dict, "tankdriver");
            if ( lDriverData != null ) {
                List<System.Object> lData;
                for ( int i=0; i<lDriverData.Count; ++i) {
                    lData = Utility.GetListValue(lDriverData, i);
                    if ( lData != null )
                        mTankDrivers.Add(new string[]{Utility.GetStringValue(lData, 0), Utility.GetStringValue(lData, 1)});
                }
            }
        }
    }
}
