/*
 * A thrown bomb that falls under extra downward acceleration until it first touches a non-owner.
 * It then sticks by disabling its collider, parenting itself to the hit object and removing its
 * rigidbody. It still explodes on the inherited fuse.
 */
using UnityEngine;

public class Sticky : ThrowBomb {

	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		if (!mIsCollision && rigidbody != null)
		{
			rigidbody.AddRelativeForce(Vector3.down * Gravity * Time.fixedDeltaTime, ForceMode.Acceleration);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (mIsCollision || IsOwner(collision))
			return;
		
		mIsCollision = true;
		
		collider.enabled = false;
		
		transform.parent = collision.transform;
		
		Destroy(rigidbody);
	}
}
