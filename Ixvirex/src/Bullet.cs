using System.Collections;
using UnityEngine;

/// <summary>
/// The main gun's shell (Prefab/Bullet/Bullet_001): spawned at the muzzle by Fire, it flies to
/// the point the server decided, then hits (shaking the camera of the tank it struck) or misses,
/// and removes itself.
/// </summary>
public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Flight speed in units per second.
    /// </summary>
    public const float FLY_SPEED = 300f;

    public void Hit(DamageBehaviour target, Tank attacker, Vector3 worldHitPoint, string hitPosition, Vector3 normal, string buffJson)
    {
        StartCoroutine(CoFly(worldHitPoint, normal, () => OnHit(target, attacker, worldHitPoint, hitPosition)));
    }

    public void Miss(Tank attacker, Vector3 hitPoint, Vector3 normal)
    {
        StartCoroutine(CoFly(hitPoint, normal, null));
    }

    private IEnumerator CoFly(Vector3 dest, Vector3 normal, System.Action onArrive)
    {
        Transform ts = transform;
        while (ts.position != dest)
        {
            ts.position = Vector3.MoveTowards(ts.position, dest, FLY_SPEED * Time.deltaTime);
            yield return null;
        }
        if (normal != Vector3.zero)
        {
            ts.rotation = Quaternion.LookRotation(normal);
        }
        if (onArrive != null)
        {
            onArrive();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// A hit on an armour zone wears it down and may break it (track, turret or hull fracture).
    /// </summary>
    private void OnHit(DamageBehaviour target, Tank attacker, Vector3 worldHitPoint, string hitPosition)
    {
        if (target == null)
        {
            return;
        }
        TankArmor armor = target.GetComponent<TankArmor>();
        if (armor != null && armor.Armors != null && !string.IsNullOrEmpty(hitPosition))
        {
            armor.ArmorDamage(hitPosition);
            armor.ApplyBuff(hitPosition);
            armor.ArmorRepairs(hitPosition);
        }
        // The Judge deals the attacker's gun power less the struck zone's defence.
        DamageTools.CalculateDamage(new BulletData { OwnerGuid = attacker.guid, TeamId = attacker.TeamId,
            Damage = Mathf.Max(0f, attacker.GunPower - (armor != null && armor.Armors != null ? armor.GetArmorDef(hitPosition) : 0)) }, target, 0f);
        if (MainGame.RefTank != null && target.guid == MainGame.RefTank.guid)
        {
            TankCamera.ShakingByDamage();
        }
    }
}
