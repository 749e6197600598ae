// Stand-in for Unity: Physics queries over the enabled colliders' world boxes, and the plain body step.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;

		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// The enabled colliders on active objects in the mask; destroyed ones are dropped.
		static List<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
		{
			Collider.all.RemoveAll(c => c == null);
			bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Collider.all)
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && !hitTriggers) continue;
				result.Add(c);
			}
			return result;
		}

		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Candidates(layerMask, triggers))
			{
				Bounds box = c.bounds;
				if (radius > 0f) box.Expand(radius * 2f);
				// As in Unity, a cast does not report a collider it starts inside (a gun's ray leaves its own tank).
				if (box.Contains(ray.origin)) continue;
				RaycastHit hit;
				if (c.RaycastBounds(box, ray, maxDistance, out hit)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hitInfo;
			return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hitInfo;
			return Raycast(ray, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hitInfo;
			return Linecast(start, end, out hitInfo, layerMask, queryTriggerInteraction);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
		}

		// Sphere casts: the ray against each box grown by the radius.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Cast(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return First(Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		/// <summary>
		/// Unity tests the sphere against each collider's real shape. This stub measures the
		/// distance from position to each collider's world box, so a sphere near a box corner, or
		/// near a rotated collider's enlarged box, can report overlaps that Unity would not.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
				if (c.bounds.SqrDistance(position) <= radius * radius) result.Add(c);
			return result.ToArray();
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
			else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
		}
		public static bool GetIgnoreCollision(Collider collider1, Collider collider2) { return ignoredPairs.Contains((collider1, collider2)); }

		// The nearest hit of a ray on ground: a collider of no body (a body, as a dead tank parked under the map, carries none).
		internal static bool RaycastGround(Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			List<RaycastHit> hits = Cast(ray, 0f, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
			hits.RemoveAll(h => h.collider.attachedRigidbody != null);
			return First(hits, out hitInfo);
		}

		// One physics step: move the bodies, then tell touching pairs (at least one with a body)
		// OnTriggerEnter/Exit or OnCollisionEnter/Exit, as Unity does.
		public static void Simulate(float step)
		{
			Rigidbody.all.RemoveAll(b => b == null);
			foreach (Rigidbody body in Rigidbody.all.ToArray()) if (body != null) body.Step(step);

			// Unlike Unity, overlapping bodies are never pushed apart, because these messages are
			// the only response to contact. OnTriggerStay and OnCollisionStay are never sent.
			List<Collider> colliders = Candidates(AllLayers, QueryTriggerInteraction.Collide);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider a = colliders[i];
				Rigidbody bodyA = a.attachedRigidbody;
				Bounds boxA = a.bounds;
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider b = colliders[j];
					Rigidbody bodyB = b.attachedRigidbody;
					if (bodyA == null && bodyB == null || bodyA == bodyB) continue;
					if (ignoredPairs.Contains((a, b)) || !boxA.Intersects(b.bounds)) continue;
					now.Add((a, b));
					if (!touching.Contains((a, b))) Touch(a, b, bodyA, bodyB, "Enter");
				}
			}
			foreach ((Collider a, Collider b) in touching)
				if (!now.Contains((a, b)) && a != null && b != null) Touch(a, b, a.attachedRigidbody, b.attachedRigidbody, "Exit");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Touch(Collider a, Collider b, Rigidbody bodyA, Rigidbody bodyB, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				a.gameObject.SendMessage("OnTrigger" + phase, b, SendMessageOptions.DontRequireReceiver);
				b.gameObject.SendMessage("OnTrigger" + phase, a, SendMessageOptions.DontRequireReceiver);
				return;
			}
			Vector3 velocityA = bodyA != null ? bodyA.velocity : Vector3.zero, velocityB = bodyB != null ? bodyB.velocity : Vector3.zero;
			Vector3 point = b.ClosestPointOnBounds(a.bounds.center);
			a.gameObject.SendMessage("OnCollision" + phase, MakeCollision(a, b, velocityA - velocityB, point), SendMessageOptions.DontRequireReceiver);
			b.gameObject.SendMessage("OnCollision" + phase, MakeCollision(b, a, velocityB - velocityA, point), SendMessageOptions.DontRequireReceiver);
		}

		static Collision MakeCollision(Collider self, Collider other, Vector3 relativeVelocity, Vector3 point)
		{
			// Unity takes the contact normal from the touching surfaces. Here the normal is the
			// direction between the two world box centres, and the single contact point is the
			// point on b's box nearest a's centre.
			ContactPoint contact = new ContactPoint();
			contact.point = point;
			contact.normal = (self.bounds.center - other.bounds.center).normalized;
			contact.thisCollider = self;
			contact.otherCollider = other;
			Collision collision = new Collision();
			collision.collider = other;
			collision.relativeVelocity = relativeVelocity;
			collision.contacts = new ContactPoint[] { contact };
			return collision;
		}
	}
}
