/*
 * Map component placed on the stage object. It registers itself with GameFlowMgr while alive and
 * answers respawn and AI path queries. It does this by delegating to the Stage's Positions,
 * filtered by the current MainGame.InGameMode.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map : MonoBehaviour
{
	public Stage MapStage {get {return mStage;}}
	Stage mStage;
	Transform[] mSpots;

	private const float TANK_RADIUS = 3.0f;
	public bool DrawSpawnArea = false;
	public float SpawnAreaRadius = 4.0f;
	private System.Collections.Generic.Dictionary<int, Transform[]> mSpotDict = 
		new System.Collections.Generic.Dictionary<int, Transform[]>();


    /// <summary>
    /// The Stage must be fetched here, before any respawn or AI path query, because every lookup
    /// below reads mStage.
    /// </summary>
    void Awake()
    {
        mStage = GetComponent<Stage> ();
    }

	void Start ()
	{
		if (GameFlowMgr.Instance != null) {
			GameFlowMgr.Instance.Map = this;
		}
	}

	/// <summary>
	/// Unregisters only if the manager still points at this map, so a newer map that registered in
	/// the meantime is kept.
	/// </summary>
	void OnDestroy()
	{
		if (GameFlowMgr.Instance != null && GameFlowMgr.Instance.Map == this) {
			GameFlowMgr.Instance.Map = null;
		}
	}
	
	/// <summary>
	/// Returns the spot's position and passes its rotation out through r.
	/// </summary>
	public Vector3 GetRespawnPos(int team, int index, out Quaternion r)
	{
		Transform spot = mStage.Positions.GetRespawn(team, index, MainGame.InGameMode);
		r = spot.rotation;
		return spot.position;
	}

	/// <summary>
	/// Same as above, but the spot is chosen from the requester name instead of an index.
	/// </summary>
	public Vector3 GetRespawnPos(string requester, int team, out Quaternion rotation)
	{
		Transform spot = mStage.Positions.GetRespawn2(requester, team, MainGame.InGameMode);
		rotation = spot.rotation;
		return spot.position;
	}

	/// <summary>
	/// A random spawn spot of the team (index -1), without its rotation.
	/// </summary>
	public Vector3 GetSpawnPosition(int team)
	{
		Quaternion rotation;
		return RespawnPoint.GetSpawnPoint(team, -1, out rotation);
	}

	public Vector3 GetAIPath()
	{
		return mStage.Positions.GetAIPath().position;
	}

	public Vector3 GetAIPath(int pathNum)
	{
		return mStage.Positions.GetAIPath(pathNum).position;
	}

	public Vector3 GetNearAIPath(Vector3 ownPos)
	{
		return mStage.Positions.GetNearAIPathPosition (ownPos);
	}

	public bool CanUseAIPath { get { return mStage.Positions.AIPathCheck; } }
	
	/// <summary>
	/// Returns true for any non-terrain collider, which matches the overlayCheck predicate of
	/// MainGame.GetSpawnSpot, where true marks a spot as occupied.
	/// </summary>
	bool CheckOverlay(Collider c)
	{
		return c.gameObject.layer != Layers.Terrain;
	}
}
