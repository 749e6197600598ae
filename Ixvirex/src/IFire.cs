/*
 * Declares what a shooting unit exposes: name, guid, team, transforms, aim vector, reload speed,
 * gun power and a kill counter.
 */
using UnityEngine;

public interface IFire {
	string FireName { get; }
	string guid { get; }
	int TeamID { get; }
	Transform Trans { get; }

	int DestroyNum { get; set; }
	float MainGunReloadSpeed { get; set; }
	Transform FireMainGunTrans { get; }
	Transform FireLaunchPointTrans { get; }
	Vector3 FireVector { get; }

	float GunPower{get;set;}

	/// <summary>
	/// Callers that leave out the damage type get Bullet, and C# fixes that default into each
	/// caller when it is compiled.
	/// </summary>
	void KilledSomeone(Tank tank, DamageBehaviour.DamageType type = DamageBehaviour.DamageType.Bullet);
}
