/*
 * Runs a tank's main-gun reload timer and its networked shot over Unity's legacy networking.
 * Update counts the inherited reload timer up to DefaultReloadTime, and DoFire resets it to zero.
 * A client sends SomeoneFire to the server, while the server calls it directly. The server then
 * broadcasts S2C_SomeoneFire to the other peers for muzzle effect, sound, trail and recoil,
 * applies the main-gun buff to HP, raycasts, and sends Hit or Miss to everyone. Hit and Miss spawn
 * the bullet and raise FireEvent.
 */
using UnityEngine;

public class TankFire : Fire
{
	public event System.Action FireEvent;
	/// <summary>
	/// Passed with the tank id to PlayGunRecoil to select the recoil.
	/// </summary>
	private const string MAIN_GUN = "40000";

	//坦克实体
	public Tank TankBehaviour;
	private U_FrontSight mFrontSight;
	/// <summary>
	/// Real time of the last local shot fired while the crosshair reported Hitable. Miss compares
	/// it with the reload time and clears it after showing the label.
	/// </summary>
	private float mHitTime;
	//发射子弹的速度  单位 ： km/h
	[SerializeField]
	private float m_BulletFly = 1000f;

	/// <summary>
	/// FillComplete from the previous frame, used to detect the moment reloading finishes.
	/// </summary>
	private bool lastFillComplete = true;
	
	//发射物实体
	public override IFire FireObj
	{
		get
		{
			return TankBehaviour;
		}
	}
	//重载时间
	protected override float DefaultReloadTime
	{
		get
		{
			return FireObj.MainGunReloadSpeed;
		}
	}

	protected override void Update()
	{
        // The timer only advances while FillComplete is false. With a 2 s reload, 0.5 s in gives
        // percent 0.25 and ProcessCoolTime(0.75).
        if (!FillComplete)
        {
            if (mNowReloadTime < DefaultReloadTime)
            {
                mNowReloadTime += Time.deltaTime;
                mReloadPercent = mNowReloadTime / DefaultReloadTime;
                ProcessCoolTime(1f - mReloadPercent);
            }
            else
            {
                FillComplete = true;
                ProcessCoolTime(0f);
            }
        }

		// Only the local reference tank tracks the false-to-true edge, so the reload sound plays
		// once per reload and only for the player.
		if(TankBehaviour == MainGame.RefTank)
		{
			if(!lastFillComplete && FillComplete)
			{
				SoundMgr.PlaySfx2D("reloadfin");
			}
			lastFillComplete = FillComplete;
		}
	}

    public override void DoFire()
    {
        TankBehaviour.FireNum++;
        mNowReloadTime = 0f;

        if (MainGame.RefTank == TankBehaviour)
        {
            //准星
            if (mFrontSight == null)
            {
                mFrontSight = UGUISingleton<U_FrontSight>.Instance;
            }
            if (mFrontSight.Hitable)
            {
                mHitTime = Time.realtimeSinceStartup;
            }
        }

        // If the peer is neither client nor server, nothing is sent and no shot resolves.
        if (Network.peerType == NetworkPeerType.Client)
        {
            //远程发射
            TankBehaviour.MoveNetworkView.RPC("SomeoneFire", RPCMode.Server, TankBehaviour.MainShotLaunchPointTrans.position, TankBehaviour.FireVector);
        }
        else if (Network.peerType == NetworkPeerType.Server)
        {
            SomeoneFire(TankBehaviour.MainShotLaunchPointTrans.position, TankBehaviour.FireVector);
        }
    }
	/// <summary>
	/// Builds a visual-only BulletTrail facing shotDir with world up, with no fire or explode
	/// effect and a 3 s lifetime, and hands it to BulletFactory.
	/// </summary>
	private void CreateBulletTrail(Vector3 shotPos, Vector3 shotDir)
	{
		//创建子弹描述数据
		BulletData b = new BulletData();

		b.Guid = "1000";
		//子弹创造发射者
		b.OwnerGuid = FireObj.guid;
		b.TeamId = FireObj.TeamID;

		b.BulletType = emBulletType.BulletTrail;
		//开始位置
		b.ShootPos = shotPos;
		b.Rotation = Quaternion.LookRotation(shotDir, Vector3.up);
		// km/h
		b.MoveSpeed = m_BulletFly;
		b.ModelId = "b1000";
		b.FireEffect = string.Empty;

		b.ExplodeEffect = string.Empty;
		b.LifeTime = 3f;

		BulletFactory.CreateBullet(b);
	}

