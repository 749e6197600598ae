/*
 * Models a team base as a respawn point with hit points. TakeDamage lowers Life, shows smoke below
 * half health, credits the tank that lands the final hit and broadcasts the result. S2C_TakeDamage
 * applies that broadcast on receivers and raises the minimap and HUD warnings. Serialize and
 * Deserialize carry Life, MaxLife and RespawnRadius through a BaseData record. The smoke object is
 * the first BaseDamage animation prefab, and a coroutine started in Start waits for it, so smoke
 * handling does nothing until that prefab arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using System.Text;
using System;

[RequireComponent(typeof(BaseDamage))]
public class Base : RespawnPoint
{
	/// <summary>
	/// Record that Serialize and Deserialize use to carry the base's state; the JsonName keys match
	/// the field names.
	/// </summary>
	public class BaseData
	{
		[JsonName("Life")]
		public int Life = 5000;
		[JsonName("MaxLife")]
		public int MaxLife = 5000;
		[JsonName("RespawnRadius")]
		public float RespawnRadius = 30f;
	}

	public BaseDamage DamageBehaviour;
	public int Life = 5000;
	public int MaxLife = 5000;

	public System.Action<IFire, float> OnAttack;
	public Transform SmokePos;

	/// <summary>
	/// Returned by Radius and changed only by Deserialize.
	/// </summary>
	private float RespawnRadius = 30f;
	public RenderSensor RenderSensorBehaviour;
	private GameObject mSmoke;

	public override float Radius
	{
		get { return RespawnRadius; }
	}

	public override ManagedObject.ManagedType ObjectType
	{
		get { return ManagedObject.ManagedType.Base; }
	}

	public int HP
	{
		get { return Life; }
	}

	public int MaxHp
	{
		get { return MaxLife; }
	}

	/// <summary>
	/// Life is reset to MaxLife here, so any inspector value for Life is overwritten. BaseDamage
	/// gets its back reference before any damage can arrive.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		mHasEnemy = false;
		mRespawnDelay = -1f;
		DamageBehaviour = GetComponent<BaseDamage>();
		DamageBehaviour.BaseBehaviour = this;
		Life = MaxLife;
	}

	protected override void Start()
	{
		base.Start();
		StartCoroutine(WaitLoadEffect());
	}

	public void TakeDamage(int damage, Vector3 firePoint, IFire fireObj, string hitPostion)
	{
		if (Life > 0)
		{
			Life -= damage;
			if (Life <= 0)
			{
				// mSmoke is null until WaitLoadEffect finishes, so it is only hidden once loaded.
				if (mSmoke != null)
					mSmoke.SetActive(false);
				if (fireObj is Tank)
				{
					ScoreMgr.Instance.BaseDestory((Tank)fireObj);
					MainGame.FinishTime = Time.realtimeSinceStartup;
				}
			}

			// Runs on every hit that leaves the base below half health and restarts each particle
			// system from time 0; e.g. Life 2400 of 5000 gives 0.48 and replays the smoke.
			if ((float)Life / MaxLife < 0.5f && mSmoke != null)
			{
				mSmoke.SetActive(true);
				var objs = mSmoke.GetComponentsInChildren<ParticleSystem>();
				foreach (var obj in objs)
				{
					obj.time = 0;
					obj.enableEmission = true;
				}
			}

			if (OnAttack != null)
			{
				OnAttack(fireObj, Mathf.RoundToInt(damage));
			}
		}
		// Sent on every call, including when Life was already zero and nothing changed, so
		// receivers still get the current curLife.
		var sendData = new Dictionary<string, string>();
		sendData.Add("fireGuid", fireObj.guid);
		sendData.Add("curLife", Life.ToString());
		sendData.Add("damage", damage.ToString());
		sendData.Add("hitPostion", hitPostion);
		GameFlowMgr.Instance.SendNetworkMessage(guid, "S2C_TakeDamage", JsonWriter.Serialize(sendData));
	}

	public void S2C_TakeDamage(string jsonStr)
	{
		// Returns early on a server whose scene has a root object named Socket.
		if (Network.isServer && GameObject.Find("/Socket"))
			return;
		MiniMap.Instance.BaseUnderAttact(this);
		// This ratio uses the Life value from before curLife in the message is applied below.
		GameInfoUI.Instance.BaseUnderAttackWarning(mTeamID, (float)Life / MaxLife);
		var obj = (IDictionary)JsonReader.Deserialize(jsonStr);
		Life = int.Parse((string)obj["curLife"]);
		int damage = int.Parse((string)obj["damage"]);
		IFire fire = ManagedObject.Get((string)obj["fireGuid"]) as IFire;
		// The last argument is true only when the firing object is the local reference tank.
		ScreenIconMgr.Instance.HpDamage(this.DamageBehaviour, (int)damage, fire as Tank == MainGame.RefTank);
	}

	public void TurretUnderAttack(DefenseTurret turret)
	{
		GameInfoUI.Instance.BaseUnderAttackWarning(mTeamID, (float)Life / MaxLife);
	}

	public void SetTeamID(int teamID)
	{
		mTeamID = teamID;
	}

	/// <summary>
	/// Builds nested JSON: the BaseData record is written to a string, and that string becomes the
	/// "data" value beside the object's name.
	/// </summary>
	public override string Serialize(JsonWriterSettings settings)
	{
		var sb = new StringBuilder();
		var writer = new JsonWriter(sb, settings);
		var data = new BaseData()
		{
			Life = Life,
			MaxLife = MaxLife,
			RespawnRadius = RespawnRadius
		};

		writer.Write(data);
		var sendData = new Dictionary<string, string>();
		sendData.Add("name", this.gameObject.name);
		sendData.Add("data", sb.ToString());
		return JsonWriter.Serialize(sendData);
	}

	/// <summary>
	/// The json must hold BaseData's keys, as Serialize's inner "data" string does; the values read
	/// replace the current ones.
	/// </summary>
	public override void Deserialize(string json, JsonReaderSettings settings)
	{
		var reader = new JsonReader(json, settings);

		var data = reader.Deserialize<BaseData>();
		Life = data.Life;
		MaxLife = data.MaxLife;
		RespawnRadius = data.RespawnRadius;

	}

	/// <summary>
	/// Polls at each frame end until the prefab slot is filled. It then parents the smoke under
	/// SmokePos at its origin and hides it; mSmoke stays null until then.
	/// </summary>
	IEnumerator WaitLoadEffect()
	{
		while (DamageBehaviour.AnimationPrefabs[0] == null)
		{
			yield return new WaitForEndOfFrame();
		}
		mSmoke = DamageBehaviour.AnimationPrefabs[0];
		mSmoke.transform.parent = SmokePos;
		mSmoke.transform.localPosition = Vector3.zero;

		mSmoke.SetActive(false);
	}
}
