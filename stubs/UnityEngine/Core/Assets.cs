// Stand-in for Unity: assets — Resources, TextAsset, ScriptableObject, AssetBundle (the stand-in's JSON bundle format), AsyncOperation and the load requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// Has no effect on the loads here, which all finish at once; Unity uses it to order
		/// pending async operations.
		/// </summary>
		public int priority { get; set; }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class TextAsset : Object
	{
		byte[] data = new byte[0];
		public TextAsset() {}
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Call(instance, "Awake");
			Engine.Call(instance, "OnEnable");
			return instance;
		}
	}

	internal static class Assets
	{
		// An asset of the asked type named name, from the stand-in's data (a bundle entry or a file's JSON) where one is given, else blank.
		internal static Object Make(string name, Type type, JToken fields)
		{
			if (type == null) type = typeof(Object);
			JToken text = (fields as JObject)?["text"];
			if (type.IsAssignableFrom(typeof(TextAsset)) && (text != null || type == typeof(TextAsset)))
				return new TextAsset(name, Encoding.UTF8.GetBytes(text?.ToString() ?? ""));
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
				return Serialization.MakeScriptableObject(type, name, fields);
			// Blank art: an entry holding a width and height is a blank texture (a sprite where one is asked for), untyped loads included.
			JToken width = (fields as JObject)?["width"];
			if (width != null && (type == typeof(Object) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)))
			{
				Texture2D texture = new Texture2D((int)width, (int)fields["height"]) { name = name };
				return type != typeof(Sprite) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = new GameObject(name, true) { isPlaceholder = true };
				return type == typeof(Object) || type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
			}
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(2, 2) { name = name };
			if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				Object blank = (Object)Activator.CreateInstance(type);
				blank.name = name;
				return blank;
			}
			return null;
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// A file under <data>/Resources where one ships; else a placeholder prefab (or blank asset) that no file holds.
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Unity gives null for a path holding no asset; here a miss gives a blank object from
			// Assets.Make wherever one can be built, and that is cached like a real hit.
			string key = path + "|" + systemTypeInstance.FullName;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset != null) return asset;
			string name = Path.GetFileName(path);
			string file = textExtensions.Select(e => Path.Combine(Engine.DataPath, "Resources", path + e)).FirstOrDefault(File.Exists);
			if (file == null)
			{
				asset = Assets.Make(name, systemTypeInstance, null);
				GameObject prefab = asset as GameObject ?? (asset as Component)?.gameObject;
				if (prefab != null) foreach (var (child, t) in Engine.PrefabComponents?.Invoke(path) ?? new (string, Type)[0])
				{
					GameObject holder = prefab;
					if (child != null) { holder = new GameObject(child, true) { isPlaceholder = true }; holder.transform.SetParent(prefab.transform, false); }
					holder.GetComponent(t);
				}
			}
			else if (file.EndsWith(".json") && (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || (JToken.Parse(File.ReadAllText(file)) as JObject)?["width"] != null))
				asset = Assets.Make(name, systemTypeInstance, JToken.Parse(File.ReadAllText(file)));
			else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(name, File.ReadAllBytes(file));
			else asset = Assets.Make(name, systemTypeInstance, null);
			loaded[key] = asset;
			return asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// Loads at once and returns a finished request, where Unity loads in the background and
		/// reports progress over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f }; }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		/// <summary>
		/// Frees nothing here; Unity unloads the assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}

	/// <summary>An asset bundle in the stand-in's format: a JSON object { "assetName": { fields }, ... }; the first entry is the main asset.</summary>
	public sealed class AssetBundle : Object
	{
		readonly JObject entries;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		AssetBundle(JObject entries) { this.entries = entries; }

		internal static AssetBundle FromBytes(byte[] data)
		{
			try { return new AssetBundle(JObject.Parse(Encoding.UTF8.GetString(data))); }
			catch (Exception e) { Debug.LogError("The asset bundle can't be loaded: " + e.Message); return null; }
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			// Already done when returned; Unity's CreateFromMemory finishes over later frames.
			return new AssetBundleCreateRequest { assetBundle = FromBytes(binary), isDone = true, progress = 1f };
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return FromBytes(binary); }
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null; }

		JProperty Entry(string name)
		{
			return entries.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public bool Contains(string name) { return Entry(name) != null; }

		public Object mainAsset { get { JProperty first = entries.Properties().FirstOrDefault(); return first == null ? null : Load(first.Name); } }

		public Object Load(string name) { return Load(name, typeof(Object)); }

		public Object Load(string name, Type type)
		{
			JProperty entry = Entry(name);
			if (entry == null) return null;
			string key = entry.Name + "|" + type.FullName;
			Object asset;
			if (!loaded.TryGetValue(key, out asset)) loaded[key] = asset = Assets.Make(entry.Name, type, entry.Value);
			return asset;
		}

		public Object LoadAsset(string name, Type type) { return Load(name, type); }

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			// Finished at once, unlike Unity's asynchronous bundle load.
			return new AssetBundleRequest { asset = Load(name, type), isDone = true, progress = 1f };
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAsync(name, typeof(T)); }

		public Object[] LoadAll() { return LoadAllAssets(); }
		public Object[] LoadAll(Type type) { return entries.Properties().Select(p => Load(p.Name, type)).Where(a => a != null).ToArray(); }
		public Object[] LoadAllAssets() { return entries.Properties().Select(p => Load(p.Name)).ToArray(); }
		public T[] LoadAllAssets<T>() where T : Object { return entries.Properties().Select(p => Load(p.Name, typeof(T)) as T).Where(a => a != null).ToArray(); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object asset in loaded.Values) if (asset != null) DestroyImmediate(asset);
			loaded.Clear();
			destroyed = true;
		}
	}
}
