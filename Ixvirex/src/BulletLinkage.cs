using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 连锁子弹: jumps from target to target along the linkage list, sparking at each one, and is
/// returned after the last.
/// </summary>
public class BulletLinkage : BulletBase
{
    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        List<DamageBehaviour> targets = new List<DamageBehaviour>();
        foreach (string guid in bulletData.LinkageList)
        {
            DamageBehaviour db = DamageBehaviour.Find(guid);
            if (db != null)
            {
                targets.Add(db);
            }
        }
        Trajectory = new TrajectoryWays(this, targets.ToArray(), OnArrivePoint);
    }

    public override void Enabled()
    {
        base.Enabled();
        // With no target left to visit there is nothing to chain through.
        if (BulletInfo.LinkageList.Length == 0)
        {
            Explode();
        }
    }

    private void Update()
    {
        if (!IsExplodeEnd && Trajectory != null)
        {
            Trajectory.Update();
        }
    }

    private void OnArrivePoint(int index, Vector3 point, bool isEnd)
    {
        PlayExplodeEffect(BulletInfo.ExplodeEffect, point);
        PlayExplodeSound(BulletInfo.ExplodeSound, point, 0f, 0f);
        if (isEnd)
        {
            IsExplodeEnd = true;
            RetrieveBullet();
        }
    }
}
