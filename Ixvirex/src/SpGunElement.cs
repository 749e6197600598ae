/*
 * Holds the configuration record for a special gun, covering damage, reload, ammo, explosion,
 * unlock, upgrade, price, buff, projectile, sound and weapon-type fields. The extensions scan a
 * dictionary of these records to build id lists for all weapons or for one WeaponType. Each
 * returns a new list through an out parameter.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SpGunElement : Element
{
	public int Type;
	public float Power;
	public float Reload;
	public int Amount;
	public string Explosion;
	public float ExplodeRange;
	public int UnlockLevel;
	public int Upgrade;
	public int MoneyType;
	public int Price;
	public string GrowGun2;
	public string GrowCost;
	public string GrowTime;
	public string Buff;
	public float BuffRate;
	public string Fire;
	public string Bullet;
	public float SpVariable;
	public float SpVariable2;
	public float SenseRange;
	public float FlySpeed;
	public float KeepingTime;
	public float BulletCount;
	public float BulletNum;
	public float PowerDecrease;
	public float OffsetX;
	public float DegreeY;
	public string FireSound;
	public string ExplodeSound;
	public string SpSound1;
	public string SpSound2;
	public int Store;
	public string Extra;
	public int WeaponType;
    public string BuffForMe;
    public float BuffRateForMe;

    public SpGunElement()
    {
    }
}

public static class SpGunElementExtension
{
    public static void GetAllWeaponList(this Dictionary<string, SpGunElement> spGunDict, out List<string> weaponList)
    {
        weaponList = new List<string>();
        // The list holds each element's Id field in dictionary enumeration order, not the keys.
        foreach (var pair in spGunDict)
        {
            weaponList.Add(pair.Value.Id);
        }
    }

    public static void GetWeaponByType(this Dictionary<string, SpGunElement> spGunDict, int weaponType, out List<string> weaponList)
    {
        weaponList = new List<string>();
        foreach (var pair in spGunDict)
        {
            // Equality on WeaponType is the only filter, so an unmatched type yields an empty
            // list.
            if(pair.Value.WeaponType == weaponType)
                weaponList.Add(pair.Value.Id);
        }
    }
}
