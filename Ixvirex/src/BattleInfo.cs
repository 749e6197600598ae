/*
 * Stores the last player list received. On UpdateNow it copies that list into U_BattleInfoBase,
 * both as raw data and as BattleData rows ordered by BattleSort. ReceiveData has to run first for
 * the rows to reflect new data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The DFGUI result scoreboard: keeps the players' data and ranks it into BattleInfoBase rows.
/// </summary>
public class BattleInfo : MonoSingleton<BattleInfo>
{
    public class PlayerData : U_BattleInfoBase.PlayerData
    {
    }

    public List<PlayerData> DataList = new List<PlayerData>();

    public void ReceiveData(List<PlayerData> dataList)
    {
        // A null list is replaced by an empty one, so UpdateNow never iterates null.
        DataList = dataList ?? new List<PlayerData>();
    }

    public void UpdateNow()
    {
        U_BattleInfoBase.BATTLE_DATA_LIST = DataList.ConvertAll(d => (U_BattleInfoBase.PlayerData)d);
        List<BattleData> rows = new List<BattleData>();
        foreach (PlayerData data in DataList)
        {
            rows.Add(new BattleData { Account = data.Account, Nickname = data.Account, Score = data.Score, Kills = data.Kills, Deaths = data.Deaths });
        }
        BattleSort.Sort(rows);
        U_BattleInfoBase.TotalList = rows;
    }
}
