/*
 * Drives the player's aim reticle and aiming laser each frame. Initial runs once the player's tank
 * exists: it hooks GunRotate and TankFire, subscribes to the reload ratio and derives the reticle
 * radii from the tank's hit values. When ready, Update does three things. DetectAim syncs the buff
 * flag. UpdatePosition raycasts along the gun to set Hitable, place the reticle and stretch the
 * laser. UpdatePrecise spreads the triangles by aim error and colors them by reload progress. The
 * static Apply*Flag methods add or remove reasons in mLaserSightFlag, and the laser shows only
 * while no reason is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;


//2016.4.25 對應的ApplySightFlag 因為被集中管理了 所以應該不好判斷是誰做了什麼指令
//因此瞄準線的hit判定要自己來 不然有可能會發生 某個flag呼叫關閉

//client端處理全局準心

/// <summary>
/// 玩家前導瞄準點與射線追蹤
/// - 前導瞄準點組件
/// <para>旋轉圖片和箭頭的RectTransform距離要一致，直接修改父物件旋轉狀態</para>
/// <para></para>
/// <para>箭頭公式： <br />
/// 若箭頭角度0度時位於旋轉圖片右方<br />
/// 水平距離 = tan(瞄準誤差 * 60進位)* 100 * (瞄準誤差 * 10) * 1 <br />
/// 垂直距離 = 水平距離 * cos(當下旋轉角度 * 1進位)<br />
/// 水平距離 = 垂直距離 * sin(當下旋轉角度 * 1進位)
/// </para>
/// - 射線追蹤
/// <para>水平仰角 左正右負
/// 垂直仰角 上正下負
/// </para>
/// </summary>
public class U_FrontSight : UGUISingleton<U_FrontSight>, I_BattleUIBase
{
    [Flags]
    public enum emLaserSight
    {
        None = 0,       //空 全消失皆可顯示
        Periscope = 1 << 0,    //潛望鏡
        Shot = 1 << 1,    //彈道鏡
        Buff = 1 << 2,    //buff轉換器
        Death = 1 << 3,    //死亡光
    }

    /// <summary>
    /// Reload ratio from TankFire.CoolTime. UpdatePrecise greys each triangle whose index / count
    /// is below it.
    /// </summary>
    private float m_ReloadTimer = 0.0f;
    bool mApplyBuff = false;
    
    /// <summary> 瞄準旋轉速度 </summary>
    public float RotateSpeed = 0.75f;
    /// <summary> 最大瞄準誤差 半徑 公尺 </summary>
    public float MaxRadius = 30;
    /// <summary> 最小瞄準誤差 半徑 公尺 </summary>
    public float MinRadius = -9.5f;
    /// <summary>
    /// True only when the ray hits an enemy DamageBehaviour with a nonzero hit point. If the target
    /// is a tank, it must also be visible and alive.
    /// </summary>
    public bool Hitable { get; private set; }
    /// <summary> 顯示UIAim</summary>
    public bool ShowUIAim = true;
    Camera Cam;
    GunRotate mGunRotate;
    TankFire mFireBehaviour;
    Transform mCamTs;
    RectTransform[] mRotateItem;
    UnityEngine.UI.Image[] mTriangles;
    float mPreciseRadius;
    UnityEngine.UI.CanvasScaler mScaler { get { return uGUITools.GetRootCanvasScaler(RectTrans); } }
    Tank OwnTank { get { return MainGame.RefTank; } }
    Ray mRay = new Ray();
    Transform mGunTs;
    /// <summary>
    /// Fetched from the player's tank on first read and cached after that.
    /// </summary>
    Transform GunTs
    {
        get
        {
            if(mGunTs == null)
            {
                mGunTs = OwnTank.MainGunTrans;     
            }
            return mGunTs;
        }
    }

    /// <summary>
    /// Update skips all work until Initial has set mGunRotate and the player's tank and gun exist.
    /// </summary>
    bool NotYetReady { get { return mGunRotate == null || OwnTank == null || GunTs == null; } }
    Vector3 GunPos
    {
        get { return GunTs.position; }
    }
    Vector3 GunDir
    {
        get { return GunTs.forward; }
    }
    /// <summary>
    /// One Ray instance, refilled on each read.
    /// </summary>
    Ray GunRay
    {
        get
        {
            mRay.origin = GunPos;
            mRay.direction = GunTs.forward;
            return mRay;
        }
    }
    
    private LineRenderer mLaserLine;

    private FrontSight.emLaserSight mLaserSightFlag = FrontSight.emLaserSight.None;

    /// <summary>
    /// True when no flag is set, so any single flag hides the laser.
    /// </summary>
    bool IsDisplayLaser { get { return mLaserSightFlag.Equals(FrontSight.emLaserSight.None); } }

    public FrontSight.emLaserSight LaserSightFlag 
    {
        get { return mLaserSightFlag; }
        // The setter applies visibility at once.
        set 
        { 
            mLaserSightFlag = value;
            ShowLaserSight(IsDisplayLaser); 
        }
    }
    /// <summary>
    /// The first read instantiates the laser under the gun.
    /// </summary>
    LineRenderer LaserLine
    {
        get
        {
            if (mLaserLine == null)
            { 
                mLaserLine = InstantiateLaser(); 
            }
            return mLaserLine;
        }
    }

    #region ArmBehaviourAPI

    /// <summary>
    /// Re-enables the component, because Start disables it when the camera or the player's tank was
    /// missing.
    /// </summary>
    public void Initial()
    {
        if (OwnTank == null)
        {
            return;
        }

        mGunRotate = OwnTank.GetComponent<GunRotate>();
        mFireBehaviour = OwnTank.GetComponent<TankFire>();
        mFireBehaviour.CoolTime += UpdateReloadTimer;
        SetFrontSightRadius();
        enabled = true;
    }
    #endregion

    #region UnityFunction
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        mRotateItem = new RectTransform[RectTrans.childCount];
        mTriangles = new UnityEngine.UI.Image[RectTrans.childCount];
        float angle;
        if (mRotateItem.Length == 0)
        {
            angle = 0;
        }
        else
        {
            // Spreads the children evenly around a circle. Example: 3 children give 120 degrees
            // each, rotated to 90, 210 and 330. With no children, angle stays 0 and the loop is
            // skipped.
            angle = 360.0f / mRotateItem.Length;
        }
        for (int i = 0; i < mRotateItem.Length; i++)
        {
            mRotateItem[i] = RectTrans.GetChild(i) as RectTransform;
            mRotateItem[i].transform.localRotation = Quaternion.Euler(Vector3.forward * (angle * i + 90));
            mTriangles[i] = mRotateItem[i].GetComponentInChildren<UnityEngine.UI.Image>();
        }
    }
    void Start()
    {
        // Starts hidden. Without a main camera or the player's tank, the component is disabled so
        // Update waits for Initial.
        Hide();
        Cam = Camera.main;
        if (Cam == null)
        {
            enabled = false;
            return;
        }
        mCamTs = Cam.transform;
        if (OwnTank == null)
        {
            enabled = false;
            return;
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
        if (mFireBehaviour != null)
        {
            // Unsubscribes so TankFire stops calling into a destroyed reticle.
            mFireBehaviour.CoolTime -= UpdateReloadTimer;
        }
    }
    #endregion

    #region Other Function

    void Update()
    {
        if (NotYetReady)
        {
            return;
        }
        DetectAim();
        UpdatePosition();
        UpdatePrecise();
    }

    void DetectAim()
    {
        bool buff = GetAimBuffInfo();

        // Acts only when the buff state changes. While the buff is active, the laser gets the Buff
        // flag and the reticle is suppressed.
        if (mApplyBuff != buff)
        {
            mApplyBuff = buff;
            FrontSight.ApplyBuffFlag(mApplyBuff);

            ShowUIAim = !mApplyBuff;
        }
    }

    bool GetAimBuffInfo()
    {
        if (OwnTank == null || OwnTank.BuffSystem == null)
        {
            return false;
        }
        return OwnTank.BuffSystem.AimDisappear;
    }

    void SetFrontSightRadius()
    {
        // Multiplies by the degree-to-radian factor for Mathf.Tan. Example: MoveHit 2 gives
        // tan(2°) ≈ 0.0349, times 100 times 20, about 69.8.
        MaxRadius = Mathf.Tan(OwnTank.MoveHit * 0.017453292f) * 100 * (OwnTank.MoveHit * 10);
        MinRadius = Mathf.Tan(OwnTank.StandHit * 0.017453292f) * 100 * (OwnTank.StandHit * 10);
    }

    void UpdateReloadTimer(float ratio)
    {
        m_ReloadTimer = ratio;
    }

    void UpdatePosition()
    {
        //以砲管為準
        Vector3 startPos = GunTs.position;
        Vector3 gunDir = GunTs.forward;

        //2016.08.12 車體晃動時 前導瞄準方向會受影響 進而影響氣泡表現
        //2016.09.12 修改為只有自由視角模式下才需要動態計算preciseDir
        if (!OwnTank.FreeCam)
        {
            // Outside free-camera mode the aim is kept horizontal, so body sway does not tilt the
            // reticle.
            gunDir.y = 0;
        }
        
        //The client UI pos calculation should match with sever
        if (CanSight(gunDir))
        {
            Vector3 hitPoint = Vector3.zero;

            string nameObj = string.Empty;
            Vector3 otherHit = Vector3.zero;

            //檢查射線碰撞
            DamageBehaviour hitObj = RayTools.HitCheck<DamageBehaviour>(startPos, gunDir, out hitPoint, out nameObj, out otherHit, Layers.BulletHitMask);
            // Hits on the player's own team never count as hitable.
            if (hitObj != null && hitObj.TeamID != OwnTank.TeamID)
            {
                Hitable = true;
                //確認目標狀態
                TankDamage targeT = hitObj as TankDamage;
                if (targeT != null)
                {
                    Hitable = targeT.TankBehaviour.Visible && targeT.IsAlive;
                }
            }
            else
            {
                Hitable = false;
            }

            //沒有射線碰撞 就將最大射線長度加入碰撞點資訊
            if (hitPoint == Vector3.zero)
            {
                hitPoint = GunTs.position + gunDir * Cam.farClipPlane;
                Hitable = false;
            }

            //只將三角形顯示與否
            IsVisible = ShowUIAim && (TankCamera.Instance.PeriscopeMode || Hitable);

            //將點投映為UI上的點
            if (IsVisible)
            {
                uGUITools.SetWorldToScreenPos(hitPoint, RectTrans, RectParnet);
            }

            UpdateLaserLine(hitPoint);
        }
        else
        {
            // Reached when the gun points toward the camera, the tank is dead or the game has not
            // started. A zero point gives the laser its fixed 100-unit length.
            Hide();
            UpdateLaserLine(Vector3.zero);
        }
    }

    bool CanSight(Vector3 gunDir)
    {
        //2016.09.19
        //第二動畫(由瞄準鏡入場過渡成常態箭頭)中的控制距離Dot 必須配上 gunDirZ > 0 防止砲台在sniping時 Cam.forward.Dot(GunDir) 可以通過因此提前觸及第二動畫播放條件
        return (mCamTs.InverseTransformDirection(gunDir).z > 0) && (OwnTank.IsAlive && MainGame.GameStarted);
    }

    void UpdatePrecise()
    {
        // Lerp clamps the larger hit factor to 0–1. Example: Min 10, Max 70, factor 0.5 gives 40.
        mPreciseRadius = Mathf.Lerp(MinRadius, MaxRadius, Mathf.Max(mGunRotate.HitFactorX, mGunRotate.HitFactorY));
        for (int i = 0; i < mRotateItem.Length; i++)
        {
            // Pushes each triangle along its own right axis. Because the parents were rotated in
            // Awake, the triangles spread outward evenly.
            mTriangles[i].rectTransform.anchoredPosition3D = mTriangles[i].transform.right * (mPreciseRadius);

            // Example: 4 triangles at ratio 0.5. i = 0 and 1 (0 and 0.25) turn gray; i = 2 and 3
            // (0.5 and 0.75) turn red or white.
            if ((float)i / mRotateItem.Length >= m_ReloadTimer)
            {
                mTriangles[i].color = Hitable ? Color.red : Color.white;
            }
            else
            {
                mTriangles[i].color = Color.gray;
            }
        }
    }

    #region LaserSight

    LineRenderer InstantiateLaser()
    {
        GameObject laserClone = Instantiate(Resources.Load("Effect/SightDirection")) as GameObject;
        LineRenderer laserLine = laserClone.GetComponent<LineRenderer>();
        Transform laserTrans = laserLine.transform;
        // Parented to the gun with an identity local transform, so the line starts at the gun and
        // turns with it.
        laserTrans.SetParent(GunTs);

        laserTrans.localPosition = Vector3.zero;
        laserTrans.localRotation = Quaternion.identity;
        laserTrans.localScale = Vector3.one;

        laserTrans.GetChild(0).gameObject.SetActive(false);

        // Initial visibility follows the flags already set.
        laserClone.SetActive(IsDisplayLaser);

        return laserLine;
    }

    void UpdateLaserLine(Vector3 hitPoint)
    {
        // The end point lies along the gun's real forward from GunRay, not the flattened aim
        // direction; only its distance comes from the hit point.
        float length = hitPoint == Vector3.zero ? 100 : Vector3.Distance(GunPos, hitPoint);

        LaserLine.SetPosition(0, GunPos);
        LaserLine.SetPosition(1, GunRay.GetPoint(length));
    }
    #endregion

    #endregion

    #region static function
    public static void ApplyPeriscopeFlag(bool enable)
    {
        ApplyLaserFlag(FrontSight.emLaserSight.Periscope, enable);
    }

    public static void ApplyShotFlag(bool enable)
    {
        ApplyLaserFlag(FrontSight.emLaserSight.Shot, enable);
    }

    public static void ApplyBuffFlag(bool enable)
    {
        ApplyLaserFlag(FrontSight.emLaserSight.Buff, enable);
    }

    public static void ApplyDeathFlag(bool enable)
    {
        ApplyLaserFlag(FrontSight.emLaserSight.Death, enable);
    }

    private static void ApplyLaserFlag(FrontSight.emLaserSight flag,bool enable)
    {
        // Calls are ignored while no reticle instance exists.
        if (U_FrontSight.Instance != null)
        {
            Instance.InsApplySightFlag(flag,enable);
        }
    }

    private void InsApplySightFlag(FrontSight.emLaserSight flag,bool enable)
    {
        // Assigning through the property refreshes the laser's visibility.
        LaserSightFlag = LaserSightFlag.ApplyFlag(flag,enable);
    }

    private void ShowLaserSight(bool open)
    {
        // Reading LaserLine creates the laser if it does not exist, so any flag change can
        // instantiate it.
        if (LaserLine != null)
            LaserLine.gameObject.SetActive(open);
    }
    #endregion
}
