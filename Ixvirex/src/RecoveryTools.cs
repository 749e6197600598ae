/*
 * Applies healing from a bullet to its targets. Both public overloads carry Conditional, so calls
 * to them are compiled in only where BUILD_AS_JUDGE is defined. The single-target overload has an
 * empty body. The group overload unpacks the bullet's owner, type, amount, buff and falloff, then
 * hands them to ApplyRecovery. ApplyRecovery heals each listed target with the owner Tank as
 * source.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;
using System.Diagnostics;

public static class RecoveryTools
{
    const string BUILD_AS_JUDGE = "BUILD_AS_JUDGE";

    //單體回血
    [Conditional(BUILD_AS_JUDGE)]
    public static void CalculateRecovery(BulletData bulletData, DamageBehaviour db)
    {
    }

    //群體回血
    [Conditional(BUILD_AS_JUDGE)]
    public static void CalculateRecovery(BulletData bulletData, List<DamageBehaviour> list)
    {
        string ownerGuid = bulletData.OwnerGuid;
        DamageBehaviour.DamageType type = bulletData.DamageType;
        int value = bulletData.Damage.ConvertToInt32();
        string buffId = bulletData.BuffId;
        float buffRate = bulletData.BuffRate;
        float decrease = bulletData.DamageDecrease;
        ApplyRecovery(ownerGuid, type, value, list, buffId, buffRate, decrease);
    }

	private static void ApplyRecovery(string ownerGuid, DamageBehaviour.DamageType damageType, int recovery, List<DamageBehaviour> list, string buffId, float buffRate, float decrease)
    {
        //來源檢查
        Tank source = ManagedObject.Get(ownerGuid) as Tank;
        // Nothing is healed when the owner guid does not resolve to a Tank, including when it
        // resolves to a non-Tank object.
        if (source == null)
            return;

        for (int i = 0; i < list.Count; i++) {
            // Each iteration restarts from the full amount, so the falloff does not compound. With
            // recovery 100 and decrease 0.5, the first target gets 100 and every later one gets
            // 50.
            int finalRecovery = recovery;
            if (decrease > 0 && i > 0) {
                // The int cast truncates, so 0.3 of 5 heals 1.
                finalRecovery = (int)(finalRecovery * decrease);
            }

            list[i].TakeRecovery(damageType, finalRecovery, source, source.Trans.position);

            if ( !string.IsNullOrEmpty(buffId) && CalcBuffRate(buffRate)) {
				//這裡不加了, 回血效果改為不能疊加, 否則回血量會有暈開很多次的情形
            }
        }
    }

    private static bool CalcBuffRate(float buffRate)
    {
        // buffRate is a percentage from 0 to 100, and zero always fails.
        if (buffRate == 0) {
            return false;
        }

        float value = Random.Range(0f, 100f);
        // Random.Range with float bounds can return 100, so a rate of 100 always succeeds.
        bool b = value <= buffRate;
        return b;
    }
}
