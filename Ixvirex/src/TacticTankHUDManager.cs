/*
 * Creates, indexes and removes tank health bars. Awake prepares one seat-keyed dictionary for each
 * of teams 0 and 1. CreateAllTankHUD instantiates the prefab for every tank in the perform
 * manager's per-team lists, parents it under the container and registers it by team and seat.
 * TankBloodUpdate and RemoveTankHUD look HUDs up by the same keys and silently ignore unknown
 * seats.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("Tactics/Perform/TacticTankHUDManager")]
public class TacticTankHUDManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_HUDPrefab; //Hud 生成模版

    [SerializeField]
    private Canvas m_RootCanvas; //場景Canvas

    [SerializeField]
    private RectTransform m_HUDContainer; //HUD 容器

    private Camera mMainCam; //主相機
    private List<Dictionary<int, TacticTankHUD>> mHUDListMap = new List<Dictionary<int, TacticTankHUD>>();

    private void Awake()
    {
        // If no perform manager exists at Awake, the camera stays null and is passed on as null to
        // each HUD.
        if (MonoSingleton<TacticPerformManager>.Instance != null)
        {
            mMainCam = MonoSingleton<TacticPerformManager>.Instance.MainCam;
        }

        mHUDListMap.Add(new Dictionary<int, TacticTankHUD>());
        mHUDListMap.Add(new Dictionary<int, TacticTankHUD>());
    }

    //生成HUD
    public void CreateAllTankHUD()
    {
        for (int i = 0; i < MonoSingleton<TacticPerformManager>.Instance.TankList.Count; i++)
        {
            Dictionary<int, TankUnit> tankDic = MonoSingleton<TacticPerformManager>.Instance.TankList[i];

            foreach (KeyValuePair<int, TankUnit> kvp in tankDic)
            {
                CreateHUD(kvp.Value);
            }
        }
    }

    //生成 HUD
    private void CreateHUD(TankUnit tankUnit)
    {
        GameObject hudObj = Instantiate(m_HUDPrefab) as GameObject;

        GameObjectTools.AddChild(m_HUDContainer, hudObj.transform, true, true);

        TacticTankHUD hud = hudObj.GetComponent<TacticTankHUD>();
        hud.SetParam(m_RootCanvas, mMainCam, tankUnit);
        AddHUD(tankUnit.TankInfo, hud);
    }

    //加入HUD
    private void AddHUD(TacticsPerformDatabase.TacticTankInfo tankInfo, TacticTankHUD tankHUD)
    {
        int team = tankInfo.Team;
        int seat = tankInfo.SeatId;
        // Indexer assignment overwrites the entry for a repeated team and seat; a team other than
        // 0 or 1 throws.
        mHUDListMap[team][seat] = tankHUD;
    }

    //坦克血量更新
    public void TankBloodUpdate(int team, int seat)
    {
        TacticTankHUD tankHUD;
        if (!mHUDListMap[team].TryGetValue(seat, out tankHUD))
        {
            return;
        }

        tankHUD.BloodUpdate();
    }

    //釋放HUD管理器
    public void RemoveAllTankHUD()
    {
        for (int i = 0; i < mHUDListMap.Count; i++)
        {
            var tankHUDDic = mHUDListMap[i];
            // Keys are copied first because RemoveTankHUD removes from this same dictionary, and
            // changing it while enumerating Keys would throw.
            int[] seatIds = new int[tankHUDDic.Keys.Count];

            tankHUDDic.Keys.CopyTo(seatIds, 0);

            for (int j = 0; j < seatIds.Length; j++)
            {
                int seat = seatIds[j];
                RemoveTankHUD(i, seat);
            }
        }
    }

    //移除坦克 HUD
    public void RemoveTankHUD(int team, int seat)
    {
        TacticTankHUD tankHUD;
        if(!mHUDListMap[team].TryGetValue(seat, out tankHUD))
        {
            return;
        }

        tankHUD.Release();
        // Release destroys the HUD object, so the entry is dropped to keep later lookups from
        // reaching it.
        mHUDListMap[team].Remove(seat);
    }
}
