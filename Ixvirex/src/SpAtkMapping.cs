/*
 * Maps special-weapon bullet types to firing behaviour and holds the shared helpers for effects,
 * sounds, seeds and tank parts. UseSpWeapon reads the bullet type from the config and either sends
 * it to a Gun component on the tank or goes through FireAndForget, which may play the muzzle
 * effect and sound and then runs SingleShot. SingleShot builds one copied BulletData per bullet,
 * spreads them by offset and angle, and creates them through BulletFactory. SHOT_DICT is filled
 * once in the static constructor and is only read afterwards, by GetTankPart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SpAtkMapping {
    /// <summary>
    /// Bullet types whose shot part differs from the LaunchPivot default that GetTankPart returns.
    /// </summary>
    private static Dictionary<emBulletType, Tank.Part> SHOT_DICT;
    static SpAtkMapping() {
        Dictionary<emBulletType, Tank.Part> shotDict = new Dictionary<emBulletType, Tank.Part>();
        shotDict.Add(emBulletType.Landmine, Tank.Part.TotalPartsCount);
        shotDict.Add(emBulletType.SelfExplode, Tank.Part.TotalPartsCount);
        SHOT_DICT = shotDict;
    }

    /// <summary>
    /// Fires the bullet associated with the attack type.
    /// </summary>
    public static void UseSpWeapon(Tank tank, ShotConfig config) {
        BulletData data = config.BulletDataRef;
        // The Gun cases reuse or attach a Gun component, which then does its own firing. The
        // Shield case does nothing here.
        switch (data.BulletType) {
            case emBulletType.MachineGun: {
                AppendGunToTank<MachineGun>(tank, config);
                break;
            }
            case emBulletType.ExpulsionGun: {
                AppendGunToTank<ExpulsionGun>(tank, config);
                break;
            }
            case emBulletType.BeamCannon: {
                AppendGunToTank<LaserGun>(tank, config);
                break;
            }
            case emBulletType.FlameBlaze: {
                AppendGunToTank<FlameGun>(tank, config);
                break;
            }
            case emBulletType.Recovery: {
                AppendGunToTank<RecoveryGun>(tank, config);
                break;
            }
            case emBulletType.Mortars: {
                FireAndForget(tank, config, () => {
                    SingleShot(tank, config);
                });
                break;
            }
            case emBulletType.Shield: {
                break;
            }
            default: {
                FireAndForget(tank, config, () => {
                    SingleShot(tank, config);
                });
                break;
            }
        }
    }

    private static void AppendGunToTank<T>(Tank tank, ShotConfig config) where T : Gun {
        // Reuses a gun of type T that is already on the tank, so each tank keeps at most one
        // component per gun type.
        T gun = tank.GetComponent<T>();
        if (gun == null) {
            gun = tank.gameObject.AddComponent<T>();
        }
        gun.Shot(config);
    }

    /// <summary>
    /// Plays fire effect and sound for once effects, then triggers callback.
    /// </summary>
    private static void FireAndForget(Tank tank, ShotConfig config, Action callback = null) {
        BulletData data = config.BulletDataRef;
        // Only weapons whose KeepingTime is exactly zero get the effect and sound here. The
        // callback still runs either way.
        if (IsOnceEffect(data)) {
            Transform fireTs = GetFireTs(tank);
            PlayFireEffect(fireTs, data.FireEffect);
            PlayOneSfx(data.FireSound, fireTs.position);
        }
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Summons multiple bullets at once.
    /// </summary>
    public static List<BulletBase> SingleShot(Tank tank, ShotConfig config) {
        List<BulletBase> bulletList = new List<BulletBase>();
        BulletData oriData = config.BulletDataRef;
        Vector3 srcShotPos = oriData.ShootPos;
        Quaternion srcRot = oriData.Rotation;
        // With BulletNum 0 no bullets are made, but the recoil below still plays. config.Guids
        // needs at least BulletNum entries.
        for (int i = 0; i < config.BulletNum; i++) {
            BulletData copy = BulletData.Copy(config.BulletDataRef);
            // Each bullet gets its own seed from the shared config seed and its index, so every
            // copy rolls differently.
            copy.Seed = GetRandomSeed(config.Seed, i);
            copy.Guid = config.Guids[i];
            copy.OffsetX = Math3dUtility.CalculateAveOffsetX(config.BulletNum, i, config.OffsetX);
            copy.DegreeY = Math3dUtility.CalculateAveThetaY(config.BulletNum, i, config.DegreeY);
            // ShootPos is computed before Rotation is overwritten, so the offset is turned by the
            // source rotation and not by the spread angle.
            copy.ShootPos = srcShotPos + copy.Rotation * copy.OffsetX;
            copy.Rotation = srcRot * copy.DegreeY;
            bulletList.Add(BulletFactory.CreateBullet(copy, config));
        }
        tank.SpFireBehaviour.PlayRecoil(config.BulletDataRef.Id);
        return bulletList;
    }

    /// <summary>
    /// Requests a new fire effect from fireId and makes it follow fireTs.
    /// </summary>
    public static EffectMgr PlayFireEffect(Transform fireTs, string fireId) {
        if (!string.IsNullOrEmpty(fireId)) {
            // Returns null when fireId is null or empty, so callers have to check the result.
            EffectMgr em = EffectMaker.Request(fireId, string.Empty);
            em.SetFollow(fireTs);
            em.PlayEffect();
            return em;
        }
        return null;
    }

    /// <summary>
    /// Plays a sound with custom settings at the given position.
    /// </summary>
    public static SoundUnit PlayOneSfx(string sId, Vector3 point) {
        if (!string.IsNullOrEmpty(sId)) {
            SoundUnit.Setting settings
                = new SoundUnit.Setting() { ID = sId, IsRetrieve = true, LocalPos = point };
            return SoundMgr.PlaySfx3D(settings);
        }
        return null;
    }

    public static int GetRandomSeed(int seed, int index) {
        // For example, seed 5 and index 2 seed System.Random with 65. Next() is never negative, so
        // the result stays in 0 to 999.
        return new System.Random(seed + index * 30).Next() % 1000;
    }

    private static bool IsOnceEffect(BulletData bulletData) {
        SpGunElement gunData = null;
        // A bullet id with no GunData entry counts as not once, so no fire effect or sound is
        // played for it.
        if (GameDataDownloader.GunData.TryGetValue(bulletData.Id, out gunData)) {
            return gunData.KeepingTime == 0f;
        }
        return false;
    }

    public static Transform GetShotTs(Tank tank, emBulletType bulletType) {
        return tank.GetPart(GetTankPart(bulletType));
    }

    public static Transform GetFireTs(Tank tank) {
        return tank.GetPart(Tank.Part.MainLaunchPoint);
    }

    public static Tank.Part GetTankPart(emBulletType bulletType) {
        Tank.Part shotPart;
        // For example, Landmine and SelfExplode give TotalPartsCount, and any other type, such as
        // MachineGun, gives LaunchPivot.
        if (!SHOT_DICT.TryGetValue(bulletType, out shotPart)) {
            shotPart = Tank.Part.LaunchPivot;
        }
        return shotPart;
    }
}
