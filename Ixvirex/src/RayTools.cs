using UnityEngine;

public static class RayTools
{
	/// <summary>The T on or above the first collider the ray hits, or null.</summary>
	public static T HitCheck<T>(Vector3 origin, Vector3 direction, int layerMask) where T : Component
	{
		Vector3 point, normal;
		string colliderName;
		return HitCheck<T>(origin, direction, out point, out colliderName, out normal, layerMask);
	}

	/// <summary>
	/// As above, also giving the hit point, the name of the collider hit (the part of the target)
	/// and the surface normal; all are zero or empty when nothing is hit.
	/// </summary>
	public static T HitCheck<T>(Vector3 origin, Vector3 direction, out Vector3 point, out string colliderName, out Vector3 normal, int layerMask) where T : Component
	{
		RaycastHit hit;
		if (!Physics.Raycast(origin, direction, out hit, Mathf.Infinity, layerMask))
		{
			point = Vector3.zero;
			colliderName = string.Empty;
			normal = Vector3.zero;
			return null;
		}
		point = hit.point;
		colliderName = hit.collider.name;
		normal = hit.normal;
		return hit.collider.GetComponentInParent<T>();
	}
}
