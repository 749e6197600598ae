/*
 * Runs a flame attack: Shot clears any earlier shot, spawns flame bullets through
 * SpAtkMapping.SingleShot and keeps them burning for the bullet data's KeepTime, ending early once
 * CanShot turns false. The wait reads Time.realtimeSinceStartup, so Time.timeScale does not change
 * its length. When the shot ends or the gun resets, every held bullet stops computing damage and
 * the list is emptied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 火炎噴射
/// </summary>
public class FlameGun : Gun
{
    private List<FlameBlaze> mBulletList = new List<FlameBlaze>();

    protected override emBulletType WeaponType
    {
        get { return emBulletType.FlameBlaze; }
    }

    protected override void Reset()
    {
        base.Reset();
        ApplyShotFlag(false);
        ReleaseBullet();
    }

    public override void Shot(ShotConfig config)
    {
        // Resetting first releases bullets still held from an earlier shot before the list is
        // replaced.
        Reset();
        StartCoroutine(CoIntervalShot(config));
    }

    // 射擊方式
    private IEnumerator CoIntervalShot(ShotConfig config)
    {
        var data = config.BulletDataRef;
        mBulletList = SpAtkMapping.SingleShot(Owner, config).ConvertAll(b => b as FlameBlaze);

        ApplyShotFlag(true);
        SetShoting(true);
        if (CanShot())
            yield return StartCoroutine(CoKeepFire(data));

        SetShoting(false);
        ApplyShotFlag(false);
        ReleaseBullet();
    }

    /// <summary>
    /// 射擊火球持續時間
    /// </summary>
    private IEnumerator CoKeepFire(BulletData data)
    {
        PlayLoopSfx(data.SpSound1);
        var fireEndTime = Time.realtimeSinceStartup + data.KeepTime;
        while (Time.realtimeSinceStartup < fireEndTime && CanShot())
        {
            yield return null;
        }

        StopFireSfx();
    }

    // 釋放子彈
    private void ReleaseBullet()
    {
        foreach (var bullet in mBulletList)
        {
            bullet.StopComputeDamage();
        }
        mBulletList.Clear();
    }
}
