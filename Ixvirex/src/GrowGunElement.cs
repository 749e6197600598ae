/*
 * Holds per-level gun growth data as a list of GrowGunItem. The extension looks up an element by
 * id and returns the item for a 1-based level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GrowGunElement : Element
{
    [SerializeField]
    public List<GrowGunItem> GrowGunList;
	public GrowGunElement()
    {
    }
}

public static class GrowGunElementExtension
{
    public static bool GetGrowGunItem(this Dictionary<string, GrowGunElement> dict, string Id, int level, out GrowGunElement element, out GrowGunItem item)
    {
        item = null;
		
		if(dict.TryGetValue(Id, out element))
		{
			// Levels run from 1 to the list count, and level 3 reads index 2. The element out
			// value is still set when the level is rejected.
			if(level > element.GrowGunList.Count || level <= 0)
			{
				return false;
			}
			item = element.GrowGunList[level - 1];
			return true;
		}
		
		// When the id is absent, element is left at its default from TryGetValue.
		return false;
    }
}
