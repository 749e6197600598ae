/*
 * Static helpers that map a special-attack type to its icon sprite name and turn a plain object
 * into a configured thrown weapon. GetSPThrowScript ensures a rigidbody with tiny mass, attaches
 * or reuses the type's bomb component, and sets its gravity and fuse time. It ends by giving every
 * object a sphere collider of radius 0.22. The string overload takes the type from the id's last
 * digit.
 */
using UnityEngine;

/************************************************************
 * 這邊有寫死idx的問題，因為特技目前只有八種.
 ************************************************************/
public class SpAtkFactory
{
	public static string GetSpriteName(SpAttackType spAttackType)
	{    
		switch (spAttackType)
		{
		case SpAttackType.Landmine:
			return "w_400001";
		case SpAttackType.Smoke:
			return "w_400002";
		case SpAttackType.Grenade:
			return "w_400003";
		case SpAttackType.Sticky:
			return "w_400004";
		case SpAttackType.EMI:
			return "w_400005";		
		case SpAttackType.Frozen:
			return "w_400006";
		case SpAttackType.Contain:
			return "w_400007";
		case SpAttackType.Fire:
			return "w_400008";
		// Unknown types fall back to the landmine icon.
		default:
			return "w_400001";		
		}
	}
	
	public static void GetSPThrowScript(SpAttackType type, ref GameObject spObj)
	{
		// Reuses an existing rigidbody so repeated calls do not stack components.
		Rigidbody sBody = spObj.rigidbody == null ? spObj.AddComponent<Rigidbody>() : spObj.rigidbody;
		spObj.transform.localScale = Vector3.one;
		sBody.mass = 0.001F;
		
		// Types without a case here, Landmine among them, get only the rigidbody and sphere
		// collider setup.
		switch (type)
		{
		case SpAttackType.Smoke:
			SmokeBombN sBomb = GetSPComponent(spObj, typeof(SmokeBombN)) as SmokeBombN;
			sBomb.Gravity = 20.0F;
			sBomb.ExplodeTime = 2.0F;
			sBomb.SmokeDuration = 10.0F;
			// Smoke keeps its orientation and is slowed by drag, unlike the other bombs, which
			// keep default body settings.
			sBody.constraints = RigidbodyConstraints.FreezeRotation;
			sBody.drag = 1.0F;
			sBody.interpolation = RigidbodyInterpolation.None;
			sBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
			break;
		case SpAttackType.Grenade:
			Grenade grenade = GetSPComponent(spObj, typeof(Grenade)) as Grenade;
			grenade.Gravity = 3.0F;
			grenade.ExplodeTime = 1.5F;
			break;
		case SpAttackType.Sticky:
			Sticky sticky = GetSPComponent(spObj, typeof(Sticky)) as Sticky;
			sticky.Gravity = 20.0F;
			sticky.ExplodeTime = 2.0F;
			break;
		case SpAttackType.EMI:
			Electromagnetic emi = GetSPComponent(spObj, typeof(Electromagnetic)) as Electromagnetic;
			emi.Gravity = 3.0F;
			emi.ExplodeTime = 2.0F;
			break;
		case SpAttackType.Frozen:
			FrozenBomb frozen = GetSPComponent(spObj, typeof(FrozenBomb)) as FrozenBomb;
			frozen.Gravity = 3.0F;
			frozen.ExplodeTime = 2.0F;
			break;
		case SpAttackType.Contain:
			ContainBomb contain = GetSPComponent(spObj, typeof(ContainBomb)) as ContainBomb;
			contain.Gravity = 100F;
			contain.ExplodeTime = 1.0F;
			break;
		case SpAttackType.Fire:
			FireBomb fire = GetSPComponent(spObj, typeof(FireBomb)) as FireBomb;
			fire.Gravity = 100F;
			fire.ExplodeTime = 0.6F;
			break;
		default:
			break;
		}
		
		SphereCollider col = GetSPComponent(spObj, typeof(SphereCollider)) as SphereCollider;
		col.radius = 0.22F;
	}
	
	public static void GetSPThrowScript(string id, ref GameObject spObj)
	{
		// Only the last character is parsed, so an id ending in "3" yields the SpAttackType with
		// value 3. A non-digit last character makes int.Parse throw, and an empty id throws in
		// Substring.
		SpAttackType type = (SpAttackType)(int.Parse(id.Substring(id.Length-1)));
		GetSPThrowScript(type, ref spObj);
	}
	
	/// <summary>
	/// Returns the existing component of that type if present, otherwise adds one, so calling twice
	/// never duplicates it.
	/// </summary>
	private static Component GetSPComponent(GameObject obj, System.Type comp)
	{
		Component rComp = obj.GetComponent(comp); 
		if (rComp == null)
		{
			rComp = obj.AddComponent(comp);		
		}
		return rComp;
	}
}
