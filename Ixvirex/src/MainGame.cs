/*
 * Holds battle-wide static state shared across the game: own team and tank, mode flags, player
 * display names and recoil lookups. It also has helpers for team colors and for picking spawn
 * positions. ClearData resets the per-battle collections and the team and tank references, but
 * leaves the other flags and counters as they are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MainGame
{
	public static int TeamID = -1;
	public static Tank RefTank;
	public static bool GameStarted = false;
	public static bool GameEnded = false;
	public static int FinishScore = 300;
	public static List<RespawnPoint> RespawnPoints = new List<RespawnPoint>();

	public static bool HasBase = false;
	public static bool HasCamp = false;
	public static GameMode InGameMode = GameMode.Destroy;
	public static int AdFullHandle;
	public static bool IsNotJudgeReconnect = false;
	public static bool IsDisconnect = false;
	public static bool IsVictory = false;
	public static bool IsHaveMissionAccomplish = false;
	public static bool IsNewbie = false;
	public static ushort GamesCount = 0;

	public static string JudgeVersion;
	public static NetworkViewID NetworkID;

	public static Dictionary<string, string> PlayersNames;
	public static Dictionary<string, FireRecoilSetElement> RecoilSetDict;

	public static float FinishTime;
	public static float CloseTime;

	public static bool ShowEnemyIndicator = false;
	// Friend ids already invited from this battle's result screen.
	public static List<string> InviteFriends = new List<string>();

	/// <summary>
	/// Returns the display name stored for an account, or the account string itself when none is
	/// stored. The dictionary is created here if it is still null.
	/// </summary>
	public static string GetName(string account)
	{
		if (PlayersNames == null) PlayersNames = new Dictionary<string, string>();
		
		string result;
        if (PlayersNames.ContainsKey(account))
			result = PlayersNames[account];
        else
            result = account;
        return result;
	}

	public static bool IsOwnTank(Tank tank)
	{
		return RefTank == tank;
	}

	/// <summary>
	/// Your own team gets one fixed color, team -1 a second, and any other team red. The label
	/// variant below differs only in using white for team -1.
	/// </summary>
	public static Color GetTeamIconColor(int teamID)
	{
		if (teamID == TeamID)
        	return new Color(0.00f, 0.8235294f, 1.00f);
        else if (teamID == -1)
        	return new Color(0.61960787f, 0.90588236f, 0.00f);
        else 
        	return Color.red;
	}

	public static Color GetTeamLabelColor(int teamID)
	{
		if (teamID == TeamID)
        	return new Color(0.00f, 0.8235294f, 1.00f);
        else if (teamID == -1)
        	return Color.white;
        else 
        	return Color.red;
	}

	/// <summary>
	/// Puts fresh empty collections in place rather than clearing the old ones. RecoilSetDict is
	/// created here, so TryGetRecoilValue depends on this having run first.
	/// </summary>
	public static void ClearData()
	{
		TeamID = -1;
		RefTank = null;

		RespawnPoints = new List<RespawnPoint>();
		PlayersNames = new Dictionary<string, string>();
        RecoilSetDict = new Dictionary<string, FireRecoilSetElement>();
		ShowEnemyIndicator = false;
		InviteFriends = new List<string>();
	}

	/// <summary>
	/// True if the two values share any bit. When flag combines several modes, one match is enough.
	/// </summary>
	public static bool HasFlag(this GameMode mode, GameMode flag)
	{
		return (mode & flag) != 0;
	}

	/// <summary>
	/// Draws up to 100 ground spots and returns the first one with no collider inside a 6 unit
	/// sphere for which overlayCheck returns true. Each spot is lifted 1 unit. If all 100 tries
	/// fail, the last spot drawn is returned anyway.
	/// </summary>
	public static Vector3 GetSpawnSpot(Vector3 center, Vector3 fallbackPosition, float radius, int layerMask, Predicate<Collider> overlayCheck)
	{
		var spawnPosition = RandomSpotInsideRadius(center, fallbackPosition, radius, layerMask) + Vector3.up * 1f;
		var isSpawnSpotOK = false;

		for (var i = 0; i < 100; ++i)
		{
			Collider[] colliders = Physics.OverlapSphere(spawnPosition, 6.0f);
			var willBeOverlaid = Array.Exists(colliders, overlayCheck);

			if (willBeOverlaid)
			{
				spawnPosition = RandomSpotInsideRadius (center, fallbackPosition, radius, layerMask) + Vector3.up * 1f;

			}
			else
			{
				isSpawnSpotOK = true;
				break;
			}
		}

		return spawnPosition;
	}

	/// <summary>
	/// Picks a random point in a disc of the given radius on the XZ plane around center. It casts
	/// down from 50 units above for up to 100 units. With center.y = 0, only ground between y = 50
	/// and y = -50 is found; otherwise fallbackPosition is returned.
	/// </summary>
	public static Vector3 RandomSpotInsideRadius(Vector3 center, Vector3 fallbackPosition, float radius, int layerMask)
	{
		var randDirection = UnityEngine.Random.insideUnitCircle;
		var randPosition = center + new Vector3(randDirection.x, 0, randDirection.y) * radius + Vector3.up * 50f;
		RaycastHit hit;

		if (Physics.Raycast(randPosition, Vector3.down, out hit, 100.0f, layerMask))
		{
			return hit.point;
		}
		else
			return fallbackPosition;
	}

	/// <summary>
	/// The key is "tankId_weaponId", for example "t1_w2". A cached set is returned first. Otherwise
	/// the key is looked up to get a set name, the set is resolved, and the result is cached.
	/// Misses are not cached, so they repeat the downloader lookups on every call.
	/// </summary>
	public static bool TryGetRecoilValue (string tankId, string weaponId, out FireRecoilSetElement info)
    {
        string key = string.Format("{0}_{1}", tankId, weaponId);
        if (RecoilSetDict.TryGetValue(key, out info)) return true;

        FireRecoilElement recoilElement;
        if (GameDataDownloader.FireRecoilData.TryGetValue(key, out recoilElement))
        {
            if (GameDataDownloader.FireRecoilSetData.TryGetValue(recoilElement.Set, out info))
            {
                RecoilSetDict[key] = info;
                return true;
            }
        }

        info = null;
        return false;
    }
}
