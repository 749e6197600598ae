/*
 * Keeps one Armor record per hit collider of a tank, keyed by the collider's name and built by
 * SetParameters from the tank class. Hit handlers pass a collider name to read defense, apply
 * damage, start a repair or fire a buff, and a name with no record is ignored or reads as 0. Awake
 * must run before SetParameters, because it creates the table that SetParameters clears and fills.
 * Repairs run as coroutines on this component, and the part's Fixing flag limits each part to one
 * at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankArmor : MonoBehaviour
{
	/// <summary>
	/// SetParameters checks IsPlayer here, and only a player tank gets armor records; any other
	/// tank keeps an empty table.
	/// </summary>
	public Tank TankBehaviour;

	public Collider FontArmor;
	public Collider BodyArmor;
	public Collider BackArmor;
	public Collider LTrackArmor;
	public Collider RTrackArmor;
	public Collider TurretArmor;

	/// <summary>
	/// Keys are collider names, so the six colliders need distinct names or Dictionary.Add throws
	/// ArgumentException on the second one.
	/// </summary>
	public Dictionary<string,Armor> Armors;

	void Awake()
	{
		// The table must exist before SetParameters, which begins by calling Clear on it.
		Armors = new Dictionary<string, Armor>();
	}


	/// <summary>
	/// Each of these properties returns the part's current ArmorActivity, or 0 when the part has no
	/// record, as on a non-player tank.
	/// </summary>
	public float FontArmorVal
	{
		get{
			return GetArmorVal(FontArmor.name);
		}
	}

	public float BodyArmorVal
	{
		get{
			return GetArmorVal(BodyArmor.name);
		}
	}

	public float BackArmorVal
	{
		get{
			return GetArmorVal(BackArmor.name);
		}
	}

	public float LTrackArmorVal
	{
		get{
			return GetArmorVal(LTrackArmor.name);
		}
	}

	public float RTrackArmorVal
	{
		get{
			return GetArmorVal(RTrackArmor.name);
		}
	}

	public float TurretArmorVal
	{
		get{
			return GetArmorVal(TurretArmor.name);
		}
	}


	/// <summary>
	/// Clears the table first, so a repeated call replaces the records instead of adding to them.
	/// The turret takes turretArmor and the other five parts take bodyArmor, and both tracks share
	/// one set of values for each class. A TankType with no case here leaves the table empty.
	/// </summary>
	public void SetParameters(int star,TankType tankType,float bodyArmor,float turretArmor)
	{
		Armors.Clear();

		if(!TankBehaviour.IsPlayer)
			return;

		switch (tankType)
		{
			case TankType.Light:
			Armors.Add(TurretArmor.name,new Armor (TurretArmor.name,turretArmor,92f,80f,4f,3f,"E0001",star,tankType));
			Armors.Add(LTrackArmor.name,new Armor (LTrackArmor.name,bodyArmor,82f,66f,4f,4f,"E0002",star,tankType));
			Armors.Add(RTrackArmor.name,new Armor (RTrackArmor.name,bodyArmor,82f,66f,4f,4f,"E0002",star,tankType));

			Armors.Add(FontArmor.name,new Armor (FontArmor.name,bodyArmor,100f,80f,3f,3f,"E0003",star,tankType));

			Armors.Add(BackArmor.name,new Armor (BackArmor.name,bodyArmor,85f,70f,5f,4f,"E0003",star,tankType));
			Armors.Add(BodyArmor.name,new Armor (BodyArmor.name,bodyArmor,95f,78f,4f,3f,"E0003",star,tankType));


			break;
			case TankType.Medium:

			Armors.Add(TurretArmor.name,new Armor (TurretArmor.name,turretArmor,94f,82f,4f,3f,"E0001",star,tankType));
			Armors.Add(LTrackArmor.name,new Armor (LTrackArmor.name,bodyArmor,88f,70f,4f,4.5f,"E0002",star,tankType));
			Armors.Add(RTrackArmor.name,new Armor (RTrackArmor.name,bodyArmor,88f,70f,4f,4.5f,"E0002",star,tankType));

			Armors.Add(FontArmor.name,new Armor (FontArmor.name,bodyArmor,100f,86f,2f,4f,"E0003",star,tankType));

			Armors.Add(BackArmor.name,new Armor (BackArmor.name,bodyArmor,80f,77f,5f,4f,"E0003",star,tankType));
			Armors.Add(BodyArmor.name,new Armor (BodyArmor.name,bodyArmor,93f,84f,3f,3f,"E0003",star,tankType));

			break;

			case TankType.Heavy:

			Armors.Add(TurretArmor.name,new Armor (TurretArmor.name,turretArmor,96f,84f,4f,3f,"E0001",star,tankType));
			Armors.Add(LTrackArmor.name,new Armor (LTrackArmor.name,bodyArmor,80f,76f,4f,5f,"E0002",star,tankType));
			Armors.Add(RTrackArmor.name,new Armor (RTrackArmor.name,bodyArmor,80f,76f,4f,5f,"E0002",star,tankType));

			Armors.Add(FontArmor.name,new Armor (FontArmor.name,bodyArmor,100f,90f,2f,4f,"E0003",star,tankType));

			Armors.Add(BackArmor.name,new Armor (BackArmor.name,bodyArmor,90f,80f,5f,4f,"E0003",star,tankType));
			Armors.Add(BodyArmor.name,new Armor (BodyArmor.name,bodyArmor,93f,84f,3f,3f,"E0003",star,tankType));

			break;

			case TankType.Destroyer:

			Armors.Add(TurretArmor.name,new Armor (TurretArmor.name,turretArmor,97f,84f,4f,3f,"E0001",star,tankType));
			Armors.Add(LTrackArmor.name,new Armor (LTrackArmor.name,bodyArmor,80f,70f,4f,4f,"E0002",star,tankType));
			Armors.Add(RTrackArmor.name,new Armor (RTrackArmor.name,bodyArmor,80f,70f,4f,4f,"E0002",star,tankType));

			Armors.Add(FontArmor.name,new Armor (FontArmor.name,bodyArmor,100f,84f,2f,3f,"E0003",star,tankType));

			Armors.Add(BackArmor.name,new Armor (BackArmor.name,bodyArmor,83f,73f,5f,5f,"E0003",star,tankType));
			Armors.Add(BodyArmor.name,new Armor (BodyArmor.name,bodyArmor,90f,80f,4f,3f,"E0003",star,tankType));

			break;
		}
	}

	/// <summary>
	/// Rounds the record's ArmorDef() to the nearest int, and a hit on a collider without a record
	/// counts as 0 defense.
	/// </summary>
	public int GetArmorDef(string HitName)
	{
		if(Armors.ContainsKey(HitName))
			return Mathf.RoundToInt(Armors[HitName].ArmorDef());
		
		return 0;
	}

	public void ArmorDamage (string HitName)
	{
		if(Armors.ContainsKey(HitName))
			Armors[HitName].ArmorDamage();
	}

	public void ArmorRepairs(string HitName)
	{
		// The Fixing flag stays set until the coroutine finishes, so a second repair call on the
		// same part does nothing in the meantime.
		if (Armors.ContainsKey (HitName) && !Armors [HitName].Fixing) {
			Armors [HitName].Fixing = true;
			StartCoroutine(FixArmor(Armors [HitName]));
		}
	}

	/// <summary>
	/// Each second adds 1/ArmorFixVal to ArmorActivity, so ArmorFixVal 4 gives 0.25 per second. The
	/// loop also runs once more when the value equals ArmorDefMax, so it can go past the max, and
	/// the value is then clamped back to it.
	/// </summary>
	IEnumerator FixArmor(Armor hitArmor)
	{

		while (hitArmor.ArmorActivity <= hitArmor.ArmorDefMax) {
			yield return new WaitForSeconds (1);
			hitArmor.ArmorActivity += 1f / hitArmor.ArmorFixVal;
		}
		hitArmor.ArmorActivity = hitArmor.ArmorDefMax;
		hitArmor.Fixing = false;
	}

	public void ApplyBuff(string armorName)
	{
		if(Armors.ContainsKey(armorName))
		{
			BuffData b = Armors[armorName].Buff;
			if(b!= null)
			{
				// The buff reaches the tank only when it exists and its Evaluate() returns true.
				if(b.Evaluate())
					TankBehaviour.ApplyBuff(b);
			}
		}
	}

	float GetArmorVal(string armorName)
	{
		if(Armors.ContainsKey(armorName))
			return Armors[armorName].ArmorActivity;
		else
			return 0;
	}

}
