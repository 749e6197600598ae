/*
 * Drives one battle tank on every peer. It holds the player and tank data, exposes part transforms
 * and buffed stats, and keeps HP, kill, death and assist state. Initialize fills the data and
 * queues the model load; later changes arrive as Unity RPCs on MoveNetworkView. On the Judge,
 * which is the network server, TakeDamage and C2S_TankRevival compute the results and broadcast
 * S2C_TakeDamage or S2C_TankRevival to all peers, and each peer applies them the same way. On a
 * death, the attacker runs KilledSomeone, this tank runs KilledBy and, on the server only,
 * KilledByOnServer awards scores and experience.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;
using Ixvirex;

/// <summary>
/// Unity adds any of these behaviours that are missing when this component is added in the editor.
/// </summary>
[RequireComponent(typeof(TankAnimationControl))]
[RequireComponent(typeof(TankMove))]
[RequireComponent(typeof(NetworkView))]
[RequireComponent(typeof(TankSpFire))]
[RequireComponent(typeof(TankReplace))]
[RequireComponent(typeof(TankDamage))]
[RequireComponent(typeof(GunRotate))]
[RequireComponent(typeof(TankFire))]
[RequireComponent(typeof(TankNetwork))]
public class Tank : ManagedObject, IFire
{
	public enum CamFocus
	{
		Null,
		Gun,
		Turret,
		Hull,
		Tracks,

		TotalCount, // Total counts of focus types
	}
	/// <summary>
	/// Indexes the tank's part transforms kept by TankParts. Root has the same value as
	/// TotalPartsCount, and GetPart answers it with Trans instead of asking TankParts.
	/// </summary>
	public enum Part
	{
		Body,
		TurretPivot,
		Turret,
		MainLaunchPoint,
		SubLaunchPoint,
		Track,
		BackWheel,
		FrontWheel,
		Effect,
		Effect_Smoker,
		Effect_Track,
		LaunchPivot,
		TotalPartsCount, // Ensure this always at the end of part types.
		First = Body,
		Last = LaunchPivot,
		Root = TotalPartsCount, //for code purpose, root should always be the last part (No root object was defined, root is the transform on MainTank that has Tank component)
	}

	// Parts
	private PlayerInfo2 mPlayerInfo;
	private TankInfo3 mTankInfo;
	private TankParts mTankParts;
	[SerializeField]
	private Transform mTrans;
	public Transform AimGroup;
	public Rigidbody Rigid;
	public NetworkView MoveNetworkView;

	// Behaviours
	public TankMove MoveBehaviour;
	public TankFire FireBehaviour;
	public GunRotate GunBehaviour;
	public TankSpFire SpFireBehaviour;
	public TankAnimationControl AnimationBehaviour;
	public TankNetwork NetworkBehaviour;
	public TankDamage DamageBehaviour;
	public TankReplace ReplaceBehaviour;
	public BuffSystem BuffSystem;

	public TankEffectMgr TankEffectMgr;

	[NonSerialized]
	public bool FreeCam;

	// States
	private bool mDie = false;
	private bool mIsPlayer;
	private bool mVisible;
	/// <summary>
	/// Transforms under AimGroup, filled by FindAimTarget; the list stays empty until that runs.
	/// </summary>
	private List<Transform> mAimTargets = new List<Transform>();
	private int mFireNum = 0;
	private int mHitNum = 0;
	private int mDieNum = 0;
	private int mDestroyNum = 0;
	#region Different abilities of each role
	private bool mFristCreate = false;
	private int mHp = 0;
	/// <summary>
	/// Kills since this tank last died. KilledSomeone adds one, KilledBy resets it, and
	/// KilledByOnServer turns it into combo experience.
	/// </summary>
	private int mComboCount = 0;
	/// <summary>
	/// Owner of the last tank that damaged this one without killing it; it is cleared 5 seconds
	/// after that hit.
	/// </summary>
	private string mAssist = string.Empty;

	private TankEffectManager mEffectManager;
	#endregion
	#region Ability configuration

	public float CamPeriscopeDistance = 200;
	public float CamVisibilityDistance = 150;
	public float GunRotateMaxV = 10;
	public float GunRotateMinV = -30;
	[NonSerialized]
	public float AimBotAngle = 30;
	private bool mShadowSetting = true;
	#endregion

	#region Multiplayer support
	/// <summary>
	/// View ID of the tank that last killed the local reference tank and carries the revenge
	/// outline; it is unassigned when there is none.
	/// </summary>
	private NetworkViewID mRevengeTarget = NetworkViewID.unassigned;
	#endregion

	#region Events
	/// <summary>
	/// Raised on each peer for a hit, with the attacker (null if its guid is unknown here), the
	/// damage and false.
	/// </summary>
	public event Action<IFire, float, bool> OnAttacked;
	/// <summary>
	/// Both death events are raised around the death handling in S2C_TakeDamage and cleared in
	/// OnDestroy.
	/// </summary>
	public event Action OnBeforeDeath;
	public event Action OnAfterDeath;
	#endregion

	#region Get Somethings
	public Transform GetPart(Part part)
	{
		if (part == Part.TotalPartsCount)
			return Trans;
		return mTankParts.GetPart(part);
	}

	public TankParts TankParts { get { return mTankParts; } set { mTankParts = value; } }
	public TankInfo3 TankInfo { get { return mTankInfo; } }
	public PlayerInfo2 PlayerInfo { get { return mPlayerInfo; } }
	/// <summary>
	/// Today's tank data (TankInfo3, the tank table) carries no tank class, so every tank is Null.
	/// </summary>
	public TankType Type { get { return TankType.Null; } }
	public SubWeaponInfo2[] SubWeapons { get { return mPlayerInfo.SubWeapons; } }

	public string FireName { get { return this.PlayerName; } }
	#region Current Effect
	public int DestroyNum { get { return mDestroyNum; } set { mDestroyNum = value; } }
	public Transform FireMainGunTrans { get { return this.MainGunTrans; } }
	public Transform FireLaunchPointTrans { get { return this.LaunchPointTrans; } }
	public Vector3 FireVector { get { return GunBehaviour.GetFireVector(); } }
	#endregion
	public string Owner { get { return mPlayerInfo.Account; } set { } }
	public string Assist { get { return mAssist; } }
	public Transform MainGunTrans { get { return mTankParts.GetPart(Part.MainLaunchPoint); } }
	public Transform TurretTrans { get { return mTankParts.GetPart(Part.TurretPivot); } }
	public Transform LaunchPointTrans { get { return mTankParts.GetPart(Part.MainLaunchPoint); } }
	public Transform MainShotLaunchPointTrans { get { return mTankParts.GetPart(Part.LaunchPivot); } }
	public Transform SpLaunchPointTrans { get { return mTankParts.GetPart(Part.SubLaunchPoint); } }
	public Transform BodyTrans { get { return mTankParts.GetPart(Part.Body); } }

	/// <summary>
	/// These stats are read through BuffSystem on each access, and their setters discard any
	/// assigned value.
	/// </summary>
	public float GunPower { get { return BuffSystem.Power; } set { } }
	public float MainGunReloadSpeed { get { return BuffSystem.Reload; } set { } }
	public float StandHit { get { return mTankInfo.StandHit; } }
	public float MoveHit { get { return mTankInfo.MoveHit; } }
	public float GunRotateSpeedH { get { return BuffSystem.TurretTurn; } }
	/// <summary>
	/// The vertical gun turn uses the horizontal turret speed.
	/// </summary>
	public float GunRotateSpeedV { get { return GunRotateSpeedH; } }
	public float AimTime { get { return mTankInfo.AimTime; } }
	public float BodyRotateSpeed { get { return BuffSystem.HullTurn; } }
	public float MaxSpeed { get { return BuffSystem.Speed; } }
	public float EnginePower { get { return this.MaxSpeed; } }
	public int MaxHp { get { return BuffSystem.MaxArmor; } }
	public float Power { get { return this.BuffSystem.Power; } }
	public string UserCountry { get { return mPlayerInfo.Country; } }
	public int PlayerLevel { get { return mPlayerInfo.Level; } }
	public int TeamId { get { return mPlayerInfo.Team; } }
	public string TankId { get { return mTankInfo.Id; } }
	public int TeamID { get { return this.TeamId; } }
	/// <summary>
	/// Clamps to the range 0 to MaxHp. With a MaxHp of 500, setting 620 stores 500 and setting -30
	/// stores 0. IsAlive and IsDeath are derived from this value.
	/// </summary>
	public int HP { get { return mHp; } set { if (value < 0) value = 0; else if (value > (this.MaxHp)) value = this.MaxHp; mHp = value; } }
	public bool IsAlive { get { return this.HP > 0; } }
	public bool IsDeath { get { return !this.IsAlive; } }
	public bool IsMine { get; private set; }
	public Transform Trans { get { return mTrans; } set { mTrans = value; } }
	public string LegionName { get { return mPlayerInfo.LegionShortName; } }
	public string Account { get { return mPlayerInfo.Account; } }
	public string TankName { get { return mPlayerInfo.Nickname; } }
	public string PlayerName { get { return mPlayerInfo.Nickname; } }
	public List<Transform> AimTargets { get { return mAimTargets; } }
	public int FireNum { get { return mFireNum; } set { mFireNum = value; } }
	/// <summary>
	/// For the local player's tank, while the battle message manager exists, any positive value is
	/// also shown in the combo hit UI before it is stored.
	/// </summary>
	public int HitNum { get { return mHitNum; } set { if (MonoSingleton<U_BattleMsgManager>.Instance != null && MainGame.IsOwnTank(this) && value > 0) { UGUISingleton<U_ComboHitUI>.Instance.Combo(value); } mHitNum = value; } }
	/// <summary>
	/// The percentage of fires that hit, or 0 when nothing was fired: 3 hits from 4 fires gives 75.
	/// </summary>
	public float HitPercent { get { return mFireNum == 0 ? 0.0f : 100.0f * mHitNum / mFireNum; } }
	public bool IsPlayer { get { return mIsPlayer; } }
	public int DieNum { get { return mDieNum; } }
	/// <summary>
	/// Shows or hides the tank's renderers through TankCamera, but only when the value actually
	/// changes.
	/// </summary>
	public bool Visible { get { return mVisible; } private set { if (mVisible != value) { mVisible = value; TankCamera.RendererVisible(Trans, value); } } }
	#endregion

	public bool SameTeam(Tank tank)
	{
		return tank.TeamId == TeamId;
	}

	#region ManagedObject
	public override ManagedObject.ManagedType ObjectType
	{
		get { return ManagedObject.ManagedType.Tank; }
	}
	#endregion


	/// <summary>
	/// Marks the tank as a player, puts it on the tank layer, caches TankParts from the children
	/// and adds the effect manager that EnableAliveEffect uses.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		gameObject.layer = Layers.Tank;
		mIsPlayer = true;
		mTankParts = GetComponentInChildren<TankParts>();
		mEffectManager = gameObject.AddComponent<TankEffectManager>();
	}

	[ContextMenu("Add Tank")]
	private void Start()
	{
		FireNum = 0;
		// On clients, every tank except the local reference tank has its rotate sensor turned off.
		if (this != MainGame.RefTank && Network.isClient)
		{
			MoveBehaviour.SetRotateSensorEnable(false);
		}

		// mVisible starts false, so the setter fires here, and the next line applies the renderer
		// state once more.
		Visible = true;

		TankCamera.RendererVisible(Trans, Visible);
	}

	/// <summary>
	/// Reuses a TankParts found in the children, or else adds one to the first child, so the tank
	/// needs at least one child transform.
	/// </summary>
	public void FindTankParts()
	{
		if ((mTankParts = GetComponentInChildren<TankParts>()) == null)
		{
			var part = transform.GetChild(0).gameObject;
			mTankParts = part.AddComponent<TankParts>();
		}
	}

	#region New ability configuration
	public bool IsMainTankCanSee { get; set; }
	#endregion

	public string SkinId { get { return mTankInfo.SkinId; } }
	public string DecalId { get { return mTankInfo.DecalId; } }
	public string PaintId { get { return mTankInfo.PaintId; } }

	/// <summary>
	/// Hides this tank's renderers while the periscope is open and shows them again when it closes,
	/// but only while the tank is alive.
	/// </summary>
	public void PeriscopeClickHandler(bool open)
	{
		if (IsAlive)
			this.Visible = !open;
	}

	void CancelCombo()
	{
		mComboCount = 0;
	}
	void CancelAssist()
	{
		mAssist = string.Empty;
	}

	/// <summary>
	/// Returns the bullet holes placed on this tank, drops the camera's reference to it, and clears
	/// the death events so their subscribers are no longer referenced.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (MonoSingleton<GameEffectMgr>.Instance != null)
			MonoSingleton<GameEffectMgr>.Instance.ForceRecycleBulletHoles(Trans);
		if (TankCamera.Instance != null && TankCamera.Instance.MyTank == this)
			TankCamera.Instance.MyTank = null;

		OnBeforeDeath = null;
		OnAfterDeath = null;
	}

	[ContextMenu("Find Aim Targets")]
	public void FindAimTarget()
	{
		if (AimGroup != null)
		{
			mAimTargets = new List<Transform>(AimGroup.transform.GetComponentsInChildren<Transform>());
			mAimTargets.Remove(AimGroup);
		}
	}

	#region Take damage control
	public int TakeDamage(DamageBehaviour.DamageType type, int damage, Vector3 firePoint, IFire fireObj)
	{
		var fireDamage = 0;
		// The Judge takes the damage off a live tank, down to 0 HP, and gives every peer the new HP:
		// S2C_TakeDamage shows the hit and handles a death (on the Judge, KilledByOnServer).
		if (Network.isServer && IsAlive && damage > 0)
		{
			// Damage is capped at the HP left: 120 damage on 80 HP sends 80 with a new HP of 0,
			// which makes every peer run the death path. Clients, dead tanks and zero damage
			// return 0 and send nothing.
			fireDamage = Mathf.Min(damage, HP);
			MoveNetworkView.RPC("S2C_TakeDamage", RPCMode.All, fireDamage, HP - fireDamage, firePoint, fireObj.guid);
		}
		return fireDamage;
	}

	public void TakeRecovery(DamageBehaviour.DamageType type, int recovery, Vector3 firePoint, IFire fireObj)
	{
	}
	#endregion

	#region Take power up
	[System.Diagnostics.Conditional("BUILD_AS_JUDGE")]
	public void ApplyBuff(BuffData buff) { }
	#endregion

	#region Initialize
	/// <summary>
	/// Sets up a newly spawned tank. It stores the data, resets the model through TankReplace and
	/// queues the model load, then sets HP through the clamping setter, zeroes the turret and gun
	/// angles and starts the alive effects. Only the local player's tank also sets the chosen sub
	/// weapon, opens the controls and beginner help, and fills the HP bar.
	/// </summary>
	public void Initialize(PlayerInfo2 player_info, TankInfo3 tank_info, string subweapon, int armor)
	{
		mPlayerInfo = player_info;
		mTankInfo = tank_info;
		ReplaceBehaviour = GetComponent<TankReplace>();
		if (ReplaceBehaviour == null)
			ReplaceBehaviour = this.gameObject.AddComponent<TankReplace>();
		ReplaceBehaviour.TankBehaviour = this;
		ReplaceBehaviour.ReplaceToDefault();

		Socket.LoadingQueue.Enqueue(new TankReplacer.TankLoadParam()
		{
			Replace = ReplaceBehaviour,
			TankInfo = mTankInfo,
		});
		ReplaceBehaviour.AddRequiredComponents();

		HP = armor;

		TurretTrans.localEulerAngles = Vector3.zero;
		MainGunTrans.localEulerAngles = Vector3.zero;

		if (MonoSingleton<PlayerListUI>.Instance != null)
			MonoSingleton<PlayerListUI>.Instance.UpdateNow();

		EnableAliveEffect(true);
		if (this == MainGame.RefTank || Owner == Client.Instance.SessionInfo.Account)
		{
			if (!string.IsNullOrEmpty(subweapon))
			{
				var sub = player_info.GetSubWeapon(subweapon, true);
				SpFireBehaviour.SetSupWeapon(player_info.GetSubWeapon(subweapon, true), true);
				UGUISingleton<U_TankInput>.Instance.OpenAllControlPanel();
				// Accounts of level 3 or lower get the beginner instruction when the tank UI
				// exists; all others get no beginner tip.
				if (Client.Instance.SessionInfo.Level <= 3 && UGUISingleton<U_TankUIManager>.Instance != null)
				{
					BeginnerInstruction.Open();
				}
				else
					UGUISingleton<U_TankInput>.Instance.ShowBeginnerTip(BeginnerInstruction.MissionType.None);
			}
			UpdateHpState();
		}
	}

	/// <summary>
	/// Replaces the profile the tank shows (name, team, level, country) without rebuilding the
	/// tank, for details that arrive after it was made.
	/// </summary>
	public void SetPlayerInfo(PlayerInfo2 player_info)
	{
		mPlayerInfo = player_info;
	}

	/// <summary>
	/// When the own tank is hidden, this hides its renderers again once loading has finished,
	/// because the Visible setter only acts on a change.
	/// </summary>
	public void OnLoadingFinished()
	{
		if (IsMine && !Visible)
			TankCamera.RendererVisible(Trans, false);
	}
	#endregion


	#region RPCs

	[RPC]
	void S2C_TakeDamage(int damage, int currentHP, Vector3 firePoint, string guid)
	{
		// currentHP is the value the server computed; the setter still clamps it to this peer's
		// MaxHp.
		HP = currentHP;
		if (MainGame.IsOwnTank(this))
			UpdateHpState();
		// The attacker is looked up by guid and can be null if it is no longer known on this peer;
		// the own tank reports that case as a game issue.
		var attacker = (IFire)ManagedObject.Get(guid);
		if (MainGame.IsOwnTank(this) && attacker == null)
			IssueUtility.GameIssue(IssueUtility.GameIssueCode.takedamage, new string[] { guid, MainGame.RefTank.PlayerName });

		if (damage >= 0)
		{
			if (MainGame.IsOwnTank(this))
				MonoSingleton<U_UIHitManager>.Instance.Initial(Trans, firePoint);
			UGUISingleton<U_ScreenIconContainer>.Instance.HpDamage(DamageBehaviour, damage, attacker as Tank == MainGame.RefTank);
			if (OnAttacked != null)
				OnAttacked(attacker, damage, false);
		}

		// Death runs in this order: OnBeforeDeath, the own tank's death flag and camera shake, the
		// sound and wreck effect, the attacker's KilledSomeone and kill message, then KilledBy,
		// the server's KilledByOnServer and finally OnAfterDeath. KilledSomeone runs before
		// KilledByOnServer, so the killer's combo count already includes this kill.
		if (IsDeath)
		{
			if (OnBeforeDeath != null)
				OnBeforeDeath();
			if (MainGame.IsOwnTank(this))
			{
				ApplyDeathFlag(true);
				TankCamera.ShakingByDeath();
			}
			SoundMgr.SimplePlaySfx3D("carpop", Trans.position, 0f, 0f);
			DeadEffectVisible(true);
			PlayDieEffect();
			if (attacker != null)
			{
				attacker.KilledSomeone(this, global::DamageBehaviour.DamageType.Bullet);
				UGUISingleton<U_BattleKillMsgManager>.Instance.OnBattleMessage(attacker, this);
			}
			else
				IssueUtility.GameIssue(IssueUtility.GameIssueCode.takedamagedie, new string[] { guid, MainGame.RefTank.PlayerName });
			if (IsPlayer)
				KilledBy(attacker);
			if (Network.isServer)
				KilledByOnServer(attacker);
			if (OnAfterDeath != null)
				OnAfterDeath();
		}
		else if (damage >= 0)
		{
			CancelInvoke("CancelAssist");
			CancelAssist();
			var tank = attacker as Tank;
			if (tank != null && tank.TeamId >= 0)
				mAssist = tank.Owner;
			Invoke("CancelAssist", 5f);
		}
	}

	[RPC]
	void S2C_TakeRecovery(int recovery, int currentHP, Vector3 firePoint, string guid)
	{
		// Recovered HP is capped at MaxHp, and the setter also keeps it at 0 or above.
		HP = currentHP > MaxHp ? MaxHp : currentHP;
		if (MainGame.IsOwnTank(this))
			UpdateHpState();
		var attacker = (IFire)ManagedObject.Get(guid);
		UGUISingleton<U_ScreenIconContainer>.Instance.HpRecovery(DamageBehaviour, recovery, attacker as Tank == MainGame.RefTank);

	}

	/// <summary>
	/// Only the local player's tank changes the front sight's death flag.
	/// </summary>
	private void ApplyDeathFlag(bool enable)
	{
		if (MainGame.IsOwnTank(this))
			FrontSight.ApplyDeathFlag(enable);
	}

	[RPC]
	void C2S_ChangeSubWeapon(byte[] raw, NetworkMessageInfo info)
	{

	}
	[RPC]
	void C2S_PlayerEntersGame(byte[] raw, NetworkMessageInfo info)
	{

	}

	[RPC]
	void S2C_ChangeSubWeapon(byte[] raw, NetworkMessageInfo info)
	{
		var data = new MemoryStream(raw).ToDictionary();
		if (data != null)
		{
			var subId = data.GetStringValue("id", string.Empty);
			if (!string.IsNullOrEmpty(subId))
			{
				SubWeaponInfo2 sub = mPlayerInfo.GetSubWeapon(subId, false);
				if (sub != null)
				{
					SpFireBehaviour.ChangeSubWeapon(sub);
				}
			}
		}
	}

	[RPC]
	void C2S_TankRevival(string account, string subId, int respawnIndex)
	{
		PlayerInfo2 player_info = null;

		if (Judge.Instance.GetPlayerInfo(account, out player_info))
		{
			TankInfo3 tank_info = player_info.TankInfo;
			if (tank_info != null)
			{
				Quaternion tank_rotation;
				Vector3 pos = RespawnPoint.GetSpawnPoint(account, respawnIndex, TeamId, out tank_rotation);
				MoveNetworkView.RPC("S2C_TankRevival", RPCMode.All, 0, pos, tank_rotation, MaxHp, subId, string.Empty, string.Empty, string.Empty);
			}
			else
			{
			}
		}
		else
		{
		}
	}

	[RPC]
	void S2C_TankRevival_V2(Vector3 position, Quaternion rotation, byte[] raw)
	{
		string jsonStr = null;
		try
		{
			jsonStr = Encoding.UTF8.GetString(raw);
		}
		catch (Exception)
		{
		}
		if (string.IsNullOrEmpty(jsonStr))
		{
			return;
		}
		JsonReader reader = new JsonReader(jsonStr);
		Dictionary<string, object> tankData = reader.Deserialize(typeof(Dictionary<string, object>)) as Dictionary<string, object>;
		if (tankData == null)
		{
			return;
		}
		string subId = tankData.GetStringValue("id", string.Empty);
		int subAmount = tankData.GetIntValue("amount", 0);
		S2C_TankRevival(0, position, rotation, MaxHp, subId, string.Empty, string.Empty, string.Empty);
	}

	[RPC]
	void S2C_TankRevival(int tankID, Vector3 pos, Quaternion tankRotation, int maxHP, string subId, string paint, string decal, string skin)
	{
		DamageBehaviour.Invincible(5f);
		ApplyDeathFlag(false);

		if (!string.IsNullOrEmpty(subId))
		{
			SpFireBehaviour.SetSupWeapon(mPlayerInfo.GetSubWeapon(subId, true), true);
		}

		HP = MaxHp;

		Trans.position = pos;
		Trans.rotation = tankRotation;
		TurretTrans.localRotation = Quaternion.identity;

		NetworkBehaviour.ResetTrans();
		DeadEffectVisible(false);

		Visible = true;

		if (this == MainGame.RefTank)
		{

			UGUISingleton<U_TankInput>.Instance.enabled = true;
			UGUISingleton<U_TankInput>.Instance.SwitchUIBtn(true);
			TankCamera.Instance.SetFollow(null, 0);

			NetworkBehaviour.SendingEnabled = true;

			UpdateHpState();

			Rigid.isKinematic = false;
			// Velocity is zeroed as physics is switched back on at the spawn point.
			Rigid.velocity = Vector3.zero;
		}
		else
			NetworkBehaviour.ReceivingEnabled = true;

		if (MonoSingleton<PlayerListUI>.Instance != null)
			MonoSingleton<PlayerListUI>.Instance.UpdateNow();
	}
	#endregion

	/// <summary>
	/// Handles a death locally on each peer. It freezes physics, ends the combo and assist,
	/// recycles bullet holes and parks the tank at y -1000 until S2C_TankRevival moves it back. The
	/// own tank moves the revenge outline to its killer, drops its buffs and turns off its sending
	/// and controls; other tanks stop receiving updates.
	/// </summary>
	public void KilledBy(IFire killer)
	{
		Rigid.isKinematic = true;
		CancelCombo();
		CancelAssist();
		MonoSingleton<GameEffectMgr>.Instance.ForceRecycleBulletHoles(Trans);
		SoundMgr.SimplePlaySfx3D("deadpop", Trans.position, 0f, 0f);
		Trans.position = new Vector3(0, -1000, 0);

		if (this == MainGame.RefTank)
		{
			// If last revenge target disappeared
			//
			Tank last_revenge_target = null;
			// The outline on the earlier revenge target is removed first, if that tank still
			// exists, before the new killer gets it.
			if (mRevengeTarget != NetworkViewID.unassigned)
			{
				var networkView = NetworkView.Find(mRevengeTarget);
				if (networkView != null)
					last_revenge_target = networkView.GetComponent<Tank>();
				if (last_revenge_target != null)
					last_revenge_target.mTankParts.SetOutlineEnabled(false);
			}

			// Revenge
			//
			last_revenge_target = killer as Tank;
			if (last_revenge_target != null)
			{
				last_revenge_target.mTankParts.SetOutlineEnabled(true);
				mRevengeTarget = last_revenge_target.networkView.viewID;
			}
			else
				IssueUtility.GameIssue(IssueUtility.GameIssueCode.battlealertmanager, new string[] { MainGame.RefTank.PlayerName });

			// Remove BUFF
			//
			this.BuffSystem.RemoveAllBuff();

			Visible = true;
			this.NetworkBehaviour.SendingEnabled = false;
			UGUISingleton<U_TankInput>.Instance.SwitchUIBtn(false);
			UGUISingleton<U_TankInput>.Instance.PeriscopeOpen = false;
			UGUISingleton<U_BattleAlertManager>.Instance.KilledMessage(last_revenge_target);
			if (Client.Instance.IsExpMode && UGUISingleton<U_ExpModeUIMgr>.Instance != null)
			{
				UGUISingleton<U_ExpModeUIMgr>.Instance.ClearKillNum();
			}
		}
		else
			NetworkBehaviour.ReceivingEnabled = false;

		mDieNum++;
	}

	/// <summary>
	/// Judge: the killer's team scores the kill by this tank's class (a tank of no class scores as a
	/// light one), and every peer gets the team scores. A killing tank's player gains the mode's
	/// experience for a kill and for its kill streak; the loudspeaker announces the kill to the players. In the bloody
	/// battle the dead tank's team loses one of its reserve, and every peer gets the reserves.
	/// </summary>
	public void KilledByOnServer(IFire firer)
	{
		if (Judge.Instance.InGameMode == GameMode.BloodyBattle)
		{
			TeamReport own = Array.Find(Judge.Instance.GetAllTeamReports(), r => r.Team == TeamId);
			if (own != null)
				own.AddBloodyLife(-1);
			GameFlowMgr.Instance.NetworkFooBehaviour.SyncTeamEnergy();
		}
		TeamReport report = firer == null ? null : Array.Find(Judge.Instance.GetAllTeamReports(), r => r.Team == firer.TeamID);
		if (report == null)
			return;
		report.AddScore(ExpCalculator.GetKillTeamScore(Type == TankType.Null ? TankType.Light : Type));
		RPCManager.Instance.SyncScore();
		Tank killer = firer as Tank;
		if (killer != null)
			Judge.Instance.Loudspeaker.Record(killer, this);
		// The combo count is the killer's number of kills since its last death, including this
		// one.
		PlayerReport player;
		if (killer != null && Judge.Instance.GetPlayerReport(killer.Account, out player))
			player.AddExp(PlayerReport.KILL_ONE_EXP + PlayerReport.GetComboExp(ref PlayerReport.COMBO_EXP, killer.mComboCount));
	}

	/// <summary>
	/// Counts the kill and the combo on the killer on each peer. When the local reference tank
	/// kills its revenge target, the outline and the stored target are cleared.
	/// </summary>
	public void KilledSomeone(Tank deadTank, DamageBehaviour.DamageType type)
	{
		mDestroyNum++;
		mComboCount++;

		if (MonoSingleton<PlayerListUI>.Instance != null)
			MonoSingleton<PlayerListUI>.Instance.UpdateNow();

		if (MainGame.RefTank == this)
		{
			if (deadTank.networkView.viewID == mRevengeTarget)
			{
				deadTank.mTankParts.SetOutlineEnabled(false);
				mRevengeTarget = NetworkViewID.unassigned;
			}
			if (Client.Instance.IsExpMode && UGUISingleton<U_ExpModeUIMgr>.Instance != null)
			{
				UGUISingleton<U_ExpModeUIMgr>.Instance.AddKill();
			}
		}
	}

	/// <summary>
	/// Requests the local account's revival with the respawn index and sub weapon chosen in the
	/// respawn UI. The server handles the request itself, a client sends it to the server, and
	/// without a network nothing happens.
	/// </summary>
	public void Revival()
	{
		var account = Client.Instance.SessionInfo.Account;
		var idx = DfRespawnUI.Instance.RespawnIndex;
		var subId = DfRespawnUI.Instance.SubId;
		if (Network.isServer)
		{
			C2S_TankRevival(account, subId, idx);
		}
		else if (Network.isClient)
		{
			MoveNetworkView.RPC("C2S_TankRevival", RPCMode.Server, account, subId, idx);
		}

	}

	/// <summary>
	/// Walks from t up through its parents and returns the first Tank found, or null once the root
	/// is passed. With findInRootOnly set, only the root object of t is checked.
	/// </summary>
	public static Tank GetTank(Transform t, bool findInRootOnly = false)
	{
		if (findInRootOnly)
			return NGUITools.GetRoot(t.gameObject).GetComponent<Tank>();

		Tank tank = t.GetComponent<Tank>();
		if (tank != null)
			return tank;
		if (t.parent == null)
			return null;
		return GetTank(t.parent);
	}

	/// <summary>
	/// Sets the layer on trans and, recursively, on every descendant; a null transform does
	/// nothing.
	/// </summary>
	private static void SetLayer(Transform trans, int layer)
	{
		if (trans == null)
			return;
		trans.gameObject.layer = layer;
		foreach (Transform child in trans)
		{
			if (child == null)
				continue;
			else
				SetLayer(child, layer);
		}
	}

	/// <summary>
	/// Marks the tank whose weak point the periscope has locked with the outline; false removes it.
	/// </summary>
	public void ShowWeakness(bool show)
	{
		mTankParts.SetOutlineEnabled(show);
	}

	public void SetIsMine()
	{
		IsMine = true;
	}

	/// <summary>
	/// true shows the dead state by switching the alive effects off, and false turns them back on.
	/// </summary>
	public void DeadEffectVisible(bool visible)
	{
		EnableAliveEffect(!visible);
	}

	/// <summary>
	/// Writes HP to the player's HP bar and text; for example, 350 of 500 shows 350/500.
	/// </summary>
	public void UpdateHpState()
	{
		UGUISingleton<U_TankInput>.Instance.HPBar.maxValue = MaxHp;
		UGUISingleton<U_TankInput>.Instance.HPBar.value = HP;
		UGUISingleton<U_TankInput>.Instance.HpText.text = HP + "/" + MaxHp;
	}

	/// <summary>
	/// Tailpipe smoke and the track trail run only while the tank is alive.
	/// </summary>
	private void EnableAliveEffect(bool _enabled)
	{
		EffectManager.EnableTailpipeSmoke(_enabled);
		EffectManager.EnableTrackTrail(_enabled);
	}
	private void EnableTrackTrail(bool _enabled)
	{
		EffectManager.EnableTrackTrail(_enabled);
	}

	#region EFFECT
	public const string EFFECT_DEAD_BODY = "Damaged_2";
	public const string EFFECT_REBORN = "E0028";
	/// <summary>
	/// Places the wreck effect at the tank's position and rotation at the moment of death.
	/// </summary>
	private void PlayDieEffect()
	{
		var eMgr = EffectMaker.Request(EFFECT_DEAD_BODY, string.Empty);
		eMgr.SetFixed(mTrans.position, mTrans.rotation);
		eMgr.PlayEffect();
	}
	#endregion
	public TankEffectManager EffectManager { get { return mEffectManager; } }

	#region IFire

	/// <summary>
	/// Exposes the managed object's guid through IFire; S2C_TakeDamage uses this guid to find
	/// attackers again.
	/// </summary>
	string IFire.guid { get { return this.guid; } }
	#endregion
}
