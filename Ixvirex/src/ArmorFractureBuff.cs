using UnityEngine;

/// <summary>
/// Armour fracture (E0003): every armour zone of the tank loses Value1 (a fraction) of its
/// condition when the buff starts; TankArmor repairs it over time as usual.
/// </summary>
public class ArmorFractureBuff : Buff
{
    public override void ActiveBuff()
    {
        TankArmor armor = TankBehaviour != null ? TankBehaviour.GetComponent<TankArmor>() : null;
        if (armor == null || armor.Armors == null || RefBuff == null)
        {
            return;
        }
        foreach (Armor zone in armor.Armors.Values)
        {
            zone.ArmorActivity = Mathf.Max(zone.ArmorDefMin, zone.ArmorActivity * (1f - RefBuff.Value1));
            armor.ArmorRepairs(zone.Name);
        }
    }

}
