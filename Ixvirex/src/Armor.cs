using UnityEngine;

/// <summary>
/// One armour zone of a tank. ArmorActivity is the zone's condition in percent: it starts at
/// ArmorDefMax, each hit lowers it by the damage step down to the floor, and TankArmor repairs it
/// by 1 / ArmorFixVal per second. A hit may also carry the zone's fracture buff.
/// </summary>
public class Armor
{
    public string Name;
    public float ArmorValue;
    public float ArmorDefMax;
    public float ArmorDefMin;
    public float ArmorDamageVal;
    public float ArmorFixVal;
    public float ArmorActivity;
    public bool Fixing;
    public BuffData Buff;

    public Armor(string name, float armorValue, float defMax, float defMin, float damageVal, float fixVal, string buffId, int star, TankType tankType)
    {
        Name = name;
        ArmorValue = armorValue;
        ArmorDefMax = defMax;
        ArmorDefMin = defMin;
        ArmorDamageVal = damageVal;
        ArmorFixVal = fixVal;
        ArmorActivity = defMax;
        // A hit breaks the zone (turret, track or hull fracture) one time in ten; a higher star
        // makes the tank a little sturdier.
        Buff = string.IsNullOrEmpty(buffId) ? null : BuffData.GenerateBuffForArmor(buffId, Mathf.Max(1, 10 - star));
    }

    /// <summary>
    /// The zone's defence: the armour value scaled by its condition.
    /// </summary>
    public float ArmorDef()
    {
        return ArmorValue * ArmorActivity / 100f;
    }

    public void ArmorDamage()
    {
        ArmorActivity = Mathf.Max(ArmorDefMin, ArmorActivity - ArmorDamageVal);
    }
}
