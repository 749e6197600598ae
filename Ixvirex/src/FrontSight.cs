/*
 * Draws the local player's aiming reticle and laser sight. Each frame after Initial it casts along
 * the gun barrel and, in periscope mode or over a hittable enemy, eases the UI aim marker toward
 * the projected hit point. It spreads the ring triangles by the gun's hit factors and greys out a
 * share of them according to the reload ratio it receives from the fire component's CoolTime
 * event. The laser is shown only while no emLaserSight flag is set, and the static Apply*Flag
 * helpers set or clear flags on the single Instance.
 */
using DaikonForge;
using System;
using UnityEngine;

public class FrontSight : TankUIBase
{
    /// <summary>
    /// Each value is a separate bit, so several reasons for hiding the laser can be active at once
    /// and cleared independently.
    /// </summary>
    [FlagsAttribute]
    public enum emLaserSight
    {
        None = 0,
        Periscope = 1 << 0,
        Shot      = 1 << 1,
        Buff      = 1 << 2,
        Death     = 1 << 3,
    }

    public dfPanel UIAim;
    public Transform TriangleGroup;
    public bool ShowUIAim = true;
    public float RotateSpeed = 0.75f;
    public float MaxRadius = 30f;
    public float MinRadius = -9.5f;

    private float m_ReloadTimer;
    private bool mApplyBuff;
    private dfGUICamera UICam;
    private Camera Cam;
    private GunRotate mGunRotate;
    private TankFire mFireBehaviour;
    private Transform mCamTs;
    private Transform[] mRotateItem;
    private dfControl[] mTriangles;
    private float mPreciseRadius;
    private dfGUIManager mGuiMgr;
    private Transform mGunTs;
    private emLaserSight mLaserSightFlag;
    private LineRenderer mLaserLine;
    private Ray mRay = new Ray();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static flag helpers do nothing while it is null.
    /// </summary>
    public static FrontSight Instance = null;

    public bool Hitable
    {
        get;
        private set;
    }

    private Tank OwnTank
    {
        get
        {
            return MainGame.RefTank;
        }
    }
    private Transform GunTs
    {
        get
        {
            if (mGunTs == null)
            {
                mGunTs = OwnTank.MainGunTrans;
            }
            return mGunTs;
        }
    }
    private bool NotYetReady
    {
        get
        {
            // mGunRotate is assigned only in Initial, so Update does nothing until Initial has run
            // with a tank present.
            return mGunRotate == null || OwnTank == null || GunTs == null;
        }
    }
    private Vector3 GunPos
    {
        get
        {
            return GunTs.position;
        }
    }
    private Vector3 GunDir
    {
        get
        {
            return GunTs.forward;
        }
    }
    private Ray GunRay
    {
        get
        {
            mRay.origin = GunPos;
            mRay.direction = GunTs.forward;
            return mRay;
        }
    }
    private bool IsDisplayLaser
    {
        get
        {
            // True only when every flag is clear: any active reason hides the laser.
            return mLaserSightFlag.Equals(emLaserSight.None);
        }
    }
    public emLaserSight LaserSightFlag
    {
        get
        {
            return mLaserSightFlag;
        }
        set
        {
            mLaserSightFlag = value;
            ShowLaserSight(IsDisplayLaser);
        }
    }
    private LineRenderer LaserLine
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

    public override void Initial()
    {
        if (OwnTank == null)
        {
            return;
        }

        mGunRotate = OwnTank.GetComponent<GunRotate>();
        mFireBehaviour = OwnTank.GetComponent<TankFire>();
        // Unsubscribed in OnDestroy; enabling here undoes the disable done by Start when no tank
        // existed yet.
        mFireBehaviour.CoolTime += UpdateReloadTimer;
        SetFrontSightRadius();
        enabled = true;
    }

