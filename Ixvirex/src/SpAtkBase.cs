/*
 * Abstract base for special-attack launchers bound to a tank. Subclasses supply the spawn point,
 * rotation, force and firing routine. CreateBullet clones mPrefab as an active instance, and
 * SaveInformation tags a spawned object's SpAttackObject with its owner and registers it under a
 * guid. ChangeReferenceState stores a flag and calls one of two hooks that are empty here.
 */
using UnityEngine;

public abstract class SpAtkBase
{
	protected GameObject mPrefab;
	protected Tank mTank;
	public int test;
	
	protected bool mRef;
	public bool UseReference
	{
		get {
			return mRef;
		}
	}
	
	public abstract Vector3 GetPoint(Tank tank);
	public abstract Quaternion GetRotation(Tank tank);
	public abstract Vector3 GetForce();
	public abstract void OnFire(string guid, Tank tank, Vector3 pos, Vector3 force, int dmg, float powerRange, string buffJson);
	
	public SpAtkBase(Tank tank)
	{
		this.mTank = tank;
	}
	
	public SpAtkBase()
	{
		
	}

	protected virtual void SaveInformation(Tank tank, GameObject obj, string guid)
	{
		// obj must carry a SpAttackObject, or the owner assignment fails on null.
		SpAttackObject newObj = obj.GetComponent<SpAttackObject>();
		newObj.Owner = tank;
		ManagedObject.Add(guid, newObj);
	}
	
	protected virtual GameObject CreateBullet()
	{
		var go = UnityEngine.Object.Instantiate(mPrefab) as GameObject;
		go.SetActive(true);
		return go;
	}
	
	public void ChangeReferenceState(bool state)
	{
		mRef = state;
		
		if (state)
		{
			vOpenReference();
		}
		else
		{
			vCloseReference();
		}
	}
	
	protected virtual void vOpenReference()
	{
		
	}
	
	protected virtual void vCloseReference()
	{
		
	}

}
