/*
 * Keeps one lazily created object that survives scene loads. It holds loaded AssetBundles under a
 * "type/name" key and a second table of csBundleUnit entries by id. Every static method goes
 * through Instance, so the first call creates the GameObject. Unloading removes the key before
 * unloading the bundle, and RemoveAll empties both tables.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundles loaded so far, keyed by GetKey(type, name), and the driver figure loads in
/// progress; it also runs coroutines for classes that are not MonoBehaviours.
/// </summary>
public class AssetLibrary : MonoBehaviour
{
	private static AssetLibrary mInstance;

	public Dictionary<string, AssetBundle> lib = new Dictionary<string, AssetBundle>();

	private readonly Dictionary<string, AssetLoader.csBundleUnit> mDriverBundles = new Dictionary<string, AssetLoader.csBundleUnit>();

	public static AssetLibrary Instance
	{
		get
		{
			// The host object is built on first use and kept across scene loads. A destroyed
			// instance compares equal to null in Unity, so it is rebuilt.
			if (mInstance == null)
			{
				GameObject go = new GameObject("AssetLibrary");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<AssetLibrary>();
			}
			return mInstance;
		}
	}

	public static string GetKey(string type, string name)
	{
		// GetKey("tank", "t01") gives "tank/t01"; the unit overload of UnLoad rebuilds the same
		// key from unit.Type and unit.Name.
		return type + "/" + name;
	}

	public static AssetBundle GetAsset(string key)
	{
		AssetBundle bundle;
		return Instance.lib.TryGetValue(key, out bundle) ? bundle : null;
	}

	public static AssetLoader.csBundleUnit GetDriverBundle(string id)
	{
		AssetLoader.csBundleUnit unit;
		return Instance.mDriverBundles.TryGetValue(id, out unit) ? unit : null;
	}

	public static void AddDriverBundle(string id, AssetLoader.csBundleUnit unit)
	{
		// Replaces any unit already stored under the same id.
		Instance.mDriverBundles[id] = unit;
	}

	public static void UnLoad(string key, bool unloadAllLoadedObjects)
	{
		AssetBundle bundle = GetAsset(key);
		// The key is removed even when no bundle was stored under it, so unloading a missing key
		// changes nothing.
		Instance.lib.Remove(key);
		if (bundle != null)
			bundle.Unload(unloadAllLoadedObjects);
	}

	public static void UnLoad(AssetLoader.csBundleUnit unit, bool unloadAllLoadedObjects)
	{
		if (unit != null)
			UnLoad(GetKey(unit.Type, unit.Name), unloadAllLoadedObjects);
	}

	public static void UnloadList(IEnumerable<AssetLoader.csBundleUnit> units, bool unloadAllLoadedObjects = false)
	{
		foreach (AssetLoader.csBundleUnit unit in units)
			UnLoad(unit, unloadAllLoadedObjects);
	}

	/// <summary>Unloads every bundle and forgets the driver figures.</summary>
	public static void RemoveAll()
	{
		foreach (AssetBundle bundle in Instance.lib.Values)
		{
			if (bundle != null)
				bundle.Unload(false);
		}
		Instance.lib.Clear();
		Instance.mDriverBundles.Clear();
	}
}
