/// <summary>
/// Registers each respawn point in MainGame.RespawnPoints on Start and removes it on OnDestroy.
/// GetSpawnSpot asks MainGame.GetSpawnSpot for a position within Radius of CenterPoint on the
/// terrain mask, using CheckOverlay as the collider test. It then shows a marker cube at that spot
/// for five seconds. CenterPoint starts at the object's own position in Awake and can be moved
/// through CenterTrans. The static GetSpawnPoint overloads hand off to the current map of
/// GameFlowMgr.
/// </summary>
public class RespawnPoint : ManagedObject {
	public UnityEngine.Transform Trans;
	public string RespawnPointName = "Respawn Point";
	/// <summary>
	/// Starts at -1, and nothing in this class changes it.
	/// </summary>
	protected int mTeamID = -1;
	protected bool mHasEnemy;
	protected float mRespawnDelay = 20f;
	protected UnityEngine.Vector3 mCenterPoint = UnityEngine.Vector3.zero;
	protected UnityEngine.Transform mCenterTrans;
	protected UnityEngine.GameObject mRespawnTempCubeGO;

	private UnityEngine.Vector3[] testPosList;

	public int TeamID {
		get{ return mTeamID; }
	}

	public bool HasEnemy {
		get{ return mHasEnemy; }
	}

	public float RespawnDelay {
		get{ return mRespawnDelay; }
	}

	public virtual float Radius{ 
		get{ return 5f; }
	}

	public UnityEngine.Vector3 CenterPoint{ 
		get {
			return mCenterPoint;}
		set{ mCenterPoint = value; }
	}

	public override ManagedType ObjectType {
		get {
			return ManagedType.RespawnPoint;
		}
	}

	public UnityEngine.Transform CenterTrans{ 
		get{ return mCenterTrans;}
		set {
			mCenterTrans = value;
			// The position is copied once, so later moves of this transform are not followed until
			// UpdateRespawnPos runs.
			mCenterPoint = value.position;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		Trans = gameObject.transform;
		mCenterTrans = Trans;
		mCenterPoint = Trans.position;
	}

	protected virtual void Start(){
		MainGame.RespawnPoints.Add (this);
		// Each point makes its own marker cube from the Resources prefab, renames it after itself,
		// and keeps it hidden until GetSpawnSpot shows it.
		mRespawnTempCubeGO = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load ("Prefab/RespawnTempCube")) as UnityEngine.GameObject;
		mRespawnTempCubeGO.name = this.name + "_" + mRespawnTempCubeGO.name;
		mRespawnTempCubeGO.SetActive (false);
	}

	protected void HideTempCube(){
		mRespawnTempCubeGO.SetActive (false);
	}

	public UnityEngine.Vector3 GetSpawnSpot(){
		UnityEngine.Vector3 result;
		result = MainGame.GetSpawnSpot (CenterPoint, this.transform.position, Radius, (int)Layers.TerrainMask, CheckOverlay);
		// This cancels a pending HideTempCube from an earlier call, so the cube stays visible a
		// full five seconds after the latest spot.
		this.CancelInvoke ();
		mRespawnTempCubeGO.SetActive (true);
		mRespawnTempCubeGO.transform.position = result;
		this.Invoke ("HideTempCube", 5f);
		return result;
	}

	protected virtual bool CheckOverlay(UnityEngine.Collider c){
		
		// Returns false for terrain-layer colliders and true for any other layer.
		return !(c.gameObject.layer == Layers.Terrain); 

	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		MainGame.RespawnPoints.Remove (this);
	}

	protected virtual void OnDrawGizmos(){		
		UnityEngine.Color color = MainGame.GetTeamLabelColor (this.TeamID);
		// An alpha of 0.25 keeps the radius sphere see-through in the scene view.
		color.a = 0.25f;
		UnityEngine.Gizmos.color = color;
		UnityEngine.Gizmos.DrawSphere (mCenterPoint, Radius);
		if (testPosList != null && testPosList.Length != 0) {
			int j = testPosList.Length;
			for (int i = 0; i < j; i++) {
				UnityEngine.Gizmos.DrawSphere (testPosList [i], 3f);
			}
		}
	}

	public static UnityEngine.Vector3 GetSpawnPoint(int team, int index, out UnityEngine.Quaternion r){
		return GameFlowMgr.Instance.Map.GetRespawnPos (team, index, out r);
	}

	public static UnityEngine.Vector3 GetSpawnPoint(string requester, int respawnIndex, int teamID, out UnityEngine.Quaternion rotation){
		// respawnIndex is not passed on; the map picks the position from requester and teamID.
		return GameFlowMgr.Instance.Map.GetRespawnPos(requester, teamID, out rotation);
	}

	public static UnityEngine.Vector3 GetOtherBasePos(int teamID){

		UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;

		return pos;
	}

	[UnityEngine.ContextMenu("RespawnTest")]
	protected void RespawnTest(){
		// Takes 100 samples for the gizmo. Each call moves the marker cube and restarts its hide
		// timer, so the cube ends at the last sample.
		testPosList = new UnityEngine.Vector3[100];
		for (int i = 0; i < 100; i++) {
			testPosList[i] = GetSpawnSpot ();
		}
	}

	[UnityEngine.ContextMenu("UpdateRespawnPos")]
	protected void UpdateRespawnPos(){

		// Reads the position again, since the CenterTrans setter copied it only once.
		CenterPoint = CenterTrans.position;

	}
}
