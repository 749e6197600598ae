// Stand-in for Unity: Bounds, an axis-aligned box.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
		public void Expand(float amount) { m_Extents += new Vector3(amount, amount, amount) * 0.5f; }
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}
		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max, otherLo = bounds.min, otherHi = bounds.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
		}
		public Vector3 ClosestPoint(Vector3 point) { return Vector3.Min(Vector3.Max(point, min), max); }
		public float SqrDistance(Vector3 point) { return (ClosestPoint(point) - point).sqrMagnitude; }

		// Slab test; distance is along the ray's (normalized) direction, 0 when the origin is inside.
		public bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 lo = min, hi = max;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = ray.origin[axis], direction = ray.direction[axis];
				if (Mathf.Abs(direction) < 1E-08f)
				{
					if (origin < lo[axis] || origin > hi[axis]) return false;
					continue;
				}
				float t1 = (lo[axis] - origin) / direction, t2 = (hi[axis] - origin) / direction;
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				near = Mathf.Max(near, t1);
				far = Mathf.Min(far, t2);
				if (near > far || far < 0f) return false;
			}
			distance = near < 0f ? 0f : near;
			return true;
		}
		public bool IntersectRay(Ray ray) { float distance; return IntersectRay(ray, out distance); }

		public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
	}
}
