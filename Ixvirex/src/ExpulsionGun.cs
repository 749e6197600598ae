/*
 * Shot resets the gun and starts a coroutine. The coroutine fires single shots through
 * SpAtkMapping every data.Special seconds until data.KeepTime has passed or CanShot fails. It then
 * stops the effects and the sound.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Fires a burst of trail shells straight from the shot point, one every Special seconds for
/// KeepTime seconds.
/// </summary>
public class ExpulsionGun : Gun
{
    protected override emBulletType WeaponType
    {
        get { return emBulletType.ExpulsionGun; }
    }

    public override void Shot(ShotConfig config)
    {
        Reset();
        StartCoroutine(ShotProcess(config));
    }

    private IEnumerator ShotProcess(ShotConfig config)
    {
        BulletData data = config.BulletDataRef;
        PlayFireEffect(FireTs, data.FireEffect);
        PlayLoopSfx(data.SpSound1);
        SetShoting(true);

        // realtimeSinceStartup ignores time scale, so the burst keeps its length even when game
        // time is slowed.
        float stopTime = Time.realtimeSinceStartup + data.KeepTime;
        // Starting at zero makes the first pass fire at once.
        float nextTime = 0f;
        do
        {
            // With Special 0.2 and KeepTime 1, a shot goes out about every 0.2s, about five in
            // all; frame timing decides the exact moments.
            if (Time.realtimeSinceStartup >= nextTime)
            {
                nextTime = Time.realtimeSinceStartup + data.Special;
                // The current shot point's position and rotation are written into data before each
                // shot, so every shell starts where the muzzle is now.
                data.ShootPos = ShotTs.position;
                data.Rotation = ShotTs.rotation;
                SpAtkMapping.SingleShot(Owner, config);
            }
            yield return null;
        }
        while (Time.realtimeSinceStartup < stopTime && CanShot());

        SetShoting(false);
        StopEffect();
        StopFireSfx();
    }
}
