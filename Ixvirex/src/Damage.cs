/*
 * Holds one hit's team, fire name, damage type and integer amount.
 */
using System;
using UnityEngine;

public class Damage {
    public int TeamID;

    public string FireName;

    public DamageBehaviour.DamageType Type;

    /// <summary>
    /// 傷害值
    /// </summary>
    public int Value;

}
