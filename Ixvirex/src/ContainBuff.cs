/*
 * Buff subclass with fields for engine, speed and turning values; its activation and disable steps
 * only run the base behavior.
 */
using UnityEngine;

public class ContainBuff : Buff
{
    private float EnginePower;
    private float MaxSpeed;
    private float GunRotateSpeedH;
    private float GunRotateSpeedV;
    private float BodyRotateSpeed;

    public override void ActiveBuff()
    {
        base.ActiveBuff();
    }
    public override void OnDisable()
    {
        base.OnDisable();
    }
}