	#region Multi Player
	[RPC]
	protected void SomeoneFire(Vector3 mainGunPosition, Vector3 fireVector)
	{
		//真正的服务器 -> 广播给其他客户端		服务器调用
		TankBehaviour.MoveNetworkView.RPC("S2C_SomeoneFire", RPCMode.Others, mainGunPosition, fireVector);

		if (TankBehaviour != null)
		{
			Vector3 hitPoint;
			string hitPosition;
			Vector3 normal;

			//Server 端当前buff中TankHP 是已经被减去被击量了 需要先变回去
			//HP + (Hp - HP) == Hp

			int beforebuffHP = TankBehaviour.HP;
			// MainGunAtkHurt is seeded with the current HP and its Value becomes the new HP. For
			// example, HP 100 with Value 90 sends S2C_TakeDamage with 10 and 90.
			TankBehaviour.BuffSystem.MainGunAtkHurt.SetOriginal(TankBehaviour.HP);
			TankBehaviour.HP = (int)TankBehaviour.BuffSystem.MainGunAtkHurt.Value;
			if (beforebuffHP != TankBehaviour.HP)
			{
				TankBehaviour.MoveNetworkView.RPC("S2C_TakeDamage", RPCMode.Others, beforebuffHP - TankBehaviour.HP, TankBehaviour.HP, Vector3.zero, string.Empty);
			}
			
			DamageBehaviour target = RayTools.HitCheck<DamageBehaviour>(mainGunPosition, fireVector, out hitPoint, out hitPosition, out normal, Layers.BulletHitMask);

			//服务器端预计算 当前开枪的hit结果
			if (target != null)
			{
				string buffJson = string.Empty;

				// The hit point is sent in the target's local space so each receiver rebuilds it
				// against its own copy of the target. buffJson is always empty here.
				TankBehaviour.MoveNetworkView.RPC("Hit", RPCMode.All, target.guid, target.Trans.InverseTransformPoint(hitPoint), hitPosition, normal, buffJson);
			}
			else
			{
				TankBehaviour.MoveNetworkView.RPC("Miss", RPCMode.All, hitPoint, normal);
			}
		}
	}

	[RPC]
	private void S2C_SomeoneFire(Vector3 shotPos, Vector3 shotDir)
	{
		// Uses a per-tank clip when one exists, otherwise the shared "t_shoot" clip.
		string clipName = string.Format("fire_{0}", TankBehaviour.TankId);
		if (!SoundMgr.CheckAudioIsExist(clipName))
		{
			clipName = "t_shoot";
		}
		PlayFireEffect();
		SoundMgr.SimplePlaySfx3D(clipName, shotPos);
		CreateBulletTrail(shotPos, shotDir);
		PlayRecoil();
	}

	/// <summary>
	/// Skips the effect silently when the tank or its launch point is missing.
	/// </summary>
	private void PlayFireEffect()
	{
		if(TankBehaviour == null)
			return;

		Transform ts = TankBehaviour.GetPart(Tank.Part.MainLaunchPoint);
		if(ts == null)
			return;

		PlayEffect("f001",ts);
	}

	private void PlayEffect(string id, Transform ts)
	{
		if (string.IsNullOrEmpty(id))
			return;

		EffectMgr em = EffectMaker.Request(id);
		em.SetFollow(ts);
		em.PlayEffect();
	}

	[RPC]
	private void Hit(string guid, Vector3 relativeHitPoint, string hitPosition, Vector3 normal, string buffJson)
	{
		// An unknown guid skips the sound and bullet, but FireEvent is still raised.
		DamageBehaviour target = DamageBehaviour.Find(guid);

		if (target != null)
		{
			SoundMgr.SimplePlaySfx3D("t_hurt", target.Trans.TransformPoint(relativeHitPoint));
			
			//子弹制造
			Bullet b = GenerateBullet();
			//受击世界坐标
			Vector3 worldHitPoint = target.Trans.TransformPoint(relativeHitPoint);
			//子弹击中处理
			b.Hit(target, TankBehaviour, worldHitPoint, hitPosition,normal, buffJson);
		}

		if (FireEvent != null)
		{
			FireEvent();
		}
	}

	[RPC]
	private void Miss(Vector3 hitPoint, Vector3 normal)
	{
		//生成子弹
		Bullet b = GenerateBullet();
		//丢失子弹
		b.Miss(TankBehaviour, hitPoint, normal);
		
		if(FireEvent != null)
			FireEvent();

		if (MainGame.RefTank == TankBehaviour)
		{
			// The label shows only if the last hittable shot was within one reload time. For
			// example, a shot at 10.0 s, a miss at 10.3 s and a 2 s reload give 0.3 < 2, so it
			// shows. Zeroing mHitTime keeps it from repeating.
			if (Time.realtimeSinceStartup - mHitTime < DefaultReloadTime)
			{
				if (UGUISingleton<U_ScreenIconContainer>.Instance != null)
					UGUISingleton<U_ScreenIconContainer>.Instance.AttactLabelShow(hitPoint, "Miss");
				mHitTime = 0f;
			}
		}
	}
	#endregion
	
	#region 后坐力
	//开始甩动
	private void PlayRecoil()
	{
		PlayGunRecoil(TankBehaviour.TankId, MAIN_GUN);
	}
	#endregion
}
