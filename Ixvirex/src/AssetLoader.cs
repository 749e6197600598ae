using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Downloads asset bundles from the asset server. A bundle of type T and name N (as listed in
/// tableCRC.csv) is at GetAssetURL(location) + "T/N.unity3d" and is fetched with
/// WWW.LoadFromCacheOrDownload under the version the list gives. Loaded bundles are kept in
/// AssetLibrary under AssetLibrary.GetKey(T, N). An icon that no bundle holds loads as a blank
/// bundle holding a blank texture under the icon's name and under "Icon_" and its name.
/// </summary>
public class AssetLoader : MonoBehaviour
{
	public enum AssetFolder
	{
		AnimatorController,
		Decal,
		Driver,
		Emotion,
		Icon,
		MiniMap,
		NewEffect,
		Paint,
		SceneItem,
		Skin,
		TankPart,
		TonTex
	}

	/// <summary>One bundle being loaded; Target is the bundle once loaded, null when it failed.</summary>
	public class csBundleUnit
	{
		public event Action<csBundleUnit> Event_OnDownloadFailed;

		public string Type { get; private set; }
		public string Name { get; private set; }
		public AssetBundle Target { get; internal set; }
		public bool IsDone { get; internal set; }
		public float Progress { get; internal set; }

		internal csBundleUnit(string type, string name)
		{
			Type = type;
			Name = name;
		}

		public IEnumerator WaitForLoading()
		{
			while (!IsDone)
				yield return null;
		}

		internal void Finish(AssetBundle bundle)
		{
			Target = bundle;
			Progress = 1f;
			IsDone = true;
			if (bundle == null && Event_OnDownloadFailed != null)
				Event_OnDownloadFailed(this);
		}
	}

	private static readonly string[] LOCATIONS = { "http://assets.example/public/bundles/" };

	/// <summary>The folder the bundles come from, for the debug menu.</summary>
	public static string AssetLocal
	{
		get { return LOCATIONS[0]; }
	}

	public static int LocationNum
	{
		get { return LOCATIONS.Length; }
	}

	private static AssetLoader mInstance;

	public static AssetLoader Instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("AssetLoader");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<AssetLoader>();
			}
			return mInstance;
		}
	}

	/// <summary>The base URL of a location, ending with "/".</summary>
	public static string GetAssetURL(int index)
	{
		return LOCATIONS[Mathf.Clamp(index, 0, LOCATIONS.Length - 1)];
	}

	/// <summary>Whether the engine's cache holds the bundle, from any location, at the version the list gives.</summary>
	public static bool IsCached(string type, string name)
	{
		AssetBundleData data = CsvDownloader.assetBundleData != null ? CsvDownloader.assetBundleData.GetDataByTypeName(type, name) : null;
		for (int i = 0; i < LocationNum; i++)
			if (Caching.IsVersionCached(GetBundleURL(i, type, name), data != null ? data.Version : 0))
				return true;
		return false;
	}

	private static string GetBundleURL(int location, string type, string name)
	{
		return string.Format("{0}{1}/{2}.unity3d", GetAssetURL(location), type, name);
	}

	/// <summary>The maps whose bundles are all in the cache.</summary>
	public static List<string> GetOwnMaps()
	{
		if (CsvDownloader.assetBundleData == null)
			return new List<string>();
		return CsvDownloader.assetBundleData.GetReadyMaps(d => IsCached(d.Type, d.Name));
	}

	public csBundleUnit Load(AssetFolder folder, string id)
	{
		return Load(folder.ToString(), id, folder == AssetFolder.Icon);
	}

	public csBundleUnit LoadIcon(string id)
	{
		return Load(AssetFolder.Icon, id);
	}

	public csBundleUnit LoadDriverFigure(string id)
	{
		return Load(AssetFolder.Driver, id);
	}

	public csBundleUnit LoadSceneAsset(string levelName, string bundleName)
	{
		return Load("Map/" + levelName, bundleName, false);
	}

	public csBundleUnit LoadTacticMapAsset(string sceneID, string fileName)
	{
		return Load("TacticMap/" + sceneID, fileName, false);
	}

	private csBundleUnit Load(string type, string name, bool blankWhenMissing)
	{
		csBundleUnit unit = new csBundleUnit(type, name);
		AssetBundle bundle = AssetLibrary.GetAsset(AssetLibrary.GetKey(type, name));
		if (bundle != null)
			unit.Finish(bundle);
		else
			StartCoroutine(Download(unit, blankWhenMissing));
		return unit;
	}

	private IEnumerator Download(csBundleUnit unit, bool blankWhenMissing)
	{
		AssetBundleData data = CsvDownloader.assetBundleData != null ? CsvDownloader.assetBundleData.GetDataByTypeName(unit.Type, unit.Name) : null;
		AssetBundle bundle = null;
		if (data == null && blankWhenMissing)
		{
			JObject blank = new JObject { { "width", 2 }, { "height", 2 } };
			bundle = AssetBundle.CreateFromMemoryImmediate(System.Text.Encoding.UTF8.GetBytes(new JObject { { unit.Name, blank }, { "Icon_" + unit.Name, blank } }.ToString()));
		}
		else
		{
			int version = data != null ? data.Version : 0;
			for (int i = 0; i < LocationNum && bundle == null; i++)
			{
				string url = GetBundleURL(i, unit.Type, unit.Name);
				WWW www = WWW.LoadFromCacheOrDownload(url, version);
				while (!www.isDone)
				{
					unit.Progress = www.progress;
					yield return null;
				}
				if (string.IsNullOrEmpty(www.error))
					bundle = www.assetBundle;
				else
				{
					IssueUtility.IssueDL(IssueUtility.IssueCode.dl_ab_fail, url, new string[] { www.error });
				}
				www.Dispose();
			}
		}
		if (bundle != null)
			AssetLibrary.Instance.lib[AssetLibrary.GetKey(unit.Type, unit.Name)] = bundle;
		unit.Finish(bundle);
	}
}
