/*
 * Sets the tank's wet-ammo flag on its fire component while active, and clears it when the buff is
 * disabled.
 */
using UnityEngine;

public class WetAmmoBuff : Buff
{
    public override void ActiveBuff()
    {
        base.ActiveBuff();

        TankBehaviour.FireBehaviour.IsWetAmmoBuffActive = true;
    }
    public override void OnDisable()
    {
        base.OnDisable();
        TankBehaviour.FireBehaviour.IsWetAmmoBuffActive = false;
    }
}
