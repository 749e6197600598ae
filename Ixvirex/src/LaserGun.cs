/*
 * Fires a charged beam in two phases timed on Time.realtimeSinceStartup: a charge lasting the
 * bullet data's LifeTime with the fire effect and a loop sound, then firing for KeepTime with a
 * separate looping keep sound. Either phase ends early once CanShot turns false. Beam bullets
 * exist only during firing and stop computing damage on release, and the keep sound is a pooled
 * SoundUnit from SoundMgr.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserGun : Gun
{
    private SoundUnit mKeepSfx;
    private List<LineLaser> mBulletList = new List<LineLaser>();

    protected override emBulletType WeaponType
    {
        get { return emBulletType.BeamCannon; }
    }

    protected override void Reset()
    {
        base.Reset();
        ApplyShotFlag(false);
        ReleaseBullet();
        StopKeepSfx();
    }

    public override void Shot(ShotConfig config)
    {
        Reset();
        StartCoroutine(ShotProcess(config));
    }

    private IEnumerator ShotProcess(ShotConfig config)
    {
        var data = config.BulletDataRef;

        SetShoting(true);
        yield return StartCoroutine(CoWaitCollect(data));

        // Spawned after the charge wait, so no beam exists while charging.
        mBulletList = SpAtkMapping.SingleShot(Owner, config).ConvertAll(b => b as LineLaser);

        ApplyShotFlag(true);
        if (CanShot())
            yield return StartCoroutine(CoKeepFire(data));

        ApplyShotFlag(false);
        ReleaseBullet();

        SetShoting(false);
    }

    // 雷射射線準備時間
    private IEnumerator CoWaitCollect(BulletData data)
    {
        PlayFireEffect(FireTs, data.FireEffect);
        PlayLoopSfx(data.SpSound1);

        var stopTime = Time.realtimeSinceStartup + data.LifeTime;
        while (Time.realtimeSinceStartup < stopTime && CanShot())
        {
            yield return null;
        }

        StopEffect();
        StopFireSfx();
    }

    // 雷射射線持續時間
    private IEnumerator CoKeepFire(BulletData data)
    {
        PlayOneSfx(data.FireSound);
        PlayKeepSfx(data.SpSound2);

        var fireEndTime = Time.realtimeSinceStartup + data.KeepTime;
        while (Time.realtimeSinceStartup < fireEndTime && CanShot())
        {
            yield return null;
        }

        StopFireSfx();
        StopKeepSfx();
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

    #region Sfx

    // 雷射迴圈音效
    protected void PlayKeepSfx(string id)
    {
        // Stopping first keeps at most one keep sound held; the pooled unit is parented to the gun
        // and loops until StopKeepSfx.
        StopKeepSfx();
        var setting = new SoundUnit.Setting
        {
            ID = id,
            IsRetrieve = true,
            Loop = true,
        };
        mKeepSfx = SoundMgr.Request();
        mKeepSfx.name = string.Format("Keep:[{0}]", setting.ID);
        mKeepSfx.AddChild(gameObject);
        mKeepSfx.Play(setting);
    }

    // 停止雷射迴圈音效
    protected void StopKeepSfx()
    {
        if (mKeepSfx != null)
        {
            mKeepSfx.Stop();
            // Stop hands the unit back to SoundMgr's pool, where another caller can take it, so
            // the reference is cleared to keep a later stop from reaching it.
            mKeepSfx = null;
        }
    }
    #endregion
}
