// Stand-in for Unity: GameObject (components, activation, tags, lookups by name and tag, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal bool isAsset;        // a prefab or bundle asset: not in the scene, no callbacks
		internal bool isPlaceholder;  // a prefab no file holds, or a scene's blank placeholder object: GetComponent of a missing type adds it
		bool activeSelfField = true;
		string tagField = "Untagged";

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) : this(name, false) {}
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components) AddComponent(type);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			// Every transform here is a RectTransform, so UI code finds one on any object (a 3D object never asks).
			RectTransform t = new RectTransform();
			t.gameObjectField = this;
			components.Add(t);
			if (!asset) Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public string tag { get { return tagField; } set { tagField = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return tagField == tag; }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfField) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfField = value;
			if (!isAsset) Engine.Trace((value ? "show " : "hide ") + Engine.PathOf(this));
			if (!isAsset && wasActive != activeInHierarchy) Engine.ActivationChanged(this, value);
		}

		internal void SetActiveQuietly(bool value) { activeSelfField = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
			// The required components and this one are all on the object before any of their references is filled,
			// so a required part's reference to this component finds it rather than a blank copy.
			Engine.BeginDefer();
			try
			{
				foreach (Type required in Engine.RequiredComponents(componentType))
					if (GetComponent(required) == null) AddComponent(required);
				Component component = (Component)Activator.CreateInstance(componentType, true);
				component.gameObjectField = this;
				components.Add(component);
				if (!isAsset) Engine.ComponentAdded(component);
				return component;
			}
			finally { Engine.EndDefer(); }
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			if (isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return AddComponent(type);
			return null;
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			Component found = GetComponentsInChildren(type, includeInactive).FirstOrDefault();
			if (found == null && isPlaceholder) return GetComponent(type);
			return found;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			// One that the object or one above holds; only when none is there, nor one elsewhere under the same root (as Unity,
			// which finds none then), does a blank placeholder add it.
			for (Transform t = transform; t != null; t = t.parent)
			{
				// Inactive objects are searched too here; Unity's GetComponentInParent skips
				// components on inactive GameObjects.
				Component c = t.gameObject.components.FirstOrDefault(held => type.IsInstanceOfType(held) && !held.destroyed);
				if (c != null) return c;
			}
			if (transform.root.gameObject.GetComponentsInChildren(type, true).Length > 0) return null;
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.SceneObjects().Where(go => go.transform.parent == null && go.name == parts[0]))
				{
					Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An undefined tag just finds nothing here; Unity throws a UnityException for a tag not
		/// defined in the Tag Manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(go => go.tagField == tag && go.activeInHierarchy).ToArray(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(new[] { this }, methodName, value, options); }

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Engine.SendMessage(GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray(), methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> chain = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent) chain.Add(t.gameObject);
			Engine.SendMessage(chain.ToArray(), methodName, value, options);
		}
	}
}
