/*
 * A thrown bomb that accelerates downward for its whole flight and explodes on the inherited fuse
 * timer, since it has no collision handler.
 */
using UnityEngine;

public class FireBomb : ThrowBomb {
	void FixedUpdate ()
	{
		rigidbody.AddRelativeForce(Vector3.down * Gravity * Time.fixedDeltaTime, ForceMode.Acceleration);
	}

	public override void Explode ()
	{
		// Freezing the body here stops the blast visual from drifting.
		rigidbody.isKinematic = true;
		SoundEffectManager.Play("Sound/Effect/2pop", this.transform.position);
		base.Explode ();
	}
}
