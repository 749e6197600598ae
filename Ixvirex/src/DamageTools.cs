/*
 * Applies bullet damage to one or more targets on behalf of the bullet's owning tank, either at
 * once or after a delay run as a coroutine on GameFlowMgr. Both public entry points carry a
 * Conditional attribute, so calls to them are compiled out unless the BUILD_AS_JUDGE symbol is
 * defined in the calling build.
 */
using Ixvirex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DamageTools {

    private const string BUILD_AS_JUDGE = "BUILD_AS_JUDGE";

    [System.Diagnostics.Conditional(BUILD_AS_JUDGE)]
    public static void CalculateDamage(BulletData bulletData, DamageBehaviour db, float delay) {
        // One target: as a list of one.
        CalculateDamage(bulletData, new List<DamageBehaviour> { db }, delay);
    }

    [System.Diagnostics.Conditional(BUILD_AS_JUDGE)]
    public static void CalculateDamage(BulletData bulletData, List<DamageBehaviour> list, float delay) {
        // A delay of zero or less applies damage in the same frame. A positive delay waits that
        // many seconds through WaitForSeconds, which is scaled by Time.timeScale.
        if (delay > 0) {
            GameFlowMgr.Instance.StartCoroutine(DamageDelay(bulletData, list, delay));
        }
        else {
            ApplyDamage(bulletData, list);
        }
    }

    private static IEnumerator DamageDelay(BulletData bulletData, List<DamageBehaviour> list, float delay) {
        yield return new WaitForSeconds(delay);
        ApplyDamage(bulletData, list);
    }

    private static void ApplyDamage(BulletData bulletData, List<DamageBehaviour> list) {
        // The owner is looked up when the damage lands, so a delayed hit whose owner is gone or is
        // not a Tank does nothing.
        Tank owner = ManagedObject.Get(bulletData.OwnerGuid) as Tank;
        if (owner == null) {
            return;
        }
        int damageGot = 0;
        foreach (DamageBehaviour db in list) {
            damageGot = db.TakeDamage(bulletData.DamageType, bulletData.DamageInt, owner, owner.Trans.position);
            if (!string.IsNullOrEmpty(bulletData.BuffId) && CalcBuffRate(bulletData.BuffRate)) {
            }
            // The drain buff is seeded with the damage this target took, and its resulting Value
            // is healed to the owner only when it is non-zero.
            if (!string.IsNullOrEmpty(bulletData.BuffIdForMe) && CalcBuffRate(bulletData.BuffRateForMe)) {
                owner.BuffSystem.DrainArmor.SetOriginal(damageGot);
                if (owner.BuffSystem.DrainArmor.Value != 0) {
                    owner.TakeRecovery(bulletData.DamageType, owner.BuffSystem.DrainArmor.Value.ConvertToInt32(), bulletData.ShootPos, owner);
                }
            }
        }
    }

    /// <summary>
    /// Rates are percentages: a roll from 0 to 100 succeeds when it is at or below the rate, so 25
    /// passes about a quarter of rolls and 100 always passes. Zero is rejected up front because the
    /// roll can land exactly on 0.
    /// </summary>
    private static bool CalcBuffRate(float buffRate) {
        if (buffRate == 0) {
            return false;
        }
        float range = Random.Range(0.0f, 100.0f);
        bool result = range <= buffRate;
        return result;
    }
}
