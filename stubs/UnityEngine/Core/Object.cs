// Stand-in for Unity: Object, the base of every engine object (name, instance id, == null once destroyed, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;
		readonly int instanceId = ++lastInstanceId;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { Component component = this as Component; return component != null && component.gameObjectField != null ? component.gameObjectField.name : objectName; }
			set { Component component = this as Component; if (component != null && component.gameObjectField != null) component.gameObjectField.name = value; else objectName = value ?? ""; }
		}

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return this == (other as Object); }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static Object Instantiate(Object original) { return Serialization.Copy(original, null, null, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Serialization.Copy(original, position, rotation, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Serialization.Copy(original, position, rotation, parent, true); }
		public static Object Instantiate(Object original, Transform parent) { return Serialization.Copy(original, null, null, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Serialization.Copy(original, null, null, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Serialization.Copy(original, null, null, null, false); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Serialization.Copy(original, position, rotation, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Serialization.Copy(original, null, null, parent, false); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored, so anything not already destroyed is
		/// destroyed at once; Unity refuses to destroy an asset unless that flag is true and logs
		/// an error instead.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// As in Unity, only a root object (with its children) is kept across loads.
			if (go != null && go.transform.parent == null) go.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) found.Add(c);
			}
			return found.ToArray();
		}
	}
}
