// Stand-in for Unity: Engine, the player loop the Unity player runs (frames, scenes, object registry, trace) and the hooks the stand-in's player calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly List<Component> deferred = new List<Component>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static int deferDepth;
		static int placeholderDepth;
		static readonly int PlaceholderDepthLimit = int.TryParse(Environment.GetEnvironmentVariable("UNITY_PLACEHOLDER_DEPTH"), out int d) ? d : 4;
		static bool quitSent;
		static string pendingScene;
		static bool pendingAdditive;
		static AsyncOperation pendingSceneOperation;
		static string dataPath;
		static string playerDataPath;

		// ---- hooks for the player ----

		public static bool TraceEnabled { get; set; } = Environment.GetEnvironmentVariable("UNITY_TRACE") == "1";

		/// <summary>Set by Application.Quit; the player stops its loop when it sees it.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void Trace(string line)
		{
			if (TraceEnabled) Console.WriteLine(line);
		}

		public static void TraceText(Component c, string text)
		{
			if (TraceEnabled && c != null) Console.WriteLine("text " + PathOf(c.gameObject) + ": " + text);
		}

		public static string PathOf(GameObject go)
		{
			if ((object)go == null) return "";
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		/// <summary>The object at a path from its root; a segment Name[n] is the nth (from 1) of the objects of that name there.</summary>
		public static GameObject FindByPath(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			var (rootName, rootIndex) = PathSegment(parts[0]);
			GameObject[] roots = SceneObjects().Where(go => go.transform.parent == null && go.name == rootName).ToArray();
			if (rootIndex > 0) roots = rootIndex <= roots.Length ? new[] { roots[rootIndex - 1] } : new GameObject[0];
			foreach (GameObject root in roots)
			{
				Transform found = root.transform;
				for (int i = 1; i < parts.Length && found != null; i++)
				{
					var (name, index) = PathSegment(parts[i]);
					Transform[] named = found.children.Where(child => child.name == name).ToArray();
					found = named.Length >= Math.Max(index, 1) ? named[Math.Max(index, 1) - 1] : null;
				}
				if (found != null) return found.gameObject;
			}
			return null;
		}

		static (string name, int index) PathSegment(string segment)
		{
			var match = System.Text.RegularExpressions.Regex.Match(segment, @"^(.*)\[(\d+)\]$");
			return match.Success ? (match.Groups[1].Value, int.Parse(match.Groups[2].Value)) : (segment, 0);
		}

		/// <summary>The assets (text files, ...) that a scene's serialized fields name: (component type, field, field type) -> asset or null. The player sets it.</summary>
		public static Func<Type, string, Type, Object> SceneAsset;

		/// <summary>The components of a prefab that no file holds, by its Resources path (as the prefab would hold them), or null: each on the root, or on its own child where a child name is given. The player sets it.</summary>
		public static Func<string, (string child, Type type)[]> PrefabComponents;

		/// <summary>A serialized field's value that a scene object holds beyond blank placeholders (a list of its children, ...): (component, field) -> value or null. The player sets it.</summary>
		public static Func<Component, string, object> SceneValue;

		/// <summary>The SceneValue for a reference the scene leaves empty (the code sets it at run time): the field stays null.</summary>
		public static readonly object Unset = new object();

		/// <summary>For an abstract serialized field type, the concrete type a scene's object would hold (null: none). The player sets it.</summary>
		public static Func<Type, Type> ConcreteType;

		/// <summary>The live root objects, for the player's dump.</summary>
		public static IEnumerable<GameObject> Roots()
		{
			return SceneObjects().Where(go => go.transform.parent == null).ToArray();
		}

		/// <summary>The game's data/ folder: env IXVIREX_DATA, else the nearest data/ with bundles up from the current directory or the app's folder,
		/// else the project's beside this source file (as the server stand-in finds it).</summary>
		public static string DataPath
		{
			get { return dataPath ?? (dataPath = Environment.GetEnvironmentVariable("IXVIREX_DATA") ?? FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory) ?? ProjectData()); }
			set { dataPath = value; }
		}

		/// <summary>The player's own files (PlayerPrefs, persistentDataPath, cache): env UNITY_PLAYER_DATA, else unity-player/ in the temp folder.</summary>
		public static string PlayerDataPath
		{
			get { return playerDataPath ?? (playerDataPath = Environment.GetEnvironmentVariable("UNITY_PLAYER_DATA") ?? Path.Combine(Path.GetTempPath(), "unity-player")); }
			set { playerDataPath = value; }
		}

		static string FindUp(string directory)
		{
			for (DirectoryInfo d = new DirectoryInfo(directory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "data", "bundles"))) return Path.Combine(d.FullName, "data");
			return null;
		}

		static string ProjectData([System.Runtime.CompilerServices.CallerFilePath] string here = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "data"));
		}

		/// <summary>Adds a scene to the table Application.LoadLevel reads; build makes its root objects.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneNames.Add(name);
			scenes[name] = build;
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
		public static void Tick(float deltaTime)
		{
			LoadPendingScene();
			Time.BeginFrame(deltaTime);
			Network.Poll();
			CallStarts();
			while (Time.StepFixed())
			{
				ForEachRunning("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Coroutines.Resume(Coroutines.Phase.Fixed);
			}
			Time.EndFixed();
			ForEachRunning("Update");
			NavMeshAgent.StepAll(Time.deltaTime);
			Animator.StepAll(Time.deltaTime);
			MonoBehaviour.RunInvokes();
			Coroutines.Resume(Coroutines.Phase.Update);
			ForEachRunning("LateUpdate");
			Input.EndFrame();
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			RunDestroys();
			LoadPendingScene();
			if (QuitRequested && !quitSent) { quitSent = true; SendToAll("OnApplicationQuit"); }
		}

		// ---- scenes ----

		internal static IList<string> SceneNames { get { return sceneNames; } }

		internal static void RequestScene(string name, bool additive, AsyncOperation operation)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pendingScene = name;
			pendingAdditive = additive;
			pendingSceneOperation = operation;
		}

		static void LoadPendingScene()
		{
			if (pendingScene == null) return;
			if (pendingSceneOperation != null && !pendingSceneOperation.allowSceneActivation) { pendingSceneOperation.progress = 0.9f; return; }
			string name = pendingScene;
			AsyncOperation operation = pendingSceneOperation;
			bool additive = pendingAdditive;
			pendingScene = null;
			pendingSceneOperation = null;
			Trace("scene " + name);
			if (!additive)
			{
				foreach (GameObject root in sceneObjects.Where(go => go.transform.parent == null && !go.dontDestroyOnLoad).ToArray())
					DestroyNow(root);
				Application.loadedLevelName = name;
				Application.loadedLevel = sceneNames.IndexOf(name);
				Time.LevelLoaded();
			}
			BeginDefer();
			try { scenes[name](); }
			catch (Exception e) { Debug.LogException(e); }
			EndDefer();
			// As in Unity 4, a level loaded additively calls no OnLevelWasLoaded.
			foreach (MonoBehaviour behaviour in additive ? new MonoBehaviour[0] : behaviours.ToArray())
				if (!behaviour.destroyed && behaviour.isActiveAndEnabled)   // OnLevelWasLoaded(int level) or OnLevelWasLoaded(), either may be a coroutine
					Coroutines.StartIfRoutine(behaviour, FindMethod(behaviour.GetType(), "OnLevelWasLoaded", 1) != null
						? Call(behaviour, "OnLevelWasLoaded", Application.loadedLevel) : Call(behaviour, "OnLevelWasLoaded"), "OnLevelWasLoaded");
			if (operation != null) { operation.progress = 1f; operation.isDone = true; }
		}

		// ---- objects and their callbacks ----

		internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.ToArray().Where(go => !go.destroyed); }

		internal static int RootIndex(Transform t) { return sceneObjects.Where(go => go.transform.parent == null).ToList().IndexOf(t.gameObject); }

		internal static void Register(GameObject go) { sceneObjects.Add(go); }

		// While a scene is built or a copy made, Awake waits until every field is set, as when Unity loads serialized objects.
		internal static void BeginDefer() { deferDepth++; }

		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			Component[] added = deferred.ToArray();
			deferred.Clear();
			foreach (Component c in added)
				if (!c.destroyed) Serialization.FillSerializedFields(c);
			foreach (Component c in added)
			{
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (behaviour != null && !behaviour.destroyed && !behaviour.awoken && behaviour.gameObject.activeInHierarchy) Awake(behaviour);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (deferDepth > 0) { deferred.Add(c); return; }
			Serialization.FillSerializedFields(c);
			MonoBehaviour behaviour = c as MonoBehaviour;
			if (behaviour != null && c.gameObject.activeInHierarchy) Awake(behaviour);
		}

		/// <summary>Gives an empty serialized reference field a blank child holding the component, as a scene with blank art would (depth-limited).</summary>
		internal static Object MakePlaceholder(Component owner, string name, Type type)
		{
			// Past the limit only widgets (the engine's Button, Text, Transform, ... and the game's own in UnityEngine.UI, such as
			// GraphicRaycasterEx) still get one, so the innermost game components keep their widgets while game-typed chains stop.
			if (placeholderDepth >= PlaceholderDepthLimit + 2) return null;
			if (placeholderDepth >= PlaceholderDepthLimit && type.Assembly != typeof(Object).Assembly && !(type.Namespace ?? "").StartsWith("UnityEngine")) return null;
			// A game component's reference to a type that its object or one above holds is that one (a panel pointing back at its screen).
			if (type.Assembly != typeof(Object).Assembly)
				for (Transform t = owner.transform; t != null; t = t.parent)
					foreach (Component c in t.gameObject.components)
						if (c != owner && type.IsInstanceOfType(c) && !c.destroyed) return c;
			placeholderDepth++;
			try
			{
				GameObject child = new GameObject(name) { isPlaceholder = true };
				child.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject)) return child;
				return child.GetComponent(type) ?? child.AddComponent(type);
			}
			finally { placeholderDepth--; }
		}

		internal static IEnumerable<Type> RequiredComponents(Type type)
		{
			foreach (RequireComponent attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (FieldInfo f in typeof(RequireComponent).GetFields())
					if (f.FieldType == typeof(Type) && f.GetValue(attribute) != null) yield return (Type)f.GetValue(attribute);
		}

		static void Awake(MonoBehaviour behaviour)
		{
			behaviour.awoken = true;
			behaviours.Add(behaviour);
			Call(behaviour, "Awake");
			if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy) behaviour.CallEnable();
		}

		// A GameObject's activeInHierarchy changed: wake, enable or disable the behaviours below it.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				if (t.gameObject.activeInHierarchy != active) continue;
				foreach (MonoBehaviour behaviour in t.gameObject.GetComponents<MonoBehaviour>())
				{
					if (!active)
					{
						if (behaviour.awoken && behaviour.enabled) behaviour.CallDisable();
						behaviour.StopAllCoroutines();
					}
					else if (!behaviour.awoken)
					{
						if (deferDepth > 0) deferred.Add(behaviour); else Awake(behaviour);
					}
					else if (behaviour.enabled) behaviour.CallEnable();
				}
			}
		}

		/// <summary>Runs the Start of every behaviour that has not started yet (the frame loop does this first each frame), and of those
		/// these Starts make, as Unity starts them before the frame's Update.</summary>
		public static void CallStarts()
		{
			for (bool called = true; called; )
			{
				called = false;
				foreach (MonoBehaviour behaviour in behaviours.ToArray())
				{
					if (behaviour.started || behaviour.destroyed || !behaviour.isActiveAndEnabled) continue;
					behaviour.started = called = true;
					Coroutines.StartIfRoutine(behaviour, Call(behaviour, "Start"), "Start");
				}
			}
		}

		static void ForEachRunning(string method)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
				if (behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled) Call(behaviour, method);
		}

		/// <summary>Sends OnApplicationPause(paused) or OnApplicationQuit to every behaviour, as the player does on those events.</summary>
		public static void SendToAll(string method, params object[] args)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
				if (!behaviour.destroyed && behaviour.isActiveAndEnabled) Call(behaviour, method, args);
		}

		// Finds a method of the behaviour's class by name and count of arguments, public or not, in the class or its bases.
		internal static MethodInfo FindMethod(Type type, string name, int argumentCount)
		{
			string key = type.FullName + "/" + name + "/" + argumentCount;
			MethodInfo found;
			lock (methodCache)
			{
				if (methodCache.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argumentCount && !m.IsGenericMethodDefinition);
				methodCache[key] = found;
				return found;
			}
		}

		// Calls a message method if the class has one; an exception is logged, as Unity does, and the frame goes on.
		internal static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), method, args.Length);
			if (m == null) return null;
			return Invoke(target, m, args);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static void SendMessage(GameObject[] targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
				{
					// With a value, a method taking it; else (or lacking one) a method taking nothing.
					MethodInfo m = FindMethod(behaviour.GetType(), methodName, 1);
					object[] args = new[] { value };
					if (m == null || (value == null ? FindMethod(behaviour.GetType(), methodName, 0) != null : !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
					{
						m = FindMethod(behaviour.GetType(), methodName, 0);
						args = new object[0];
					}
					if (m == null) continue;
					received = true;
					Coroutines.StartIfRoutine(behaviour, Invoke(behaviour, m, args), methodName);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj, float time) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, time)); }

		static void RunDestroys()
		{
			KeyValuePair<Object, float>[] due = destroyQueue.Where(entry => entry.Value <= Time.time).ToArray();
			foreach (KeyValuePair<Object, float> entry in due) destroyQueue.Remove(entry);
			foreach (KeyValuePair<Object, float> entry in due)
				if (!entry.Key.destroyed) DestroyNow(entry.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (component is Transform) go = component.gameObject;
			if (go != null)
			{
				Transform[] all = go.GetComponentsInChildren<Transform>(true);
				if (!go.isAsset)
				{
					if (go.activeInHierarchy)
						foreach (Transform t in all)
							foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
								if (behaviour.awoken && behaviour.enabled && t.gameObject.activeInHierarchy) behaviour.CallDisable();
					foreach (Transform t in all)
						foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
							if (behaviour.awoken) Call(behaviour, "OnDestroy");
				}
				go.transform.Detach();
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components) Forget(c);
					t.gameObject.destroyed = true;
					sceneObjects.RemoveAll(o => ReferenceEquals(o, t.gameObject));
				}
			}
			else if (component != null)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.awoken)
				{
					if (behaviour.isActiveAndEnabled) behaviour.CallDisable();
					Call(behaviour, "OnDestroy");
				}
				Forget(component);
				component.gameObject.components.RemoveAll(c => ReferenceEquals(c, component));
			}
			else obj.destroyed = true;
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			MonoBehaviour behaviour = c as MonoBehaviour;
			if (behaviour == null) return;
			behaviours.RemoveAll(b => ReferenceEquals(b, behaviour));
			behaviour.StopAllCoroutines();
			behaviour.CancelInvoke();
		}
	}
}
