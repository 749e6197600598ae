// Stand-in for Unity: Rigidbody, a body that Physics.Simulate moves by its velocity and forces.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> all = new List<Rigidbody>();

		Vector3 pendingAcceleration;
		bool sleeping;

		public Rigidbody() { all.Add(this); }

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 centerOfMass { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		/// <summary>
		/// Never read here, so unlike in Unity, setting it false does not keep the body out of the
		/// contacts that Physics.Simulate reports.
		/// </summary>
		public bool detectCollisions { get; set; } = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: pendingAcceleration += force / mass; break;
				case ForceMode.Acceleration: pendingAcceleration += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		/// <summary>
		/// Unity scales torque by the inertia tensor, and by the step time in Force and
		/// Acceleration modes. This stub adds torque divided by mass (for Force and Impulse) or the
		/// raw torque straight to angularVelocity.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += mode == ForceMode.Force || mode == ForceMode.Impulse ? torque / mass : torque;
		}
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		// One physics step: forces, gravity (only over ground to land on), drag, then the move.
		internal void Step(float deltaTime)
		{
			if (isKinematic || sleeping || !gameObject.activeInHierarchy) { pendingAcceleration = Vector3.zero; return; }
			Vector3 v = velocity + pendingAcceleration * deltaTime;
			pendingAcceleration = Vector3.zero;
			RaycastHit ground = new RaycastHit();
			// In Unity gravity always acts, but here a body only falls when some collider with no
			// body lies straight below its position.
			bool groundBelow = useGravity && Physics.RaycastGround(new Ray(transform.position, Vector3.down), float.PositiveInfinity, out ground);
			if (groundBelow) v += Physics.gravity * deltaTime;
			v *= Mathf.Clamp01(1f - drag * deltaTime);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			Vector3 move = v * deltaTime;
			// Land on the surface below rather than pass through it.
			if (groundBelow && move.y < 0f && ground.distance < -move.y)
			{
				move.y = -ground.distance;
				v.y = 0f;
			}
			velocity = v;
			transform.position += move;
			Vector3 w = angularVelocity * Mathf.Clamp01(1f - angularDrag * deltaTime);
			if ((constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) w = Vector3.zero;
			angularVelocity = w;
			if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * deltaTime, w) * transform.rotation;
		}
	}
}
