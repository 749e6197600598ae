/*
 * Buff subclass whose activation does nothing; disabling only resets the base timer and values.
 */
using UnityEngine;

public class TrackFractureBuff : Buff
{
    private float EnginePower;
    private float BodyRotateSpeed;
    public override void ActiveBuff()
    {
    }
    public override void OnDisable()
    {
        base.OnDisable();
    }
}
