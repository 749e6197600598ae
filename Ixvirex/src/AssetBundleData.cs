/*
 * Describes downloadable asset bundles by type, name, CRC values and version, and adds list
 * helpers that treat any type starting with "Map/" as belonging to the map named by the rest of
 * the type. Map grouping feeds the readiness checks, where a caller-supplied predicate decides
 * whether each bundle counts as downloaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class AssetBundleData {
    public string Type;
    public string Name;
    public string CRC32;
    public uint UnityCRC32;
    public int Version;
    public AssetBundleData(string type, string name, string crc32, uint unityCRC32, int version) {
        this.Type = type;
        this.Name = name;
        this.CRC32 = crc32;
        this.UnityCRC32 = unityCRC32;
        this.Version = version;
    }

    [Conditional("DEBUG")]
    public void Test() {
    	List<AssetBundleData> cache =  new List<AssetBundleData>();
	}
}
public static class AssetBundleDataExtension{
	/// <summary>
	/// Returns the first entry whose Name and Type both match exactly, or null when none does.
	/// </summary>
	public static AssetBundleData GetDataByTypeName(this List<AssetBundleData> list,string type,string name){
		var data = list.Find(d => d.Name == name && d.Type == type);
		return data;
	}

	/// <summary>
	/// Strips the "Map/" prefix, so "Map/Desert" gives "Desert"; empty names are skipped and each
	/// map is listed once, in first-seen order.
	/// </summary>
	public static List<string> GetMapNames(this List<AssetBundleData> list){
		List<string> maps = new List<string>();
		list.ForEach(d=>{
			if(d.Type.StartsWith("Map/")){
				var map = d.Type.Substring("Map/".Length);
				if(map!=string.Empty && maps.Contains(map) == false){
					maps.Add(map);
				}
			}
		});
		return maps;
	}

	public static Dictionary<string,List<AssetBundleData>> GetMapDict(this List<AssetBundleData> list){
		Dictionary<string,List<AssetBundleData>> dict = new Dictionary<string, List<AssetBundleData>>();
		list.ForEach(d=>{
			if(d.Type.StartsWith("Map/")){
				var map = d.Type.Substring("Map/".Length);
				if(map!=string.Empty){
					if(dict.ContainsKey(map) == false){
						dict.Add(map, new List<AssetBundleData>());
					}
					dict[map].Add(d);
				}
			}
		});
		return dict;
	}
	/// <summary>
	/// 取得已完成下載的地圖
	/// </summary>
	/// <returns>The maps.</returns>
	/// <param name="list">List.</param>
	/// <param name="isReady">Is ready.</param>
	public static List<string> GetReadyMaps(this List<AssetBundleData> list,Predicate<AssetBundleData> isReady){
		// A map counts as ready only if every bundle grouped under it passes isReady.
		List<string> maps = new List<string>();
		var dict = list.GetMapDict();
		foreach(var kv in dict){
			if(kv.Value.TrueForAll(isReady) == true){
				maps.Add(kv.Key);
			}
		}
		return maps;
	}

	public static List<AssetBundleData> GetNonReadyMapData(this List<AssetBundleData> list,Predicate<AssetBundleData> isReady){
		List<AssetBundleData> missings = new List<AssetBundleData>();
		// Walks the map groups of CsvDownloader.assetBundleData and gathers each bundle that fails
		// isReady; bundles whose type lacks the "Map/" prefix are never included.
		var dict = CsvDownloader.assetBundleData.GetMapDict();
		foreach(var kv in dict){
			foreach(var d in kv.Value){
				if(isReady (d) == false){
					missings.Add(d);
				}
			}
		}
		return missings;
	}
}
