/*
 * Drives a tank by writing its Rigidbody velocity every physics step. Move and MovePress store
 * stick input. FixedUpdate reloads the velocity from the Rigidbody, measures speed from
 * displacement, and calls ApplyInput, which picks single-stick or camera-relative two-stick
 * control, rotates the hull through RotateTank's sensor gating, accelerates with slope scaling,
 * caps speed and brakes. A velocity reversal then damps the velocity for half a second. Update
 * sets the engine and wheel volumes.
 */
using UnityEngine;

public class TankMove : MonoBehaviour
{
    /// <summary>
    /// 所属tankBehavior
    /// </summary>
    public Tank TankBehaviour;

    /// <summary>
    /// 感应组旋转能力
    /// </summary>
    public GroundSensor[] RotateSensorList;

    /// <summary>
    /// 冲撞碰撞体集，减少底盘碰撞体发射的射线量用的，底盘替换成物理模拟碰撞体
    /// </summary>
    public Collider[] ColliderList;

    /// <summary>
    /// Driven by the measured km/h, not by input. It sets the wheel sound volume.
    /// </summary>
    public bool Moving
    {
        get
        {
            return SpeedKM > 0.5f;
        }
    }

    /// <summary>
    /// Set each FixedUpdate: true when moving along forward, or when slower than 1 m/s. It flips
    /// single-stick steering and the uphill probe direction.
    /// </summary>
    public bool MoveDirSign
    {
        get;
        set;
    }

	public GroundSensor GroundSensor
	{
		get
		{
			return mGroundSensor;
		}
	}

	public float DeltaSpeed
	{
		get;
		set;
	}

	#region Private

	/// <summary>
	/// 是否显示辅助调试信息
	/// </summary>
	public bool ShowGizmos = false;
	
	/// <summary>
	/// Height lift for GetTerrainForward's downward ray.
	/// </summary>
	private Vector3 mRayCastOffset = new Vector3(0, 0.1f, 0);

	/// <summary>
	/// Hits all layers until Awake replaces it with the terrain mask.
	/// </summary>
	private LayerMask mLayerTerrain = ~0;

    /// <summary>
    /// 输入的UI位置
    /// </summary>
    private Vector2 mMoveInput = Vector2.zero;
    
    private Vector3 mCurVelocity = Vector3.zero;
    private Vector3 mLastVelocity = Vector3.zero;
    
    /// <summary>
    /// A move direction within this many degrees of world up gets zero drive in AngleToRatio.
    /// </summary>
    private float mUphillMaxAngle = 50f;
    /// <summary>
    /// Applied to horizontal velocity on each step with no stick thrust. After 10 steps, 0.9^10 ≈
    /// 0.35 of the speed remains.
    /// </summary>
    private float mBrakeRatio = 0.9f;
    
    private Vector3 mLastPos = Vector3.zero;
     
    //速度
    public float SpeedKM;
    private float mLastSpeed;
    
    /// <summary>
    /// Degrees of yaw for this step, passed to RotateTank.
    /// </summary>
    private float mRotateDiff = 0;

    /// <summary>
    /// In two-stick mode, true once the pressed branch has run. It switches reverse selection from
    /// the first-press rule to the timed threshold.
    /// </summary>
    private bool mLastPress = false;
    /// <summary>
    /// - 最近一次按下方向的时间
    /// </summary>
    private float mHappyTimer = 0f;

    /// <summary>
    /// Over 2 s of holding, the reverse threshold slides from 135° toward 165° when driving
    /// forward, or toward 15° when reversing. For example, after 1 s forward it is 135 + 30 × 0.5 =
    /// 150.
    /// </summary>
    private float mHappyTimeMax = 2f;
    private float mHappyAngle = 135f;
    private float mHappyAngleInverse = 15f;
    /// <summary>
    /// 标记当前按键转弯的优先级，在 mLastPress == false 时有效。
    /// </summary>
    private bool mHappyDir = true;

