/*
 * While active, raises the tank's main gun reload speed by the magnitude of the first value (0.25
 * gives ×1.25), and restores the saved speed on disable.
 */
using UnityEngine;

public class MainGunHotBuff : Buff
{
    private float MainGunReloadSpeed;
    
    public override void ActiveBuff()
    {
        base.ActiveBuff();
        MainGunReloadSpeed = TankBehaviour.MainGunReloadSpeed;
        TankBehaviour.MainGunReloadSpeed *= 1f + Mathf.Abs(mValA);
    }
    public override void OnDisable()
    {
        base.OnDisable();
        TankBehaviour.MainGunReloadSpeed = MainGunReloadSpeed;
    }
}
