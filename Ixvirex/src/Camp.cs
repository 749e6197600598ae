/*
 * A capture point that is also a respawn point: it tracks tanks inside its trigger sphere, shifts
 * an ownership ratio toward the team standing in it, and awards score to the owner while no enemy
 * is inside. Every peer runs the ratio math in Update, but only the server flips ownership and
 * awards score, sending "UpdateStatus", "Occupied" and "Score" messages through GameFlowMgr.
 * JudgeCreateAI must be called on the server to spawn guards and start the five-second status
 * broadcast. Serialize and Deserialize carry ratio, score timer and team as JSON.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using JsonFx.Json;
using System.Text;
using System.Globalization;

public class Camp : RespawnPoint, ICamp
{
	const float RATIO_PER_SECOND = 0.1f;
	const float TIME_PER_TICK = 5.0f;
	private float mScoreTimer;
	private float mRadius;
	public int GuardTankWhenStart = 3;
	public bool ShowIndicator = true;
	/// <summary>
	/// Capture speed per second in CampOnly mode, indexed by tank count and clamped to the last
	/// entry; e.g. three tanks move the ratio 0.1 per second, and eight or more move it 0.2.
	/// </summary>
	float[] mCampOnlyRatioAdd = new float[]{ 0, 0.05f, 0.06666667f, 0.1f, 0.2f, 0.2f, 0.2f, 0.2f, 0.2f };
	/// <summary>
	/// Strength of mTeamID's hold, kept in 0..1; the camp flips when tanks of another team push it
	/// below zero.
	/// </summary>
	float mRatio = 1;
	public float Ratio { get { return mRatio; } set { mRatio = value; } }
	AudioSource audioSource;

	public float ScoreTimer
	{
		get { return mScoreTimer; }
	}

	public override float Radius
	{
		get { return mRadius; }
	}

	public override ManagedObject.ManagedType ObjectType
	{
		get { return ManagedObject.ManagedType.Camp; }
	}

	protected override void Start()
	{
		base.Start();
		// The capture radius comes from the SphereCollider that also raises the trigger callbacks.
		mRadius = GetComponent<SphereCollider>().radius;
		// The effects must exist before SetEffectColor, which reads all three effect objects.
		SetOccupiedEffect();
		SetEffectColor(MainGame.GetTeamLabelColor(mTeamID));
		ScreenIconMgr.Instance.AddCampIcon(this);
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.clip = Resources.Load("Sound/Effect/cap_camp") as AudioClip;
		audioSource.loop = true;
	}
	public List<Tank> TanksInCamp = new List<Tank>();
	private int mLayerTerrain = Layers.Terrain;
	
	/// <summary>
	/// Server only: spawns GuardTankWhenStart guard enemies for this camp and starts the periodic
	/// status broadcast; on clients it does nothing.
	/// </summary>
	public void JudgeCreateAI()
	{
		if (Network.isServer)
		{
			for (int i = 0; i < GuardTankWhenStart; i++) MonoSingleton<EnemyMgr>.Instance.CreateEnemy(this);
			StartCoroutine(CoUpdateStatus());
		}
	}

	private IEnumerator CoUpdateStatus()
	{
		while (true)
		{
			S2C_UpdateStatus();
			yield return new WaitForSeconds(TIME_PER_TICK);
		}
	}

	private void S2C_UpdateStatus()
	{
		// The payload is "team,ratio" in invariant culture, e.g. "2,0.35", so a comma-decimal
		// locale cannot break the split in UpdateStatus.
		GameFlowMgr.Instance.SendNetworkMessage(guid, "UpdateStatus", mTeamID + "," + mRatio.ToString(CultureInfo.InvariantCulture));
	}

	private void S2C_Occupied()
	{
		GameFlowMgr.Instance.SendNetworkMessage(guid, "Occupied", string.Empty);
	}

	private void UpdateStatus(string status)
	{
		// Overwrites the client's locally simulated team and ratio with the server's values.
		mTeamID = Convert.ToInt32(status.Split(',')[0]);
		mRatio = Convert.ToSingle(status.Split(',')[1], CultureInfo.InvariantCulture);
	}

	private void Occupied()
	{
		// Feedback shows only if the local player's tank is in the camp when the message arrives.
		if (MainGame.RefTank != null)
		{
			if (TanksInCamp.Exists(t => t == MainGame.RefTank))
			{
				BattleMsg.Instance.Occupied();
				SoundEffectManager.Play("Sound/Effect/fin_camp", Vector3.zero);
			}
		}
	}

	void Update()
	{
		mScoreTimer += Time.deltaTime;
		mRespawnDelay -= Time.deltaTime;
		// Drops dead or destroyed tanks before any check below reads their team IDs.
		TanksInCamp.RemoveAll(t => t == null || t.HP <= 0 || t.gameObject == null);
		mHasEnemy = TanksInCamp.Exists(tank => tank.TeamID != mTeamID);
		// 有敵方在, 停止計分
		if (mHasEnemy)
		{
			mScoreTimer = 0;
			// Holds the inherited respawn delay at 20 seconds while any enemy is inside.
			mRespawnDelay = 20;
		}
		// 沒有敵方在, 開始計分
		else if (mScoreTimer > TIME_PER_TICK)
		{
			if (Network.isServer)
			{
				// Only the server awards score; clients reset their own timer in Score.
				mScoreTimer = 0;
				MonoSingleton<ScoreMgr>.Instance.CampAddScore(this);
				GameFlowMgr.Instance.SendNetworkMessage(guid, "Score", mTeamID.ToString());
			}
		}

		// Capture moves only when the camp is uncontested: at least one tank, all of one team.
		// Mixed teams freeze the ratio.
		if (TanksInCamp.Count > 0 && TanksInCamp.TrueForAll(tank => tank.TeamID == TanksInCamp[0].TeamID))
		{
			if (mRatio != 1)
			{
				mOccupied01.SetActive(true);
				if (MainGame.RefTank != null && TanksInCamp.Contains(MainGame.RefTank) && Option.SoundEnable && !audioSource.isPlaying)
					audioSource.Play();
			}
			else
			{
				if (audioSource.isPlaying) audioSource.Stop();
				mOccupied01.SetActive(false);
			}

			// The owner's tanks raise the ratio and any other team lowers it, scaled by count;
			// e.g. two enemy tanks outside CampOnly lower it by 2 × 0.1 = 0.2 per second, so a
			// full camp reaches zero in five seconds.
			if(MainGame.InGameMode != GameMode.CampOnly)
				mRatio += (mTeamID == TanksInCamp[0].TeamID ? 1 : -1) * TanksInCamp.Count * RATIO_PER_SECOND * Time.deltaTime;
			else
				mRatio += (mTeamID == TanksInCamp[0].TeamID ? 1 : -1) * mCampOnlyRatioAdd[Mathf.Clamp(TanksInCamp.Count, 0, mCampOnlyRatioAdd.Length - 1)] * Time.deltaTime;

			// A neutral camp (negative team ID) is handed over at full ratio 1. A camp taken from
			// another team keeps its negative ratio, which the clamp below turns into 0, so the
			// new owner must still fill it.
			if (Network.isServer && mRatio < 0)
			{
				if (mTeamID < 0) mRatio = 1;
				mTeamID = TanksInCamp[0].TeamID;
				// Every tank present at the flip gets the occupy credit and 5 exp.
				foreach (Tank tank in TanksInCamp)
				{
					/////////////////////// EXP BONUS - OCCUPY A CAMP ////////////////////////////
					PlayerReport r;
					if (Judge.Instance.GetPlayerReport(tank.Owner, out r))
					{
						r.OccupyCamp();
						r.AddExp(5);
					}
				}
		
				// SYNC
				S2C_UpdateStatus();
				S2C_Occupied();
				// Spawns a one-shot capture effect in the new team's color, which Deleffect
				// removes after one second.
				GameObject obj = (GameObject)NGUITools.AddChild(this.gameObject, mOccupied00);
				SetEffectColor(obj, MainGame.GetTeamLabelColor(mTeamID));
				StartCoroutine(Deleffect(obj));
			}
			// Clients never flip the team, so their ratio rests at 0 here until the next
			// UpdateStatus arrives.
			mRatio = Mathf.Clamp01(mRatio);
			SetEffectColor(MainGame.GetTeamLabelColor(mTeamID));
		}
		else
		{
			if (audioSource.isPlaying) audioSource.Stop();
			mOccupied01.SetActive(false);
		}
	}

	private IEnumerator Deleffect(GameObject effectTrans)
	{
		yield return new WaitForSeconds(1f);
		Destroy(effectTrans);
	}

	private void Score(string teamID)
	{
		if (Network.isClient)
			mScoreTimer = 0;
	}

	/// <summary>
	/// Each material keeps its own _TintColor alpha and takes only the RGB of the team color.
	/// </summary>
	public void SetEffectColor(Color color)
	{
		MeshRenderer[] mesh = mOccupied03.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < mesh.Length; i++)
		{
			color.a = mesh[i].material.GetColor("_TintColor").a;
			mesh[i].material.SetColor("_TintColor", color);
		}

		mesh = mOccupied02.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < mesh.Length; i++)
		{
			color.a = mesh[i].material.GetColor("_TintColor").a;
			mesh[i].material.SetColor("_TintColor", color);
		}

		mesh = mOccupied01.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < mesh.Length; i++)
		{
			color.a = mesh[i].material.GetColor("_TintColor").a;
			mesh[i].material.SetColor("_TintColor", color);
		}
	}


	private void SetEffectColor(GameObject effectObj, Color color)
	{
		MeshRenderer[] mesh = effectObj.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < mesh.Length; i++)
		{
			color.a = mesh[i].material.GetColor("_TintColor").a;
			mesh[i].material.SetColor("_TintColor", color);
		}
	}

	GameObject mOccupied00;
	GameObject mOccupied01;
	GameObject mOccupied02;
	GameObject mOccupied03;

	void SetOccupiedEffect()
	{
		// The ground ring and the beam stay visible. Occupied_01 is the progress effect that
		// Update toggles, and Occupied_00 is only loaded as a prefab to clone on capture.
		mOccupied03 = (GameObject)NGUITools.AddChild(gameObject, Resources.Load("Effect/Occupied_03") as GameObject);
		mOccupied03.transform.localScale = new Vector3(5f, 0.5f, 5f);

		mOccupied02 = (GameObject)NGUITools.AddChild(gameObject, Resources.Load("Effect/Occupied_02") as GameObject);
		mOccupied02.transform.localScale = new Vector3(1f, 15f, 1f);

		mOccupied01 = (GameObject)NGUITools.AddChild(gameObject, Resources.Load("Effect/Occupied_01") as GameObject);
		mOccupied01.SetActive(false);

		mOccupied00 = Resources.Load("Effect/Occupied_00") as GameObject;
	}

	void OnTriggerEnter(Collider other)
	{
		Tank tank = Tank.GetTank(other.transform, false);
		// Each tank is added once; the capture alert starts only for the local player's tank.
		if (tank != null && !TanksInCamp.Contains(tank))
		{
			TanksInCamp.Add(tank);
			if (tank == MainGame.RefTank)
			{
				BattleAlertManager.Instance.StartCaptureCamp(this, Trans.position);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		Tank tank = Tank.GetTank(other.transform, false);
		if (tank != null && TanksInCamp.Contains(tank))
		{
			TanksInCamp.Remove(tank);
		}

		if (tank == MainGame.RefTank)
		{
			BattleAlertManager.Instance.StopCaptureCamp();
		}
	}

	protected override bool CheckOverlay(Collider c)
	{
		// Excludes the camp's own collider from the inherited overlap check.
		return base.CheckOverlay(c) && c.gameObject != this.gameObject;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}

	#region MacroManage
	public class CampData
	{
		[JsonName("ScoreTimer")]
		public float mScoreTimer;
		[JsonName("TeamID")]
		public int TeamID;
		[JsonName("Ratio")]
		public float mRatio = 1;
		public CampData()
		{ }
	}
	/// <summary>
	/// Writes CampData as a JSON string and nests that string under "data" beside the object name,
	/// so the state is encoded twice.
	/// </summary>
	public override string Serialize(JsonWriterSettings settings)
	{
		var sb = new StringBuilder();
		var writer = new JsonWriter(sb, settings);
		var data = new CampData();
		data.mRatio = mRatio;
		data.mScoreTimer = mScoreTimer;
		data.TeamID = this.TeamID;
		writer.Write(data);

		var campDic = new Dictionary<string, string>();
		campDic.Add("name", this.gameObject.name);
		campDic.Add("data", sb.ToString());
		return JsonWriter.Serialize(campDic);
	}

	public override void Deserialize(string json, JsonReaderSettings settings)
	{
		// Reads json straight as CampData, so it expects the inner string that Serialize stores
		// under "data", not the whole wrapper.
		var reader = new JsonReader(json, settings);
		var data = reader.Deserialize(typeof(CampData)) as CampData;
		mRatio = data.mRatio;
		mScoreTimer = data.mScoreTimer;
		mTeamID = data.TeamID;
	}
	#endregion

	public Vector3 RandomSpotInsideRespawn()
	{
		// Picks a spot inside the camp radius, with only the terrain layer in the mask.
		return MainGame.RandomSpotInsideRadius(CenterPoint, Trans.position, Radius, 1 << mLayerTerrain);
	}

	#region ICamp Members
	int ICamp.TeamID
	{
		get { return TeamID; }
	}
	#endregion
}
