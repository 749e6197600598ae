/*
 * A placed mine that, on the server, detonates when an enemy tank enters its trigger or when its
 * fuse runs out. It damages everything in range and broadcasts LandmineExplode through the owner
 * tank. ModelExplode plays the visible explosion and removes the object two seconds later.
 * CreateLandmine builds the object with its visuals, LandmineFire positions and arms it and
 * registers it under a guid, and Serialize/Deserialize carry position, rotation, owner guid and
 * buff JSON. If the owner is no longer in the managed registry, the mine only plays its visual
 * explosion and deals no damage.
 */
using System.Collections.Generic;
using System.Text;
using Ixvirex;
using JsonFx.Json;
using UnityEngine;

public class Landmine : SpAttackObject
{
	/// <summary>
	/// Wire shape of a mine; the one-letter JsonName keys keep each field's key to a single
	/// character in the JSON.
	/// </summary>
	public class LandmineData
	{
		[JsonName("p")]
		public Vector3		position;
		
		[JsonName("r")]
		public Quaternion	rotation;
		
		[JsonName("o")]
		public string		owner;

		[JsonName("b")]
		public string		buffJson;

		/// <summary>
		/// The parameterless constructor lets Deserialize(typeof(LandmineData)) create an instance
		/// before filling its fields.
		/// </summary>
		public LandmineData() {}

        public LandmineData(Vector3 position, Quaternion rotation, string ownerGuid, string buffJson)
        {
			this.position	= position;
			this.rotation	= rotation;
			this.owner		= ownerGuid;
            this.buffJson   = buffJson;
        }

		public override string ToString ()
		{
            return "p=" + position + " r=" + rotation + " owner=\"" + owner + "\", buff=" + buffJson;
		}
	}
	
	// public
	public GameObject	LandmineFireEffect;
	// private
	private bool	isExplode;
	/// <summary>
	/// Seconds of fuse counted on the server only.
	/// </summary>
	private float	mTimer;

	public override ManagedObject.ManagedType ObjectType
	{
		get {
			return ManagedObject.ManagedType.Landmine;
		}
	}

	/// <summary>
	/// Only the server counts the fuse. Once mTimer passes mExplodeTime (30 s from CreateLandmine),
	/// the mine damages targets in radius and tells the owner tank to run LandmineExplode for this
	/// guid.
	/// </summary>
	void Update()
	{
		if (Network.isServer && !isExplode)
		{
			mTimer += Time.deltaTime;
			
			if (mTimer > mExplodeTime)
			{
				// A missing or unregistered owner leaves nobody to credit for damage, so only the
				// visual explosion runs.
				if (this.mOwnerBehaviour == null || ManagedObject.Get(this.mOwnerBehaviour.guid) == null)
				{
					ModelExplode();
					return;
				}
				GetDamageBehavioursInRadius();
				// With no network connections, the message goes straight to the owner tank instead
				// of through its network view.
				if (Network.connections.Length == 0)
				{
					((Tank)mOwnerBehaviour).SendMessage("LandmineExplode", guid);
				}
				else
				{
					((Tank)mOwnerBehaviour).MoveNetworkView.RPC("LandmineExplode", RPCMode.All, guid);
				}
			}
		}
	}

	void Start()
	{
        Init();
	}
	
	void OnTriggerEnter(Collider other) 
	{
		// This owner check runs before the client check, so clients also play ModelExplode for
		// orphaned mines.
		if (this.mOwnerBehaviour == null || ManagedObject.Get(this.mOwnerBehaviour.guid) == null)
		{
			ModelExplode();
			return;
		}
		if (isExplode || Network.isClient)
			return;
		
		Tank tank = Tank.GetTank(other.transform, false);
		// Non-tank colliders and the owner's own tank never set the mine off.
		if (tank == null || tank.guid == mOwnerBehaviour.guid)
			return;
		
		List<DamageBehaviour> lsDmg = GetDamageBehavioursInRadius();
		// The broadcast happens only if at least one enemy in radius was actually damaged;
		// otherwise the mine stays armed.
		if (lsDmg.Count != 0 && mOwnerBehaviour is Tank)
		{
			((Tank)mOwnerBehaviour).MoveNetworkView.RPC("LandmineExplode", RPCMode.All, guid);
		}
	}

