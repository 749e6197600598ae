/*
 * Parses announcements and keeps a read counter for each account. Resolve turns a server JSON
 * array into an AnnounceVO, whose constructor calls GetReadRecord to learn whether the ID was
 * seen. AddReadRecord raises that count, stored in PlayerPrefs as one JSON object keyed by
 * announcement ID.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex;

public class Announce
{
	private const string ANNOUNCE_POSTFIX = "_Announce";
	private const string EMPTY_DATA = "{}";
	
	public static AnnounceVO Resolve(string data)
	{
		var info = new JsonReader(data).Deserialize(typeof(object[])) as object[];
		if (info.Length < 1)
			return null;
		
		return new AnnounceVO(info);
	}
	
	public static void AddReadRecord(AnnounceVO data)
	{
		// The key is the account plus "_Announce"; when the key is absent "{}" comes back, so the
		// first read starts from an empty dictionary.
		var json = PlayerPrefs.GetString(Client.Instance.SessionInfo.Account + ANNOUNCE_POSTFIX, EMPTY_DATA);
		var info = new JsonReader(json).Deserialize(typeof(Dictionary<string,object>)) as Dictionary<string,object>;
		// An absent ID counts as 0 and becomes 1; a stored 2 becomes 3.
		info[data.ID] = Utility.GetIntValue<string,object>(info, data.ID, 0) + 1;
		
		json = JsonWriter.Serialize(info);
		PlayerPrefs.SetString(Client.Instance.SessionInfo.Account + ANNOUNCE_POSTFIX, json);
	}
	
	public static int GetReadRecord(string announceID)
	{
		var json = PlayerPrefs.GetString(Client.Instance.SessionInfo.Account + ANNOUNCE_POSTFIX, EMPTY_DATA);
		
		// Skips parsing when nothing has been stored for this account yet.
		if (json == EMPTY_DATA)
			return 0;
		
		var info = new JsonReader(json).Deserialize(typeof(Dictionary<string,object>)) as Dictionary<string,object>;
		return Utility.GetIntValue<string, object>(info, announceID, 0);
	}
}
