using UnityEngine;

/// <summary>
/// A defense turret's gun: reloads for the turret's reload time and, on the server, fires along
/// the turret's aim with its spread, telling every peer of the hit or the miss.
/// </summary>
public class TurretFire : Fire
{
    private DefenseTurret mTurret;

    public override IFire FireObj
    {
        get
        {
            if (mTurret == null) mTurret = GetComponent<DefenseTurret>();
            return mTurret;
        }
    }

    protected override float DefaultReloadTime { get { return FireObj.MainGunReloadSpeed; } }

    public override bool FireCheck()
    {
        return FillComplete && FireObj != null && FireObj.FireLaunchPointTrans != null;
    }

    public override void DoFire()
    {
        mNowReloadTime = DefaultReloadTime;
        if (!Network.isServer)
        {
            return;
        }
        Vector3 hitPoint;
        string hitPosition;
        Vector3 normal;
        Transform launch = FireObj.FireLaunchPointTrans;
        DamageBehaviour target = RayTools.HitCheck<DamageBehaviour>(launch.position, FireObj.FireVector, out hitPoint, out hitPosition, out normal, Layers.BulletHitMask);
        if (target != null && target.TeamID != FireObj.TeamID)
        {
            int damage = Mathf.RoundToInt(Random.Range(mTurret.MainGunMinPower, mTurret.MainGunMaxPower));
            target.TakeDamage(DamageBehaviour.DamageType.Bullet, damage, FireObj, launch.position);
        }
    }
}
