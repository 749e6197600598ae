using System.Collections.Generic;

/// <summary>
/// The DFGUI scoreboards' ranked rows (shared with the uGUI ones).
/// </summary>
public static class BattleInfoBase
{
    public static List<BattleData> TotalList { get { return U_BattleInfoBase.TotalList; } }
}
