/*
 * Runs a recovery shot as a coroutine. The bullets come from SpAtkMapping.SingleShot and are kept
 * in mBulletList until KeepTime runs out or CanShot fails; then ReleaseBullet stops them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Heals the owner and the teammates linked in the bullet data with a recovery beam kept for
/// KeepTime seconds.
/// </summary>
public class RecoveryGun : Gun
{
    private List<BulletRecovery> mBulletList = new List<BulletRecovery>();

    protected override emBulletType WeaponType
    {
        get { return emBulletType.Recovery; }
    }

    protected override void Reset()
    {
        base.Reset();
        // Since Shot calls Reset first, this also stops the bullets of any earlier shot.
        ReleaseBullet();
    }

    public override void Shot(ShotConfig config)
    {
        Reset();
        StartCoroutine(ShotProcess(config));
    }

    private IEnumerator ShotProcess(ShotConfig config)
    {
        BulletData data = config.BulletDataRef;
        PlayOneSfx(data.FireSound);
        SetShoting(true);
        // Bullets that are not BulletRecovery become null here, and ReleaseBullet skips them.
        mBulletList = SpAtkMapping.SingleShot(Owner, config).ConvertAll(b => b as BulletRecovery);

        // Uses real time, so the beam length ignores Time.timeScale.
        float endTime = Time.realtimeSinceStartup + data.KeepTime;
        while (Time.realtimeSinceStartup < endTime && CanShot())
        {
            yield return null;
        }

        SetShoting(false);
        ReleaseBullet();
    }

    private void ReleaseBullet()
    {
        foreach (BulletRecovery bullet in mBulletList)
        {
            if (bullet != null)
            {
                bullet.StopComputeRecovery();
            }
        }
        mBulletList.Clear();
    }
}
