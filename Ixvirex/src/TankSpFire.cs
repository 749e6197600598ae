using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tank's special weapon: holds the chosen sub weapon and its ammo, reloads between shots,
/// and fires through the server, which tells every peer to spawn the shot (SpAtkMapping).
/// </summary>
public class TankSpFire : Fire
{
    /// <summary>
    /// Seconds the new weapon needs before it can fire after a switch.
    /// </summary>
    private const float CHANGE_COOL_TIME = 3f;

    public Tank TankBehaviour;

    /// <summary>
    /// True while a continuous weapon (beam, flame, machine gun) is firing.
    /// </summary>
    public bool Shoting;

    /// <summary>
    /// Reports the remaining fraction of the switch cool-down, from 1 to 0.
    /// </summary>
    public event Action<float> ChangeCoolTime;

    private SubWeaponInfo2 mSubWeapon;
    private int mCurAmmo;
    private float mChangeTime;
    private float mAccumulateValue = 0.5f;

    public override IFire FireObj { get { return TankBehaviour; } }

    protected override float DefaultReloadTime
    {
        get { return (mSubWeapon != null && mSubWeapon.Reload > 0f) ? mSubWeapon.Reload : 1f; }
    }

    public string SubWeaponId { get { return mSubWeapon != null ? mSubWeapon.Id : string.Empty; } }

    public int CurAmmo { get { return mCurAmmo; } }

