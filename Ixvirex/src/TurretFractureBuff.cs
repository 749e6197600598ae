/*
 * Buff subclass whose activation does nothing; disabling runs only the base reset.
 */
using UnityEngine;

public class TurretFractureBuff : Buff
{
    private float gunRotateSpeedH;
    public override void ActiveBuff()
    {
    }
    public override void OnDisable()
    {
        base.OnDisable();
    }
}