    /// <summary>
    /// 摄影机本地的UI方向 
    /// </summary>
    private Vector3 mUItoCenterCam; 
    //以下为UI摇杆方向进行坦克运动的计算中间量
    private Vector3 vTargetToTankXZ, vTargetOnTankXZ;

    /// <summary>
    /// 坦克引擎
    /// </summary>
    private AudioSource audioEngine;
    private AudioSource audioWheel;

    /// <summary>
    /// 手指是否按下UI
    /// </summary>
    private bool mMovePressed;

    //标记是否到边缘地带
    private bool mLeaveFloor;
    /// <summary>
    /// Added to velocity each step while mLeaveFloor is set and the body is awake.
    /// </summary>
    private Vector3 mLeaveFloorGravity = new Vector3(0, -0.392f, 0);
    /// <summary>
    /// Length of the uphill probe ray.
    /// </summary>
    private float mRayLength = 2.9f;
	
    private GroundSensor mGroundSensor;
	private float mCollisionTimer = 0f;

    /// <summary>
    /// Scales EnginePower for both per-step acceleration and the speed cap.
    /// </summary>
    private float mSpeedRatio = 0.6f;

    #endregion

    private bool mForTest = false;
    #region 初始
    private void Awake()
    {
        mLayerTerrain = Layers.TerrainMask;
        SetupGroundSensorList();
    }
    void Start()
    {
        SetupAudio();

        // Fixed drag and mass matter because velocity is written directly each step.
        TankBehaviour.Rigid.drag = 1;
        TankBehaviour.Rigid.angularDrag = 1;
        TankBehaviour.Rigid.mass = 1;
    }

    void Update()
    {
        if(Option.SoundEnable)
        {
            // The wheel volume eases at 1 per second toward 1 when moving and 0.5 when idle. The
            // engine runs at 0.5 plus half the stick magnitude.
            audioWheel.volume = Mathf.MoveTowards(audioWheel.volume, Moving ? 1f : 0.5f, Time.deltaTime);
            audioEngine.volume = 0.5f + mMoveInput.magnitude * 0.5f;
        }
        else
        {
            audioWheel.volume = 0f;
            audioEngine.volume = 0f;
        }
    }
    #endregion

    void FixedUpdate()
    {
		if (MainGame.GameEnded)
			return;

        // Must run first: it reloads mCurVelocity from the Rigidbody so ApplyInput starts from the
        // physics result, including collisions.
        UpdateSpeedInfor();

        ApplyInput();
        
        if (mCurVelocity.sqrMagnitude > 1f)
        {
            MoveDirSign = Vector3.Dot(TankBehaviour.Trans.forward, mCurVelocity) > 0f;
        }
        else
        {
            MoveDirSign = true;
        }
        //碰撞处理
		if(Vector3.Dot(mLastVelocity,mCurVelocity) < -0.1f)
			mCollisionTimer = 0.5f;
        mLastVelocity = mCurVelocity;
		if(mCollisionTimer > 0f)
        {
			mCollisionTimer -= Time.fixedDeltaTime;
			//无输入碰撞回弹输入
			ApplyVelocity( mCurVelocity = mCurVelocity * 0.1f );
		}
    }
    public void SetMeshColliderEnable(bool enable)
    {
        // Null entries are skipped.
        foreach (var col in ColliderList)
        {
            if (col != null)
            {
                col.enabled = enable;
            }
        }
    }

	public void SetGroundSensorEnable(bool enable)
	{
		// Sets both the component's enabled flag and the sensor's own Enable flag.
		mGroundSensor.enabled	= enable;
		mGroundSensor.Enable	= enable;
	}

	public void SetRotateSensorEnable(bool enable)
	{
		foreach(var other in RotateSensorList)
		{
			other.Enable		= enable;
			other.enabled		= enable;
		}
	}
    
    /// <summary>
    /// UI 触摸按下 / 弹出
    /// </summary>
    /// <param name="press"></param>
    public void MovePress(bool press)
    {
        mMovePressed = press;
    }

