/*
 * Rebuilds the two sides' win counts from one server list, along with the battle log grouped by
 * numeric key and ordered by ascending key.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class TacticsBattleLog {
    private int mEastWin;
    private int mWestWin;
    
    private readonly SortedList<int, List<LogElement>> mLogs = new SortedList<int, List<LogElement>>();
    
    public TacticsBattleLog() {}
    
    public int EastWin { get { return mEastWin; } }
    public int WestWin { get { return mWestWin; } }
    
    public SortedList<int, List<LogElement>> Logs { get { return mLogs; } }
    
    /// <summary>
    /// Index 2 holds the east wins and index 3 the west wins. Index 1 is a dictionary keyed by
    /// decimal strings, whose values are arrays of entry dictionaries. Clearing first drops keys
    /// that the new data lacks. A value that is not an object array is skipped, and a non-numeric
    /// key makes Int32.Parse throw.
    /// </summary>
    public void Refresh(List<System.Object> list) {
        mLogs.Clear();
        
        mEastWin = Utility.GetIntValue(list, 2);
        mWestWin = Utility.GetIntValue(list, 3);
        
        Dictionary<string, System.Object> dict = Utility.GetDictionaryValue(list, 1);
        if (dict != null) {
            object[] objs;
            List<LogElement> elements;
            
            foreach( var data in dict ) {
                objs = data.Value as object[];
                if (objs != null) {
                    elements = new List<LogElement>();
                    for ( int i=0; i<objs.Length; ++i ) {
                        LogElement element = new LogElement(objs[i] as Dictionary<string, System.Object>);
                        elements.Add(element);
                    }
                    mLogs[Int32.Parse(data.Key)] = elements;
                }
            }
        }
    }
}
