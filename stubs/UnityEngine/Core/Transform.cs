// Stand-in for Unity: Transform (the hierarchy and real local/world position, rotation and scale math).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentField;
		Vector3 localPositionField;
		Quaternion localRotationField = Quaternion.identity;
		Vector3 localScaleField = Vector3.one;

		public bool hasChanged { get; set; } = true;

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentField) return;
			// Parenting to itself or to one of its descendants is silently ignored here; Unity
			// also leaves the hierarchy unchanged but logs an error.
			for (Transform t = newParent; t != null; t = t.parentField) if (t == this) return;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			parentField?.children.Remove(this);
			parentField = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			hasChanged = true;
			if (!gameObject.isAsset && wasActive != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !wasActive);
		}

		internal void SetParentQuietly(Transform newParent) { parentField = newParent; newParent.children.Add(this); }

		internal void Detach() { parentField?.children.Remove(this); parentField = null; }

		static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
					if (child.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name) { return Find(name); }

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentField) if (t == parent) return true;
			return false;
		}

		public int GetSiblingIndex() { return parentField != null ? parentField.children.IndexOf(this) : Engine.RootIndex(this); }

		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here; in Unity, SetSiblingIndex also reorders root
			// objects within the scene.
			if (parentField == null) return;
			List<Transform> siblings = parentField.children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray()) child.SetParent(null, true);
		}

		public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; hasChanged = true; } }
		public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; hasChanged = true; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; hasChanged = true; } }

		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 lossyScale { get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); } }

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = localPosition + localRotationField * Vector3.Scale(localScaleField, point);
			return parentField == null ? inParent : parentField.TransformPoint(inParent);
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = parentField == null ? point : parentField.InverseTransformPoint(point);
			Vector3 unrotated = Quaternion.Inverse(localRotationField) * (inParent - localPosition);
			return new Vector3(Divide(unrotated.x, localScaleField.x), Divide(unrotated.y, localScaleField.y), Divide(unrotated.z, localScaleField.z));
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation; }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = localRotationField * turn;
			else rotation = turn * rotation;
		}

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRotationField * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(direction, worldUp);
		}
	}
}