    /// <summary>
    /// 处理UI发来的 方向 输入
    /// </summary>
    /// <param name="v"></param>
    public void Move(Vector2 v)
    {
        // A true BuffSystem.Control inverts the stick.
        mMoveInput = TankBehaviour.BuffSystem.Control ? -v : v;
    }
    
    //AI 与蓝牙公用部分
    public void ApplyInput(bool isAIMove = false)
    {
        // 朝向
        Vector3 dir = TankBehaviour.Trans.forward;
        // 履带驱动力 力 转换 加速度
        float driveAcce = TankBehaviour.EnginePower / 3.6f * mSpeedRatio;
        //每两帧时间差
        float deltaTime = Time.fixedDeltaTime;
        //两帧时间内的额受力使得速度变化量 
        float delatVelocity = driveAcce * deltaTime;
        
        //加速度矢量比
        float v2g = 1f;
        //摇杆的输出绝对值
        float axisAbs = Mathf.Abs(mMoveInput.y);
        //加速矢量方向
        float forceSign = 1f;
        // true 正在上坡
        bool isUpHill = false;
        //加速度
        Vector3 acc = Vector3.zero;
        if (mMovePressed) TankBehaviour.Rigid.WakeUp();
        
        // 当发生按下 和 没有在 触边的情况下
        if (mMovePressed && !mLeaveFloor)
        {
            // The sign of stick y picks forward or back, and x steers. The steering sign flips
            // when reversing, so turning works like a car.
            if (!Option.SimpleMoveMode && !isAIMove)
            #region 单摇杆模式
            {
                if (mMoveInput.y < 0f)
                {
                    dir = -dir;
                    forceSign = -1f;
                }
                // 借此来变换方向盘方向
                float moveDir = MoveDirSign ? 1 : -1;
                // For example, x 0.5 at BodyRotateSpeed 60 with a 0.02 s step gives 0.6° this
                // step.
                mRotateDiff = mMoveInput.x * TankBehaviour.BodyRotateSpeed * deltaTime * moveDir;

                // 位置补偿量 补偿输入力 垂直于 ray 时 比例值为 0
                v2g = AngleToRatio(ref dir, TankBehaviour.Trans.up);
                // 加速度的矢量
                acc = delatVelocity * v2g * axisAbs * dir;
            }
            #endregion
            else
            #region  两摇杆模式
            {
                if (isAIMove)
                {
                    mUItoCenterCam = new Vector3(mMoveInput.x, 0, mMoveInput.y);
                }
                else
                {
                    mUItoCenterCam = TankCamera.Instance.Trans.TransformDirection(new Vector3(mMoveInput.x, 0, mMoveInput.y));
                }
                //这个变量主要用于UI方向的变量
                vTargetToTankXZ = -Vector3.Project(mUItoCenterCam, TankBehaviour.Trans.up);    //坦克指向坦克UI方向的变量，该变量保持xz平面
                vTargetOnTankXZ = mUItoCenterCam + vTargetToTankXZ;   //在坦克平面的UI坐标 保证y = 0；

                float angle = Vector3.Angle(TankBehaviour.Trans.forward, vTargetOnTankXZ);
                // Turns toward the target, or toward its opposite when it is 90° or more away (for
                // driving in reverse), capped per step. At 120° it turns 60° at most.
                float rotAngle = angle >= 90f ? Mathf.Min(180 - angle, TankBehaviour.BodyRotateSpeed * Time.fixedDeltaTime) : Mathf.Min(angle, TankBehaviour.BodyRotateSpeed * Time.fixedDeltaTime); 
                float rotSign = Mathf.Sign(Vector3.Cross(TankBehaviour.Trans.forward, vTargetOnTankXZ).y);

                if (!mLastPress)
                {
                    // On a first press, drive forward unless the target is more than 135° away.
                    mHappyDir = angle <= mHappyAngle;
                }
                else
                {
                    float percent = 1F;

                    mHappyTimer += Time.deltaTime;
                    percent = Mathf.InverseLerp(0, mHappyTimeMax, mHappyTimer);

                    float curHappyAngle = mHappyAngle;

                    if (mHappyDir) curHappyAngle = mHappyAngle + (180 - mHappyAngle - mHappyAngleInverse) * percent;
                    else curHappyAngle = mHappyAngle - (mHappyAngle - mHappyAngleInverse) * percent;

                    // Beyond the current threshold the tank backs up toward the target, so thrust
                    // and rotation both flip.
                    if (angle > curHappyAngle)
                    {
                        dir = -dir;
                        rotSign = -rotSign;
                        forceSign = -1f;
                    }

                    mHappyDir = angle <= curHappyAngle;
                }
                
                mRotateDiff = rotAngle * rotSign;
                v2g = AngleToRatio(ref dir, TankBehaviour.Trans.up);
                // Full thrust when aligned or opposite, zero at 90°, so the tank turns in place
                // first.
                axisAbs = Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad));
                acc = delatVelocity * v2g * axisAbs * dir;

                mLastPress = mMovePressed;
            } 
            #endregion

