/*
 * Turns one battle log entry dictionary into four read-only values: a team, a win reason code, a
 * battle point name and a best team name. ToString prints them all.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class LogElement {
    
    private int mTeam;
    private int mWinReason;
    private string mBattlePointName;
    private string mBestTeamName;
    
    /// <summary>
    /// A null dict leaves every field at its default, 0 or null.
    /// </summary>
    public LogElement(Dictionary<string, System.Object> dict) {
        if (dict == null) {
            return;
        }
        
        this.mTeam = Utility.GetIntValue(dict, "group");
        this.mWinReason = Utility.GetIntValue(dict, "v_type");
        this.mBattlePointName = Utility.GetStringValue(dict, "stronghold");
        this.mBestTeamName = Utility.GetStringValue(dict, "best");
    }
    
    public int Team { get { return mTeam; } }
    public int WinReason { get { return mWinReason; } }
    public string BattlePointName { get { return mBattlePointName; } }
    public string BestTeamName { get { return mBestTeamName; } }
    
    public override string ToString() {
        return string.Format("team: {0}, vtype: {1}, name: {2}, best: {3}",  mTeam, mWinReason, mBattlePointName, mBestTeamName);
    }
}
