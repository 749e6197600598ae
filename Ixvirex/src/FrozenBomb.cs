/*
 * Falls under extra downward acceleration until its first non-owner contact, then freezes, shows
 * the explosion visual and starts the explosion; it inherits Grenade's sound-playing Explode.
 */
using UnityEngine;

public class FrozenBomb : Grenade {
	void FixedUpdate ()
	{
		if (!mIsCollision)
		{
			rigidbody.AddRelativeForce(Vector3.down * Gravity * Time.fixedDeltaTime, ForceMode.Acceleration);
		}
		else
		{
			rigidbody.isKinematic = true;
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (mIsCollision || IsOwner(collision))
			return;
		
		mIsCollision = true;
		
		Explosive.SetActive(true);
		
		Bullet.SetActive(false);
		
		OnExplode();
	}

}
