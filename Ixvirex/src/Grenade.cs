/*
 * Falls under extra downward acceleration and explodes on the inherited fuse timer; a non-owner
 * collision only marks mIsCollision, and Explode adds a pop sound.
 */
using UnityEngine;

public class Grenade : ThrowBomb {
	void FixedUpdate ()
	{
		rigidbody.AddRelativeForce(Vector3.down * Gravity * Time.fixedDeltaTime, ForceMode.Acceleration);
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (mIsCollision || IsOwner(collision))
			return;
		
		mIsCollision = true;
	}

	public override void Explode ()
	{
		SoundEffectManager.Play("Sound/Effect/2pop", this.transform.position);
		base.Explode ();
	}
}
