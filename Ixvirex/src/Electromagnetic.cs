/*
 * A thrown bomb that adds its own downward acceleration while flying. Its first contact with
 * anything other than its owner freezes it in place, swaps the bullet visual for the explosion
 * visual and starts the networked explosion.
 */
using UnityEngine;

public class Electromagnetic : ThrowBomb {

	void FixedUpdate ()
	{
		if (!mIsCollision)
		{
			rigidbody.AddRelativeForce(Vector3.down * Gravity * Time.fixedDeltaTime, ForceMode.Acceleration);
		}
		else
		{
			// Once it has hit something, the body is kept kinematic so it stays where it struck.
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

	public override void Explode ()
	{
		SoundEffectManager.Play("Sound/Effect/2pop", this.transform.position);
		base.Explode ();
	}
}