            RotateTank(mRotateDiff);
        }
        else
        {
            mHappyTimer = 0;
            mRotateDiff = 0;
        }

        RaycastHit hitInfo;
        Vector3 checkDir = MoveDirSign ? TankBehaviour.Trans.forward : -TankBehaviour.Trans.forward;
        // Any terrain hit within 2.9 along the move direction counts as uphill.
        isUpHill = Physics.Raycast(TankBehaviour.Trans.position + Vector3.up * 0.1f, checkDir, out hitInfo, mRayLength, mLayerTerrain);

        if (mMovePressed)
        {
            Vector3 velocity = mCurVelocity;
            velocity.y = 0f;
            // Over the cap, the full velocity is rescaled to driveAcce × v2g. Below 5 km/h uphill
            // it gets an extra 50%.
            if (velocity.magnitude > driveAcce * v2g && !mLeaveFloor)
            {
                mCurVelocity = mCurVelocity.normalized * driveAcce * v2g;
                // 速度补偿
                if (isUpHill && SpeedKM < 5f)
                {
                    mCurVelocity += mCurVelocity / 2f;
                }
            }
            else
            {
                mCurVelocity += acc;
            }
            // On level ground, accelerating along the current velocity snaps it onto the hull's
            // forward axis, which removes sideways slip.
            if (!mLeaveFloor && Vector3.Dot(acc, mCurVelocity) > 0 && !isUpHill)
            {
                mCurVelocity = TankBehaviour.Trans.forward * mCurVelocity.magnitude * forceSign;
            }
        }

        // axisAbs comes from the stored stick y or the cosine term, so braking follows that value
        // rather than mMovePressed.
        if (Mathf.Abs(axisAbs) < 0.01f)
        {
            mCurVelocity.x *= mBrakeRatio;
            mCurVelocity.z *= mBrakeRatio;
        }

        if (mLeaveFloor)
        {
            if (TankBehaviour.Rigid.IsSleeping() == false)
            {
                mCurVelocity += mLeaveFloorGravity;
            }
        }

        ApplyVelocity(mCurVelocity);
    }

    /// <summary>
    /// 角度转换成比例值
    /// </summary>
    /// <param name="moveDir"></param>
    /// <returns></returns>
    private float AngleToRatio(ref Vector3 moveDir, Vector3 up)
    {
        float upAngle = Vector3.Angle(moveDir, Vector3.up);

        // 功率补偿
        float powerComp = 1f;
        
        //翻车情况下 0功率
        if (Vector3.Dot(up, Vector3.up) < 0)
            return 0f;
        if (upAngle < 90)
        {
            powerComp = Mathf.InverseLerp(mUphillMaxAngle, 90, upAngle);
        }
        return powerComp;
    }

    private void RotateTank(float force)
    {
        // Sensors 2 and 0 gate negative and positive turns, and sensors 3 and 1 gate the opposite
        // signs, so the list needs at least four entries.
        if (RotateSensorList[2].HasTouch == false)
        {
            if (RotateSensorList[0].HasTouch && force < 0)
                return;
        }
        else if (force > 0 && !RotateSensorList[0].HasTouch)
        {
            return;
        }

        if (RotateSensorList[3].HasTouch == false)
        {
            if (RotateSensorList[1].HasTouch && force > 0)
                return;
        }
        else if (force < 0 && !RotateSensorList[1].HasTouch)
        {
            return;
        }
        TankBehaviour.Trans.Rotate(Vector3.up, force, Space.Self);
    }

    #region 感应组建立
    /// <summary>
    /// 生成地面检测组
    /// </summary>
    private void SetupGroundSensorList()
    {
        // The ground sensor is added at runtime and sweeps only the terrain layer.
        mGroundSensor = gameObject.AddComponent<GroundSensor>();
        mGroundSensor.SweepLayer = Layers.Terrain;
    }

    #endregion

    #region 音频建立

    private void SetupAudio()
    {
        audioEngine = gameObject.AddComponent<AudioSource>();
        audioEngine.clip = Resources.Load("Sound/Effect/standby", typeof(AudioClip)) as AudioClip;
        audioEngine.loop = true;
        audioEngine.volume = Option.SoundEnable ? 1f : 0f;
        audioEngine.Play();

        audioWheel = gameObject.AddComponent<AudioSource>();
        audioWheel.clip = Resources.Load("Sound/Effect/roll", typeof(AudioClip)) as AudioClip;
        audioWheel.loop = true;
        audioWheel.volume = Option.SoundEnable ? 1f : 0f;
        audioWheel.Play();
    }
    #endregion

    #region 接口

    void AddForce(Vector3 force)
    {
        if (TankBehaviour != null && !TankBehaviour.Rigid.isKinematic)
        {
            TankBehaviour.Rigid.AddForce(force, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Writes velocity directly, skipping kinematic bodies, which own their own motion.
    /// </summary>
    void ApplyVelocity(Vector3 velocity)
    {
        if (TankBehaviour != null && !TankBehaviour.Rigid.isKinematic)
        {
            TankBehaviour.Rigid.velocity = velocity;
        }
    }

    #endregion

    private void UpdateSpeedInfor()
    {
        /*这里不计算速度 交给 Rigidbody 自行计算的速度*/
        mCurVelocity = TankBehaviour.Rigid.velocity;

        /*这里的速度计算方式为坦克移动距离除以每个tick的时间求出真实的速度*/
        Vector3 mCurPos = TankBehaviour.Trans.position;
        float dis = (mCurPos - mLastPos).magnitude;
        // Inside FixedUpdate, Time.deltaTime equals the fixed step. For example, 0.2 m in 0.02 s
        // is 10 m/s, or 36 km/h.
        SpeedKM = dis / Time.deltaTime * 3.6f;
        mLastSpeed = SpeedKM;
        mLastPos = TankBehaviour.Trans.position;
    }

    private void GetTerrainForward(out Vector3 forward)
    {
        RaycastHit hit = new RaycastHit();
        forward = TankBehaviour.Trans.forward;
        float moveDir = MoveDirSign ? 1 : -1;
        // The sample point moves back against the motion by up to 0.7 as SpeedKM nears
        // EnginePower. The cross product of the ground normal and -right gives a slope-aligned
        // forward.
        float offsetedLen = Mathf.InverseLerp(0, TankBehaviour.EnginePower, SpeedKM) * 0.7f;
        if (Physics.Raycast(TankBehaviour.Trans.position + mRayCastOffset - forward * moveDir * offsetedLen, Vector3.down, out hit, 10f))
        {
            Vector3 terrainNormal = hit.normal;
            forward = Vector3.Cross(terrainNormal, -TankBehaviour.Trans.right);
        }
        Debug.DrawRay(TankBehaviour.Trans.position + mRayCastOffset - forward * moveDir * offsetedLen, forward * 10);
    }
}
