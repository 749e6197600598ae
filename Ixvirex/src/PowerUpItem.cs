/*
 * A pickup item that fires once, on the server, when a player tank enters it, plus the record used
 * to create and sync items over the network. PowerUpItemData converts to and from a dictionary
 * with short keys.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class PowerUpItem : MonoBehaviour
{
	public string ItemCode = "0000";
	public PowerUpEffect Effect;
	public Action<Tank, PowerUpItem> OnTrigger;
	public string Guid;

	public bool Trigger = true;
	private void OnTriggerEnter(Collider other)
	{
		// Trigger is cleared before the callback runs, so a second overlapping collider cannot
		// fire it again.
		if (!Network.isServer || !Trigger)
			return;
		Tank tank = Tank.GetTank(other.transform, false);
		if (tank != null && tank.IsPlayer && OnTrigger != null)
		{
			Trigger = false;
			gameObject.SetActive(false);
			OnTrigger(tank, this);
		}
	}

	void OnDestroy()
	{
		OnTrigger = null;
	}
}
public class PowerUpItemData
{
	public Vector3 position;
	public int effect;
	public string guid;
	public string itemCode;
	public string buffJson;
	public PowerUpItemData(Vector3 position, int effect, string guid, string itemCode)
	{
		this.position = position;
		this.effect = effect;
		this.guid = guid;
		this.itemCode = itemCode;
	}
	public PowerUpItemData(object data)
	{
		// Reads the "p", "e", "g" and "ic" keys that Serialize writes. A missing key gives 0 or an
		// empty string, a non-dictionary argument leaves every field at its default, and buffJson
		// is neither read nor written.
		var dic = data as Dictionary<string, object>;
		if (dic != null)
		{
			object obj;
			if (dic.TryGetValue("p", out obj))
				position = Float3Converter.CastVector3FromDictionary((Dictionary<string, object>)obj);
			effect = dic.TryGetValue("e", out obj) ? Ixvirex.Utility.ConvertToInt32(obj, 0) : 0;
			this.guid = dic.TryGetValue("g", out obj) ? Ixvirex.Utility.ConvertToString(obj, string.Empty) : string.Empty;
			this.itemCode = dic.TryGetValue("ic", out obj) ? Ixvirex.Utility.ConvertToString(obj, string.Empty) : string.Empty;
		}
	}

	public Dictionary<string, object> Serialize()
	{
		var dic = new Dictionary<string, object>();
		dic.Add("p", Float3Converter.CastVector3ToDictionary(position));
		dic.Add("e", effect);
		dic.Add("g", guid);
		dic.Add("ic", itemCode);
		return dic;
	}
}
