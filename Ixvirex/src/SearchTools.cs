/*
 * Finds DamageBehaviour targets for attacks shaped as a ray, a sphere, a sphere sweep, a laser, a
 * chain or a heal spread. Each query resolves a hit collider to the DamageBehaviour on it or a
 * parent. It keeps the target only if IncludeTeam accepts its team for the requested emFindType.
 * Most queries also drop targets that an obstacle-layer collider hides from the origin. The chain
 * and heal searches call GetTargetsInSphere repeatedly, choosing one new target per round.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ### Judge攻擊, 有BulletHitMask的設計, 流程在函式 OnTriggerEnter中檢查
/// </summary>
public static class SearchTools
{
	/// <summary>
	/// Read only by IncludeTeam, which maps each value to a team comparison.
	/// </summary>
	public enum emFindType
	{
		Enemy = 0,		//敵人
		Teammate = 1,	//隊友
		All = 2,		//所有
	}

	/// <summary>
	/// raycast的迭代武器, 射程長, 如來福, 狙擊, 埃納, 戰車...
	/// </summary>
	public static bool IsTargetInRaycast(int team, Ray ray, out DamageBehaviour db, emFindType findType, LayerMask mask)
	{
        RaycastHit hit;
        // Raycast reports only the nearest hit on the mask. If that collider has no
        // DamageBehaviour or is the wrong team, the result is false even when a valid target lies
        // farther along the ray.
        if (Physics.Raycast(ray, out hit, float.MaxValue, mask)) {
            DamageBehaviour dmgBehav = hit.collider.GetComponentInParent<DamageBehaviour>();

			if (dmgBehav != null && IncludeTeam(team, dmgBehav.TeamID, findType))
            {
                db = dmgBehav;
                return true;
            }
        }

        db = null;
		return false;
	}

    public static List<DamageBehaviour> GetTargetInRaycast(int team, Ray ray, emFindType findType, LayerMask mask)
    {
        // Holds zero or one entry, so ray weapons return the same list shape as area queries.
        List<DamageBehaviour> list = new List<DamageBehaviour>();
        DamageBehaviour db;
        if (IsTargetInRaycast(team, ray, out db, findType, mask)) {
            list.Add(db);
        }
        return list;
    }

	//sense
	/// <summary>
	/// speher的迭代武器, 射程較短, 如滅火劑...
	/// </summary>
	public static List<DamageBehaviour> GetTargetsInSphere(int team, Vector3 explodePoint, float radius, emFindType findType, LayerMask mask)
	{
		Collider[] colliders = Physics.OverlapSphere(explodePoint, radius, mask);
        List<DamageBehaviour> result = new List<DamageBehaviour>();
		foreach (Collider co in colliders)
		{
            DamageBehaviour dmgBehav = co.GetComponentInParent<DamageBehaviour>();
            if( dmgBehav == null || !IncludeTeam(team, dmgBehav.TeamID, findType) )
				continue;

			// The obstacle test runs to the collider bounds point closest to the centre, not to
			// the target's centre.
			Vector3 hitPoint = co.ClosestPointOnBounds(explodePoint);//以rayOrigin為起始點, 找出sphere離它最近的點.
			if (HasObstacle(explodePoint, hitPoint))//有障礙物 
				continue;

            // Several colliders of one body resolve to the same DamageBehaviour, so duplicates are
            // skipped.
            if (!result.Contains(dmgBehav))
            {
                result.Add(dmgBehav);
            }
		}
		return result; 
	}

    /// <summary>
    /// Uses the same filters as GetTargetsInSphere but returns true at the first target that
    /// qualifies.
    /// </summary>
    public static bool IsInsideSphere(int team, Vector3 explodePoint, float senseRadius, emFindType findType, LayerMask mask)
    {
        Collider[] colliders = Physics.OverlapSphere(explodePoint, senseRadius, mask);
        foreach (Collider co in colliders)
        {
            DamageBehaviour dmgBehav = co.GetComponentInParent<DamageBehaviour>();
            if (dmgBehav == null || !IncludeTeam(team, dmgBehav.TeamID, findType))
                continue;

            Vector3 hitPoint = co.ClosestPointOnBounds(explodePoint);//以rayOrigin為起始點, 找出sphere離它最近的點.
            if (HasObstacle(explodePoint, hitPoint))//有障礙物 
                continue;

            return true;
        }

        return false;
    }
	//sensecast
    /// <summary>
    /// speher cast的迭代武器, 只有colider會在繪圖中觸發
    /// </summary>
    public static List<DamageBehaviour> GetTargetsInSphereCast(Ray ray, int team, float radius, float distance, emFindType findType, LayerMask mask)
	{
        List<DamageBehaviour> result = new List<DamageBehaviour>();
        RaycastHit[] hits = Physics.SphereCastAll(ray, radius, distance, mask);
        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                DamageBehaviour dmgBehav = hit.transform.GetComponentInParent<DamageBehaviour>();
                if (dmgBehav == null || !IncludeTeam(team, dmgBehav.TeamID, findType))
                    continue;

                Vector3 hitPoint = hit.point;
                // Visibility is judged from the ray origin to the sweep's contact point.
                if (HasObstacle(ray.origin, hitPoint))//有障礙物 
                    continue;

                if (!result.Contains(dmgBehav))
                {
                    result.Add(dmgBehav);
                }
            }
        }
        return result;
	}

	//laser
	public static List<DamageBehaviour> GetTargetsInLaser(Ray ray, int team, float radius, emFindType findType, LayerMask mask)
	{
        List<DamageBehaviour> result = new List<DamageBehaviour>();

        RaycastHit hit;
		// The beam's length is the distance to the first obstacle hit by the sweep. If no obstacle
		// is hit, the list stays empty.
		if (Physics.SphereCast(ray, radius, out hit, Mathf.Infinity, Layers.ObstacleMask))
		{
            result = GetTargetsInSphereCast(ray, team, radius, hit.distance, findType, mask);
		}
        return result;
	}

    public static List<DamageBehaviour> GetTargetsInLinkage(string guid, int team, Ray ray, float senseRadius, int linkNum, emFindType findType, LayerMask mask)
    {
        DamageBehaviour assignDB;
        List<DamageBehaviour> linkList = new List<DamageBehaviour>();

        // The first link uses Layers.BulletHitMask rather than mask. mask applies only to the
        // hops.
        if (IsTargetInRaycast(team, ray, out assignDB, findType, Layers.BulletHitMask)) {
            Dictionary<string, int> statisticDict = new Dictionary<string, int>();
            linkList.Add(assignDB);
            // On first sight IncreaseLinkageNum stores 0 and later calls add 1, so a stored value
            // is hits minus one.
            IncreaseLinkageNum(assignDB.guid, statisticDict);

            // The chain holds at most linkNum + 1 entries and stops early when a hop finds no
            // candidate.
            for (int i = 0; i < linkNum; i++) {
                Vector3 haloPoint = assignDB.DetectPoint;//以小編中心點為準
                List<DamageBehaviour> senseList = GetTargetsInSphere(team, haloPoint, senseRadius, findType, mask);
                // Only the caster and the current link are excluded, so earlier links can be
                // chosen again. Candidates sort first by TeamOrder, which ranks other teams before
                // the caster's team. They then sort by fewest recorded hits.
                var order = from db in senseList
                            where guid != db.guid
                            where assignDB != db
                            where !HasObstacle(haloPoint, db.DetectPoint)
                            orderby TeamOrder(team, db.TeamID), GetLinkageNum(db.guid, statisticDict)
                            select db;
				DamageBehaviour tmDB = order.FirstOrDefault();
                if (tmDB != null) {
                    assignDB = tmDB;
                    linkList.Add(assignDB);
                    IncreaseLinkageNum(assignDB.guid, statisticDict);
                }
                else {
                    break;
                }
            }
        }

        return linkList;
    }

    public static List<DamageBehaviour> GetTargetsInRecovery(string guid, int team, Vector3 centerPoint, float senseRadius, int linkNum, emFindType findType, LayerMask mask)
    {
        List<DamageBehaviour> recoveryList = new List<DamageBehaviour>();
        Dictionary<string, int> statisticDict = new Dictionary<string, int>();

        // Every round queries the same sphere and skips already chosen targets. This yields up to
        // linkNum unobstructed targets, nearest first.
        for (int i = 0; i < linkNum; i++) {
            List<DamageBehaviour> senseList = GetTargetsInSphere(team, centerPoint, senseRadius, findType, mask);
            var order = from db in senseList
                        where guid != (db.guid)
                        where !recoveryList.Contains(db)
                        where !HasObstacle(centerPoint, db.DetectPoint)
                        orderby Vector3.Distance(centerPoint, db.DetectPoint)
                        select db;
            DamageBehaviour tmDB = order.FirstOrDefault();
            if (tmDB != null) {
                recoveryList.Add(tmDB);
                IncreaseLinkageNum(tmDB.guid, statisticDict);
            }
            else {
                break;
            }
        }

        ShowLinageInfo(recoveryList, statisticDict);
        return recoveryList;
    }

    private static void ShowLinageInfo(List<DamageBehaviour> list, Dictionary<string, int> statisticDict)
    {
        int count = list.Count;
        if (count > 0) {
            for (int i = 0; i < list.Count; i++) {
                DamageBehaviour db = list[i];
            }
        }
    }

    private static void IncreaseLinkageNum(string id, Dictionary<string, int> dict)
    {
        if (!dict.ContainsKey(id))
        {
            dict.Add(id, 0);
        }
        else
        {
            dict[id]++;
        }
    }

    private static int GetLinkageNum(string id, Dictionary<string, int> dict)
    {
        // An unseen id is stored as 0, the same value a target hit once holds.
        if (!dict.ContainsKey(id))
        {
            dict.Add(id, 0);
        }
        return dict[id];
    }

    public static int TeamOrder(int myTeam, int team)
    {
        // Returns 0 for another team and 1 for the same team, so ascending order puts other teams
        // first.
        return myTeam != team ? 0 : 1;
    }

    private static bool HasObstacle(Vector3 exPoint, Vector3 hitPoint)
    {
        // True if any obstacle-layer collider lies on the segment between the two points.
        return Physics.Linecast(hitPoint, exPoint, Layers.ObstacleMask);
    }

    public static bool IncludeTeam(int myTeam, int anotherTeam, emFindType targetType)
    {
        switch (targetType)
        {
            case emFindType.Enemy:
                return myTeam != anotherTeam;
            case emFindType.Teammate:
                return myTeam == anotherTeam;
            case emFindType.All:
                return true;
            default:
                // Values outside the enum match no team.
                return false;
        }
    }

} 
