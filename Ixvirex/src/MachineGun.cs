/*
 * Fires a burst: for the bullet data's KeepTime, timed in real time, it spawns a bullet every
 * Special seconds with a seeded random sideways offset and yaw around ShotTs, stopping early once
 * CanShot turns false.
 */
using UnityEngine;
using System.Collections;

public class MachineGun : Gun
{
    protected override emBulletType WeaponType
    {
        get { return emBulletType.BulletTrail; }
    }

    public override void Shot(ShotConfig config)
    {
        Reset();
        StartCoroutine(ShotProcess(config));
    }

    // 射擊彈幕
    private IEnumerator ShotProcess(ShotConfig config)
    {
        var data = config.BulletDataRef;
        PlayFireEffect(FireTs, data.FireEffect);
        PlayLoopSfx(data.SpSound1);
        SetShoting(true);

        var interval = data.Special;
        var stopTime = Time.realtimeSinceStartup + data.KeepTime;
        // Starting at 0 makes the first frame fire at once, and at most one bullet fires per
        // frame. Example: with an interval of 0.1, a frame at 0.12 fires and sets the next time to
        // 0.22.
        var nextTime = 0f;
        var i = 0;
        while (Time.realtimeSinceStartup < stopTime && CanShot())
        {
            var bulletData = config.BulletDataRef;
            var startupTime = Time.realtimeSinceStartup;
            if (startupTime > nextTime)
            {
                nextTime = startupTime + interval;
                config.Seed = SpAtkMapping.GetRandomSeed(config.Seed, i);
                var r = new System.Random(config.Seed);
                var rX = System.Convert.ToSingle(r.NextDouble()) * 2f - 1f;  // -1 ~ 1
                // One random value drives both: rX 0.5 with OffsetX 2 gives offset (1, 0.05, 0) in
                // the shot frame and a yaw of 0.5 × DegreeY.
                var offset = new Vector3(rX * config.OffsetX, rX * 0.1f, 0f);
                bulletData.ShootPos = ShotTs.position + ShotTs.rotation * offset;
                bulletData.Rotation = ShotTs.rotation * Quaternion.AngleAxis(rX * config.DegreeY, Vector3.up);
                SpAtkMapping.SingleShot(Owner, config);

                i++;
            }
            yield return null;
        }

        SetShoting(false);
        StopEffect();
        StopFireSfx();
    }
}
