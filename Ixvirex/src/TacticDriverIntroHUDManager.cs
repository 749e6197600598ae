/*
 * Shows driver HUDs for every tank of one team and removes them again. Playing in reads the team's
 * tanks from the TacticPerformManager singleton, orders them by camera depth, instantiates one
 * TacticDriverIntroHUD per tank, and builds two per-team timelines that stagger each HUD's in- and
 * out-groups. When the in-timeline completes it starts the out-timeline, and when the out-timeline
 * completes the team's HUDs are destroyed. HUDs and timelines are keyed by team number, so teams
 * run independently.
 */
using System.Collections.Generic;
using DaikonForge.Tween;
using UnityEngine;

[AddComponentMenu("Tactics/Perform/TacticDriverIntroHUDManager")]
public class TacticDriverIntroHUDManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_HUDPrefab;

    [SerializeField]
    private Canvas m_RootCanvas;

    [SerializeField]
    private Canvas m_SelfCanvas;

    [SerializeField]
    private RectTransform m_HUDContainer;

    private Camera mMainCam;

    public Dictionary<int, TweenTimeline> mTimelineTweenIn = new Dictionary<int, TweenTimeline>();

    public Dictionary<int, TweenTimeline> mTimelineTweenOut = new Dictionary<int, TweenTimeline>();

    /// <summary>
    /// Holds each team's HUDs in creation order, which is SortHUD's depth order. RemoveTeamHUD
    /// empties a list but keeps its key.
    /// </summary>
    private Dictionary<int, List<TacticDriverIntroHUD>> mHudDict = new Dictionary<int, List<TacticDriverIntroHUD>>();

    private void Awake()
    {
        // Without the singleton, mMainCam stays null, yet SortHUD reads it for every tank.
        if (MonoSingleton<TacticPerformManager>.Instance != null)
        {
            mMainCam = MonoSingleton<TacticPerformManager>.Instance.MainCam;
        }
    }

    #region 排序 UI

    public class SortInfo
    {
        public TankUnit TankUnit;
        public float DepthZ;
    }

    private TankUnit[] SortHUD(Dictionary<int, TankUnit> dict)
    {
        List<SortInfo> infos = new List<SortInfo>();
        // DepthZ is the tank's z in camera space, meaning its distance along the camera's forward
        // axis from the camera's pose at this moment.
        foreach (TankUnit tankUnit in dict.Values)
        {
            // 因為需要依照上個視角來排序UI 所以這邊先切換鏡頭時的距離
            var info = new SortInfo()
            {
                TankUnit = tankUnit,
                DepthZ = mMainCam.transform.InverseTransformPoint(tankUnit.TankTs.position).z
            };
            infos.Add(info);
        }
        // Larger depth sorts first, so tanks run from farthest to nearest: depths 5, 10 and 8
        // become 10, 8 and 5. List.Sort is not stable, so equal depths have no fixed order.
        infos.Sort((infoA, infoB) =>
        {
            if (infoA.DepthZ < infoB.DepthZ)
            {
                /* 數值: x1 < x2 */
                return 1;
            }
            else if (infoA.DepthZ > infoB.DepthZ)
            {
                /* 數值: x1 > x2 */
                return -1;
            }

            return 0;
        });

        var tankUnits = new TankUnit[infos.Count];
        for (int i = 0; i < infos.Count; ++i)
        {
            tankUnits[i] = infos[i].TankUnit;
        }
        return tankUnits;
    }

    #endregion 排序 UI

    private void CreateHUD(TankUnit tankUnit)
    {
        // Without a container, this tank gets no HUD and nothing is added to mHudDict.
        if (m_HUDContainer == null)
        {
            return;
        }

        var hud = Instantiate(m_HUDPrefab) as GameObject;
        GameObjectTools.AddChild(m_HUDContainer, hud.transform, true, true);
        var tankHud = hud.GetComponent<TacticDriverIntroHUD>();
        tankHud.SetParam(m_RootCanvas, mMainCam, tankUnit);
        // The list is keyed by the tank's own TankInfo.Team, while InitTween looks it up by the
        // team number that was requested.
        AddHUD(tankUnit.TankInfo.Team, tankHud);
    }

    private void AddHUD(int team, TacticDriverIntroHUD tankHUD)
    {
        if (!mHudDict.ContainsKey(team))
        {
            mHudDict.Add(team, new List<TacticDriverIntroHUD>());
        }
        mHudDict[team].Add(tankHUD);
    }

    /// <summary>
    /// 播放坦克駕駛員 HUD 動畫
    /// </summary>
    /// <param name="team">要播放的隊伍</param>
    /// <param name="tweenIn">In=true; Out=false</param>
    public void PlayTankDriverHUD(int team, bool tweenIn)
    {
        if (tweenIn)
        {
            PlayTweenIn(team);
        }
        else
        {
            ImmediateRemove(team);
        }
    }

    #region Tween

    private void InitTween(int team)
    {
        List<TacticDriverIntroHUD> driverList;
        if (!mHudDict.TryGetValue(team, out driverList))
        {
            Debug.LogError("無法取得隊伍 " + team + " 駕駛員列表:" + team);
            return;
        }
        InitTweenIn(team, driverList);
        InitTweenOut(team, driverList);
    }

    private void InitTweenIn(int team, List<TacticDriverIntroHUD> driverList)
    {
        //依照排序後的順序安排動畫時間點，讓動畫出現先後順序
        float time = 0.5f;
        mTimelineTweenIn.Remove(team);
        // The timeline is only created inside this loop, so the list needs at least one HUD for
        // the indexer after the loop to find an entry.
        foreach (var driverHud in driverList)
        {
            if (!mTimelineTweenIn.ContainsKey(team))
            {
                mTimelineTweenIn.Add(team, TweenTimeline.Obtain());
            }
            // A team that plays again gets a fresh timeline, so only the current HUDs are added.
            mTimelineTweenIn[team].Add(time, new TweenBase[] { driverHud.GroupTweenIn });
            // With three HUDs, the in-groups start at 0.5s, 0.7s and 0.9s, with the farthest tank
            // first.
            time += 0.2f; //HUD間隔時間
        }

        //In 結束播放 Out
        mTimelineTweenIn[team].OnCompleted(tweenBase =>
        {
            // Chaining here starts the out-timeline only once the in-timeline completes.
            PlayTweenOut(team);
        });
    }

    private void InitTweenOut(int team, List<TacticDriverIntroHUD> driverList)
    {
        //依照排序後的順序安排動畫時間點，讓動畫消失先後順序
        float time = 0f;
        mTimelineTweenOut.Remove(team);
        foreach (var driverHud in driverList)
        {
            if (!mTimelineTweenOut.ContainsKey(team))
            {
                mTimelineTweenOut.Add(team, TweenTimeline.Obtain());
            }
            mTimelineTweenOut[team].Add(time, new TweenBase[] { driverHud.GroupTweenOut });
            // Out-groups follow the same far-to-near order, 0.05s apart from time 0: 0s, 0.05s and
            // 0.1s for three HUDs.
            time += 0.05f; //HUD間隔時間
        }

        //Out 結束 做銷毀的動作
        mTimelineTweenOut[team].OnCompleted(sender =>
        {
            TimelineCompleted(team);
        });
    }

    //Tween 播完
    private void TimelineCompleted(int team)
    {
        StopTweenOut(team);
        RemoveTeamHUD(team);
    }

    /// <summary>
    /// 播放 Tween-In 動畫
    /// </summary>
    private void PlayTweenIn(int team)
    {
        // Tanks are sorted before the HUDs are created, so mHudDict and both timelines follow the
        // depth order.
        var tankUnitDict = MonoSingleton<TacticPerformManager>.Instance.TankList[team];
        var tankUnits = SortHUD(tankUnitDict);
        foreach (var tankUnit in tankUnits)
        {
            CreateHUD(tankUnit);
        }
        InitTween(team);
        mTimelineTweenIn[team].Play();
    }

    private void StopTweenIn(int team)
    {
        mTimelineTweenIn[team].Stop();
    }

    private void PlayTweenOut(int team)
    {
        mTimelineTweenOut[team].Play();
    }

    private void StopTweenOut(int team)
    {
        mTimelineTweenOut[team].Stop();
    }

    /// <summary>
    /// 停止動畫，並且刪除 HUD
    /// </summary>
    private void ImmediateRemove(int team)
    {
        // These lookups index the timeline dictionaries directly, so a PlayTweenIn must already
        // have run for this team.
        StopTweenIn(team);
        StopTweenOut(team);
        RemoveTeamHUD(team);
    }

    private void RemoveTeamHUD(int team)
    {
        // It always takes index 0 because each Remove shifts the remaining HUDs down.
        var driverHuds = mHudDict[team];
        while (driverHuds.Count > 0)
        {
            var driverHud = driverHuds[0];
            driverHud.Release();
            driverHuds.Remove(driverHud);
        }
    }

    #endregion Tween
}
