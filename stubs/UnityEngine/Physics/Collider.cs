// Stand-in for Unity: Collider and its shapes; each is an axis-aligned box in world space.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal static readonly List<Collider> all = new List<Collider>();

		bool m_Enabled = true;

		public Collider() { all.Add(this); }

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return WorldBounds(); } }

		// The box in the object's own space that the shape covers.
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }

		internal Bounds WorldBounds()
		{
			Bounds local = LocalBounds();
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Vector3 halfSize = Vector3.Scale(local.extents, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			Quaternion rotation = t.rotation;
			Vector3 axisX = rotation * Vector3.right, axisY = rotation * Vector3.up, axisZ = rotation * Vector3.forward;
			Vector3 extents = new Vector3(
				Mathf.Abs(axisX.x) * halfSize.x + Mathf.Abs(axisY.x) * halfSize.y + Mathf.Abs(axisZ.x) * halfSize.z,
				Mathf.Abs(axisX.y) * halfSize.x + Mathf.Abs(axisY.y) * halfSize.y + Mathf.Abs(axisZ.y) * halfSize.z,
				Mathf.Abs(axisX.z) * halfSize.x + Mathf.Abs(axisY.z) * halfSize.y + Mathf.Abs(axisZ.z) * halfSize.z);
			return new Bounds(t.TransformPoint(local.center), extents * 2f);
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		/// <summary>
		/// Unity gives the closest point on the collider's actual shape, but this stub gives the
		/// closest point on its world box.
		/// </summary>
		public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return RaycastBounds(bounds, ray, maxDistance, out hitInfo);
		}

		internal bool RaycastBounds(Bounds box, Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!box.IntersectRay(ray, out distance) || distance > maxDistance) return false;
			Vector3 point = ray.GetPoint(distance);
			hitInfo.point = point;
			hitInfo.distance = distance;
			hitInfo.normal = FaceNormal(box, point, ray.direction);
			hitInfo.collider = this;
			return true;
		}

		// The normal of the box face the point lies on (the face the ray came through).
		static Vector3 FaceNormal(Bounds box, Vector3 point, Vector3 direction)
		{
			Vector3 local = point - box.center, extents = box.extents;
			int bestAxis = 1;
			float best = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float gap = extents[axis] - Mathf.Abs(local[axis]);
				if (gap < best) { best = gap; bestAxis = axis; }
			}
			Vector3 normal = Vector3.zero;
			normal[bestAxis] = local[bestAxis] >= 0f ? 1f : -1f;
			if (extents.sqrMagnitude == 0f) normal = -direction;
			return normal;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2f); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		internal override Bounds LocalBounds()
		{
			Vector3 size = Vector3.one * radius * 2f;
			size[direction] = Mathf.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one); }
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		internal override Bounds LocalBounds() { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }

		/// <summary>
		/// Unity's CharacterController collides and slides against other colliders, sets isGrounded
		/// and reports the sides it touched. This stub moves the transform by the full motion with
		/// no checks and always returns None, so isGrounded stays false.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return CollisionFlags.None;
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
}