    protected override void Update()
    {
        base.Update();
        if (mChangeTime > 0f)
        {
            mChangeTime -= Time.deltaTime;
            if (ChangeCoolTime != null)
            {
                ChangeCoolTime(Mathf.Max(0f, mChangeTime / CHANGE_COOL_TIME));
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ChangeCoolTime = null;
    }

    /// <summary>
    /// Arms the tank with sub; resetAmmo takes its full remaining amount and a loaded weapon.
    /// </summary>
    public void SetSupWeapon(SubWeaponInfo2 sub, bool resetAmmo)
    {
        mSubWeapon = sub;
        if (resetAmmo)
        {
            mCurAmmo = sub != null ? sub.RestAmount : 0;
            mNowReloadTime = 0f;
            FillComplete = true;
        }
        UpdateAmount();
        UpdateSPAtkIcon();
    }

    /// <summary>
    /// Switches to another sub weapon: its ammo is its own, and it cools down before firing.
    /// </summary>
    public void ChangeSubWeapon(SubWeaponInfo2 sub)
    {
        SetSupWeapon(sub, true);
        mChangeTime = CHANGE_COOL_TIME;
        mNowReloadTime = CHANGE_COOL_TIME;
        FillComplete = false;
    }

    public override bool FireCheck()
    {
        if (mSubWeapon == null || mCurAmmo <= 0 || Shoting || mChangeTime > 0f)
        {
            return false;
        }
        return base.FireCheck();
    }

    public override void DoFire()
    {
        --mCurAmmo;
        mNowReloadTime = DefaultReloadTime;
        UpdateAmount();

        if (Network.peerType == NetworkPeerType.Client)
        {
            TankBehaviour.MoveNetworkView.RPC("C2S_SpFire", RPCMode.Server, SubWeaponId, mAccumulateValue);
        }
        else
        {
            C2S_SpFire(SubWeaponId, mAccumulateValue);
        }
    }

    /// <summary>
    /// Server: gives the shot its guids and seed, then has every peer fire it.
    /// </summary>
    [RPC]
    private void C2S_SpFire(string subId, float energy)
    {
        int num = 1;
        SpGunElement gun;
        if (GameDataDownloader.GunData != null && GameDataDownloader.GunData.TryGetValue(subId, out gun))
        {
            num = Mathf.Max(1, Mathf.RoundToInt(gun.BulletNum));
        }
        string[] guids = new string[num];
        for (int i = 0; i < num; i++)
        {
            guids[i] = ManagedObject.NewGuid();
        }
        int seed = UnityEngine.Random.Range(0, 10000);
        if (Network.peerType == NetworkPeerType.Server)
        {
            TankBehaviour.MoveNetworkView.RPC("S2C_SpFire", RPCMode.All, subId, energy, string.Join(",", guids), seed);
        }
        else
        {
            S2C_SpFire(subId, energy, string.Join(",", guids), seed);
        }
    }

    [RPC]
    private void S2C_SpFire(string subId, float energy, string guids, int seed)
    {
        ShotConfig config = GetShotConfig(subId, energy, guids.Split(','), seed);
        if (config != null)
        {
            SpAtkMapping.UseSpWeapon(TankBehaviour, config);
        }
    }

    private ShotConfig GetShotConfig(string subId, float energy, string[] guids, int seed)
    {
        SpGunElement gun;
        if (GameDataDownloader.GunData == null || !GameDataDownloader.GunData.TryGetValue(subId, out gun))
        {
            return null;
        }
        SubWeaponInfo2 sub = (mSubWeapon != null && mSubWeapon.Id == subId) ? mSubWeapon : null;
        Transform shotTs = SpAtkMapping.GetShotTs(TankBehaviour, BulletFactory.ParseType(gun.Type));
        BulletData data = new BulletData
        {
            Id = subId,
            OwnerGuid = TankBehaviour.guid,
            TeamId = TankBehaviour.TeamId,
            DamageType = DamageBehaviour.DamageType.SpAtk,
            BulletType = BulletFactory.ParseType(gun.Type),
            MoveSpeed = gun.FlySpeed,
            KeepTime = gun.KeepingTime,
            LifeTime = gun.BulletCount,
            Special = gun.SpVariable,
            Special2 = gun.SpVariable2,
            Energy = energy,
            Damage = sub != null ? sub.Power : gun.Power,
            DamageDecrease = gun.PowerDecrease,
            ModelId = BulletFactory.GetBulletModelId(gun.Bullet, sub != null ? sub.UpgradeCount : 0),
            FireEffect = gun.Fire,
            ExplodeEffect = gun.Explosion,
            FireSound = gun.FireSound,
            ExplodeSound = gun.ExplodeSound,
            SpSound1 = gun.SpSound1,
            SpSound2 = gun.SpSound2,
            ExplodeRange = gun.ExplodeRange,
            SenseRange = gun.SenseRange,
            ShootPos = shotTs.position,
            Rotation = shotTs.rotation,
            BuffId = gun.Buff,
            BuffRate = gun.BuffRate,
            BuffIdForMe = gun.BuffForMe,
            BuffRateForMe = gun.BuffRateForMe,
            Extra = gun.Extra,
            Seed = seed,
        };
        return new ShotConfig
        {
            BulletDataRef = data,
            Guids = guids,
            Seed = seed,
            BulletNum = guids.Length,
            OffsetX = gun.OffsetX,
            DegreeY = gun.DegreeY,
            OneToMuch = data.BulletType == emBulletType.Mortars,
        };
    }

    /// <summary>
    /// The transform the special weapon fires from.
    /// </summary>
    public Transform GetShotTs()
    {
        emBulletType type = emBulletType.Parabola;
        SpGunElement gun;
        if (mSubWeapon != null && GameDataDownloader.GunData != null && GameDataDownloader.GunData.TryGetValue(mSubWeapon.Id, out gun))
        {
            type = BulletFactory.ParseType(gun.Type);
        }
        return SpAtkMapping.GetShotTs(TankBehaviour, type);
    }

    /// <summary>
    /// The charge (0 to 1) a lobbed shot is fired with.
    /// </summary>
    public float GetAccumulateValue()
    {
        return mAccumulateValue;
    }

    public void PlayRecoil(string weaponId)
    {
        PlayGunRecoil(TankBehaviour.TankId, weaponId);
    }

    /// <summary>
    /// Keeps the respawn screen's count of this weapon in step with the ammo left.
    /// </summary>
    public void UpdateAmount()
    {
        if (mSubWeapon != null && DfRespawnUI.Instance != null)
        {
            DfRespawnUI.Instance.SetCurrentAmount(mSubWeapon.Id, mCurAmmo);
        }
    }

    /// <summary>
    /// Shows the weapon's icon on the local player's special-fire button.
    /// </summary>
    public void UpdateSPAtkIcon()
    {
        if (mSubWeapon != null && TankBehaviour == MainGame.RefTank && UGUISingleton<U_TankInput>.Instance != null
            && UGUISingleton<U_TankInput>.Instance.SpFireIcon != null)
        {
            UGUISingleton<U_TankInput>.Instance.SpFireIcon.UGuiLoadingIcon(mSubWeapon.Id, new Vector2(64f, 64f));
        }
    }
}
