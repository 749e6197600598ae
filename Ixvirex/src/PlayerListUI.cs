/*
 * When the list object is active, UpdateNow splits every tank into the local team and the other
 * teams, sorts each group, and writes it into a fixed row of PlayerUI slots. The two tank lists
 * are created in Awake, cleared and refilled on each call, and released in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex.Tank.UI.PlayerList;

public class PlayerListUI : MonoSingleton<PlayerListUI>
{
    public GameObject ListGO;
    public List<PlayerUI> MyTeamPlayers;
    public List<PlayerUI> EnemyTeamPlayers;
    List<Tank> mMyTeam;
    List<Tank> mEnemyTeam;

    protected override void Awake()
    {
        base.Awake();
        mMyTeam = new List<Tank>();
        mEnemyTeam = new List<Tank>();
    }

    public void UpdateNow()
    {
        // Nothing is refreshed while the list is hidden, so the caller has to call UpdateNow again
        // once it is shown.
        if (!ListGO.activeInHierarchy) { return; }

        mMyTeam.Clear();
        mEnemyTeam.Clear();

        foreach (Tank tank in GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks())
        {
            // Tanks with team -1 go into neither list, so they never get a row.
            if (tank.TeamID == MainGame.TeamID)
            {
                mMyTeam.Add(tank);
            }
            else if (tank.TeamID != -1)
            {
                mEnemyTeam.Add(tank);
            }
        }

        mMyTeam.Sort((a, b) =>
            {
                // Sorts by destroy count, highest first, with ties ordered by name. For example,
                // tanks with 5, 2 and 5 kills come out as the two 5s in name order, then the 2.
                int result = b.DestroyNum.CompareTo(a.DestroyNum);
                return result == 0 ? a.PlayerName.CompareTo(b.PlayerName) : result;
            });

        for (int i = 0; i < MyTeamPlayers.Count; i++)
        {
            PlayerUI playerUI = MyTeamPlayers[i];
            // When there are more slots than tanks, the extra slots get null so they stop showing
            // old rows. Tanks beyond the slot count are not shown.
            if (i < mMyTeam.Count)
            {
                playerUI.WriteData(mMyTeam[i]);
            }
            else
            {
                playerUI.WriteData(null);
            }
        }

        mEnemyTeam.Sort((a, b) =>
            {
                int result = b.DestroyNum.CompareTo(a.DestroyNum);
                return result == 0 ? a.PlayerName.CompareTo(b.PlayerName) : result;
            });

        for (int i = 0; i < EnemyTeamPlayers.Count; i++)
        {
            PlayerUI playerUI = EnemyTeamPlayers[i];
            if (i < mEnemyTeam.Count)
            {
                playerUI.WriteData(mEnemyTeam[i]);
            }
            else
            {
                playerUI.WriteData(null);
            }
        }
    }

	protected override void OnDestroy()
	{
        base.OnDestroy();
        mMyTeam.Clear();
        mMyTeam = null;
        mEnemyTeam.Clear();
        mEnemyTeam = null;
	}
}
