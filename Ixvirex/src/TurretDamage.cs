/*
 * Forwards hits on this object to the DefenseTurret on the same GameObject, and reports that
 * turret's life, team and name as its own.
 */
using UnityEngine;

/// <summary>
/// Damage receiver of a defense turret: hits from other teams go to the turret.
/// </summary>
public class TurretDamage : DamageBehaviour
{
    private DefenseTurret mTurret;

    private DefenseTurret Turret
    {
        get
        {
            // The turret is looked up on first use and cached. While none is found, every access
            // looks it up again.
            if (mTurret == null) mTurret = GetComponent<DefenseTurret>();
            return mTurret;
        }
    }

    public override int TakeDamage(DamageType type, int damage, IFire fireObj, Vector3 firePoint)
    {
        // Returns 0 and takes no damage when there is no turret or firing object, when the fire
        // comes from the turret's own team, or when the turret is already dead. Otherwise the full
        // amount is reported, applied to the turret and returned.
        if (Turret == null || fireObj == null || fireObj.TeamID == Turret.TeamID || !IsAlive)
        {
            return 0;
        }
        FillReport(damage, fireObj, type);
        Turret.TakeDamage(damage, firePoint, fireObj, string.Empty);
        return damage;
    }

    // A turret is never healed.
    public override void TakeRecovery(DamageType type, int recovery, IFire fireObj, Vector3 firePoint)
    {
    }

    public override string guid { get { return Turret.guid; } }

    public override bool IsAlive { get { return Turret != null && Turret.Life > 0; } }

    public override int HP { get { return Turret.Life; } }

    public override int MaxHP { get { return Turret.MaxLife; } }

    public override int TeamID { get { return Turret.TeamID; } }

    public override string ObjectName { get { return Turret.ObjName; } }

    public override ManagedObject.ManagedType ParentType { get { return Turret.ObjectType; } }
}