    void Awake()
    {
        Instance = this;

        mRotateItem = new Transform[TriangleGroup.childCount];
        mTriangles = new dfControl[TriangleGroup.childCount];

        float value;
        // Triangles are spaced evenly and start at 90°; with 4 children the spacing is 90° and the
        // rotations are 90, 180, 270 and 360 degrees.
        if (mRotateItem.Length == 0)
        {
            value = 0;
        }
        else
        {
            value = 360f / mRotateItem.Length;
        }
        float angle = value;
        for (int i = 0; i < mRotateItem.Length; i++)
        {
            mRotateItem[i] = TriangleGroup.GetChild(i);
            mRotateItem[i].transform.localRotation = Quaternion.Euler(Vector3.forward * (angle * i + 90));
            mTriangles[i] = mRotateItem[i].GetComponentInChildren<dfControl>();
        }
    }

    void Start()
    {
        mGuiMgr = UIAim.GetManager();
        UIAim.Hide();

        Cam = Camera.main;
        if (Cam == null)
        {
            enabled = false;
            return;
        }
        mCamTs = Cam.transform;

        UICam = GetComponentInChildren<dfGUICamera>();

        if (OwnTank == null)
        {
            enabled = false;
            return;
        }
    }

    void OnDestroy()
    {
        Instance = null;
        if (mFireBehaviour != null)
        {
            mFireBehaviour.CoolTime -= UpdateReloadTimer;
        }
    }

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
        bool applyBuff = GetAimBuffInfo();
        // Acts only when the buff state changes: an active buff sets the Buff flag, which hides
        // the laser, and also hides the aim marker.
        if (mApplyBuff != applyBuff)
        {
            mApplyBuff = applyBuff;
            ApplyBuffFlag(mApplyBuff);
            ShowUIAim = !mApplyBuff;
        }
    }

    bool GetAimBuffInfo()
    {
        if(OwnTank == null || OwnTank.BuffSystem == null)
        {
            return false;
        }

        return OwnTank.BuffSystem.AimDisappear;
    }

    void SetFrontSightRadius()
    {
        // Example: a MoveHit of 2 gives tan(2°) ≈ 0.0349, times 100 is 3.49, times 20 gives about
        // 69.8.
        MaxRadius = Mathf.Tan(OwnTank.MoveHit * Mathf.Deg2Rad) * 100f * (OwnTank.MoveHit * 10);
        MinRadius = Mathf.Tan(OwnTank.StandHit * Mathf.Deg2Rad) * 100f * (OwnTank.StandHit * 10);
    }

    void UpdateReloadTimer(float ratio)
    {
        // Stores the fraction of reload still remaining, which UpdatePrecise compares against each
        // triangle's index.
        m_ReloadTimer = ratio;
    }

    void UpdatePosition()
    {
        Vector3 gunPos = GunTs.position;
        //準心只能以砲口方向來運行 砲口只能照水平面運行
        Vector3 gunDir = GunTs.forward;
        if (!OwnTank.FreeCam)
        {
            gunDir.y = 0f;
        }

        // Skips the cast while the barrel points behind the camera, while the tank is dead or
        // before the game has started.
        if (CanSight(gunDir))
        {
            Vector3 hitPoint = Vector3.zero;
            string hitUUID = string.Empty;
            Vector3 hitNormal = Vector3.zero;
            DamageBehaviour damageBehaviour = RayTools.HitCheck<DamageBehaviour>(gunPos, gunDir, out hitPoint, out hitUUID, out hitNormal, Layers.BulletHitMask);
            if (damageBehaviour != null && damageBehaviour.TeamID != OwnTank.TeamID)
            {
                Hitable = true;
                TankDamage targetTankDamage = damageBehaviour as TankDamage;
                if (targetTankDamage != null)
                {
                    // Tank targets count only when visible and alive; other damageable objects
                    // count as soon as they belong to another team.
                    Hitable = targetTankDamage.TankBehaviour.Visible && targetTankDamage.IsAlive;
                }
            }
            else
            {
                Hitable = false;
            }
            // A zero hit point is treated as no hit: the aim is pushed to the camera's far clip
            // distance along the barrel and marked as not hittable.
            if (hitPoint == Vector3.zero)
            {
                hitPoint = GunTs.position + gunDir * Cam.farClipPlane;
                Hitable = false;
            }

            UIAim.IsVisible = ShowUIAim && (TankCamera.Instance.PeriscopeMode || Hitable);
            if (UIAim.IsVisible)
            {
                Vector3 targetPosition = (Vector3)mGuiMgr.ScreenToGui((Vector2)Cam.WorldToScreenPoint(hitPoint));
                // Averaging with the current position closes half of the remaining gap each frame,
                // so the marker glides to its target instead of jumping.
                UIAim.RelativePosition = (UIAim.RelativePosition + targetPosition) / 2f;
            }
            UpdateLaserLine(hitPoint);
        }
        else
        {
            UIAim.Hide();
            UpdateLaserLine(Vector3.zero);
        }
    }

    bool CanSight(Vector3 gunDir)
    {
        return mCamTs.InverseTransformDirection(gunDir).z > 0 && OwnTank.IsAlive && MainGame.GameStarted;
    }

    void UpdatePrecise()
    {
        // The larger of the two hit factors sets the spread, from MinRadius at 0 to MaxRadius at
        // 1.
        mPreciseRadius = Mathf.Lerp(MinRadius, MaxRadius, Mathf.Max(mGunRotate.HitFactorX, mGunRotate.HitFactorY));

        for (int i = 0; i < mRotateItem.Length; i++)
        {
            mTriangles[i].Position = mTriangles[i].transform.right * mPreciseRadius;

            // Example with 4 triangles and a ratio of 0.5: indices 0 and 1 (0 and 0.25) are grey,
            // indices 2 and 3 (0.5 and 0.75) are red or white, so grey triangles drop away as the
            // reload finishes.
            if ((float)i / mRotateItem.Length >= m_ReloadTimer)
            {
                mTriangles[i].Color = Hitable ? (Color32)Color.red : (Color32)Color.white;
            }
            else
            {
                mTriangles[i].Color = (Color32)Color.gray;
            }
        }
    }

    LineRenderer InstantiateLaser()
    {
        GameObject go = Instantiate(Resources.Load("Effect/SightDirection")) as GameObject;
        LineRenderer lineR = go.GetComponent<LineRenderer>();
        Transform ts = lineR.transform;
        // Parenting at zero offset makes the line follow the gun; the line's first child is
        // switched off, and the object starts active only if no flag is set.
        ts.SetParent(GunTs);
        ts.localPosition = Vector3.zero;
        ts.localRotation = Quaternion.identity;
        ts.localScale = Vector3.one;
        ts.GetChild(0).gameObject.SetActive(false);
        go.SetActive(IsDisplayLaser);
        return lineR;
    }

    void UpdateLaserLine(Vector3 hitPoint)
    {
        // With no hit the line is drawn 100 units long; it always follows the barrel's real
        // forward axis, even when UpdatePosition flattened the aim direction.
        float distance = hitPoint == Vector3.zero ? 100 : Vector3.Distance(GunPos, hitPoint);
        LaserLine.SetPosition(0, GunPos);
        LaserLine.SetPosition(1, GunRay.GetPoint(distance));
    }

    public static void ApplyPeriscopeFlag(bool enable)
    {
        ApplyLaserFlag(emLaserSight.Periscope, enable);
    }

    public static void ApplyShotFlag(bool enable)
    {
        ApplyLaserFlag(emLaserSight.Shot, enable);
    }

    public static void ApplyBuffFlag(bool enable)
    {
        ApplyLaserFlag(emLaserSight.Buff, enable);
    }

    public static void ApplyDeathFlag(bool enable)
    {
        ApplyLaserFlag(emLaserSight.Death, enable);
    }

    static void ApplyLaserFlag(emLaserSight flag, bool enable)
    {
        if (Instance != null)
        {
            Instance.InsApplySightFlag(flag, enable);
        }
    }

    void InsApplySightFlag(emLaserSight flag, bool enable)
    {
        LaserSightFlag = LaserSightFlag.ApplyFlag(flag, enable);
    }

    void ShowLaserSight(bool open)
    {
        if (LaserLine != null)
        {
            LaserLine.gameObject.SetActive(open);
        }
    }
}

public static class LaserSightFlagExtension
{
    /// <summary>
    /// Sets the flag when enable is true, clears it otherwise; the other flags stay.
    /// </summary>
    public static FrontSight.emLaserSight ApplyFlag(this FrontSight.emLaserSight flags, FrontSight.emLaserSight flag, bool enable)
    {
        return enable ? (flags | flag) : (flags & ~flag);
    }
}