    /// <summary>
    /// Keeps the explosion visual hidden until ModelExplode turns it on.
    /// </summary>
    private void Init()
    {
        if (Explosive != null)
        {
            Explosive.SetActive(false);
        }
    }
	
	private void destroy()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Visual-only detonation with no damage. Setting isExplode stops the server fuse and trigger
	/// logic, the bullet visual is swapped for the explosion, and the object is removed 2 seconds
	/// later.
	/// </summary>
	public void ModelExplode()
	{
		SoundEffectManager.Play("Sound/Effect/2pop", this.transform.position);
		isExplode = true;

		if (Bullet != null)
		{
			Bullet.SetActive(false);
		}
		
		if (Explosive != null)
		{
			Explosive.SetActive(true);
		}
		
		// Invoke looks the method up by name, so renaming destroy would silently stop the removal.
		Invoke("destroy", 2.0f);
	}

    /// <summary>
    /// Builds a bare mine with a 30-second fuse and resource-loaded visuals. The GetSPEffect
    /// callbacks then replace Bullet and Explosive with instances parented under the mine, whenever
    /// those callbacks run.
    /// </summary>
    public static Landmine CreateLandmine()
    {
        GameObject lmobj = new GameObject("LandMine");
        Landmine lms = lmobj.AddComponent<Landmine>();
		lms.mExplodeTime = 30;
		lms.Bullet		= Resources.Load("Effect/4000001_Landmine") as GameObject;
		lms.Explosive	= Resources.Load("Effect/4000001_Explosive") as GameObject;		

		CommonTools.GetSPEffect("400001","landmine", delegate(GameObject effect) {
			lms.Bullet = NGUITools.AddChild(lmobj,effect);
		});
		
		CommonTools.GetSPEffect("400001","explosive", delegate(GameObject effect) {
			lms.Explosive = NGUITools.AddChild(lmobj,effect);
		});

        return lms;
    }

    /// <summary>
    /// Arms this same object rather than a copy. It moves the mine to pos, sets damage, range and
    /// an optional buff, tints the first child particle system with the team colour, then registers
    /// the mine under guid with the tank as owner.
    /// </summary>
    public virtual void LandmineFire(string guid, Tank tank, Vector3 pos, Vector3 force, int dmg, float powerRange, string buffJson)
    {
        GameObject newObj = this.gameObject;
        newObj.transform.position = pos;
        SoundEffectManager.Play("Sound/Effect/landmine", newObj.transform.position);
        Landmine newLm = newObj.GetComponent<Landmine>();
        newLm.PowerRange = powerRange;
        newLm.Damage = dmg;
        if (!string.IsNullOrEmpty(buffJson))
        {
            newLm.BuffData = new BuffData(buffJson);
        }
        ParticleSystem ps = newObj.GetComponentInChildren<ParticleSystem>();
        if (ps != null)
        {
            ps.startColor = MainGame.GetTeamLabelColor(tank.TeamID);
        }
        SaveInformation(tank, guid);
    }

    /// <summary>
    /// Owner must already be set, through LandmineFire, because Owner.guid is read here.
    /// </summary>
    public override string Serialize(JsonWriterSettings settings) {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb, settings);
        jw.Write(new LandmineData(transform.position, transform.rotation, Owner.guid, BuffData.GetJson(BuffData)));
        return sb.ToString();
    }
	
	/// <summary>
	/// Only the owner guid is restored into mOwnerGuid; Owner itself stays unset here. A buff is
	/// rebuilt only when the JSON carried a non-empty string, otherwise the existing BuffData is
	/// kept.
	/// </summary>
	public override void Deserialize(string json, JsonReaderSettings settings) {
		JsonReader jr = new JsonReader(json, settings);
		LandmineData ld = jr.Deserialize(typeof(LandmineData)) as LandmineData;
		transform.position = ld.position;
		transform.rotation = ld.rotation;
		mOwnerGuid = ld.owner;
        if (!string.IsNullOrEmpty(ld.buffJson))
        {
            BuffData = new BuffData(ld.buffJson);
        }
	}
}
