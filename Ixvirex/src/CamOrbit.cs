/*
 * Base orbit camera for a target Transform supplied by a subclass. Subclasses feed drag deltas
 * into mDelta and pinch input into SetFov. Each frame, Update fades in the screen overlay and
 * counts idle time, and LateUpdate turns the deltas into yaw and pitch, places the camera at a
 * smoothed distance from the target, and eases the field of view. Drag deltas decay each frame.
 * After three seconds without ResetIdleTime, a small constant yaw takes over. Initialize must run
 * first, because every update returns early until mIsInitial is set.
 */
using UnityEngine;

public abstract class CamOrbit : MonoBehaviour, ICamBase
{
    /// <summary> 旋轉速度 H </summary>
    private const float SPEED_H = 1.5f;
    /// <summary> 旋轉速度 V </summary>
    private const float SPEED_V = 1.5f;
    /// <summary> 垂直旋轉最大角度 </summary>
    private const float MAX_ANGLE_V = 45f;
    /// <summary> 垂直旋轉最小角度 </summary>
    private const float MIN_ANGLE_V = 10f;
    /// <summary> 定格旋轉衰減時間 </summary>
    private const float DELTA_ATTEN_H = 0.8f;
    /// <summary> 垂直定格旋轉衰減時間 </summary>
    private const float DELTA_ATTEN_V = 0.5f;
    /// <summary> 最大增量 X  </summary>
    protected const float DELTA_MAX_X = 15f;
    /// <summary> 最大增量 Y </summary>
    protected const float DELTA_MAX_Y = 15f;
    /// <summary> 最小靈敏度 H </summary>
    protected const float SENSITIVE_MIN_H = 1f;
    /// <summary> 最小靈敏度 V </summary>
    protected const float SENSITIVE_MIN_V = 1f;
    /// <summary> 相機最大拉遠 </summary>
    private const float DISTANCE_MAX = 10f;
    /// <summary> 焦距平滑時間 </summary>
    private const float DIS_SMOOTH_TIME = 0.2f;
    /// <summary> 發呆時間 </summary>
    private const float IDLE_TIME_MAX = 3f;

    /// <summary> 焦距上限 </summary>
    private const float FOV_MAX = 100f;
    /// <summary> 焦距下限 </summary>
    private const float FOV_MIN = 10f;
    /// <summary> 回震上限 </summary>
    private const float BOUNCY = 15f;
    /// <summary> 正常化速率 </summary>
    private const float INTENSITY_SPEED = 0.8f;

    [SerializeField] private Camera m_Camera;
    /// <summary>
    /// Static, so yaw and pitch are shared by every CamOrbit instance and survive between them;
    /// OnDestroy zeroes both so that the next AxisInit takes its angles from the camera again.
    /// </summary>
    private static float mSpeedAxisX;
    private static float mSpeedAxisY = 0;
    private float mCurrDis;
    protected Vector2 mDelta = Vector2.zero;

    protected bool mIsInitial;
    protected bool mTouching;
    protected bool mIsResizing;
    private float mIdleTime;
    private float mFov = 60;
    private float mIdleSpeed = 0.1f;
    private float mFovDefault = 70;
    private float mFovBouncy = 0;
    private ScreenOverlay mScreenOverlay;

    private Transform CameraTs { get { return m_Camera.transform; } }
    private Vector3 CameraPos { get { return CameraTs.position; } }
    private Vector3 TargetPoint { get { return TargetTs.position + Vector3.up; } }

    protected abstract Transform TargetTs { get; }

    /// <summary>
    /// While touching, both axes decay with half of DELTA_ATTEN_H, 0.4 per frame, instead of 0.8
    /// and 0.5.
    /// </summary>
    private float DeltaAttenH { get { return mTouching ? (DELTA_ATTEN_H / 2) : DELTA_ATTEN_H; } }
    private float DeltaAttenV { get { return mTouching ? (DELTA_ATTEN_H / 2) : DELTA_ATTEN_V; } }
    private bool IsIdleRound { get { return mIdleTime >= IDLE_TIME_MAX; } }

    /// <summary>
    /// Usable field-of-view range is 25 to 85; BOUNCY lets the view overshoot these bounds by up to
    /// 15.
    /// </summary>
    private float FovMax { get { return (FOV_MAX - 15f); } }
    private float FovMin { get { return (FOV_MIN + 15f); } }
    private float FovBouncy { get { return mFovBouncy; } }
    private float Intensity 
    { 
        get { return mScreenOverlay.intensity; }
        set { mScreenOverlay.intensity = value; }
    }

    public bool IsInitialized { get { return mIsInitial; } }

    // Update is called once per frame
    protected virtual void Update () 
    {
        if (!mIsInitial) { return; }
        IntensityUpdate();
        IdleUpdate();       
    }

    private void LateUpdate()
    {
        if (!mIsInitial) { return; }

        // Runs in LateUpdate so the camera is placed after the target has moved this frame.
        OrbitUpdate();
        FovUpdate();
    }

    protected virtual void OnDestroy()
    {
        mSpeedAxisY = mSpeedAxisX = 0;
    }

    public void Initialize(Camera cam)
    {
        m_Camera = cam;
        mScreenOverlay = m_Camera.GetComponent<ScreenOverlay>();
        mFovDefault = cam.fieldOfView;

        CameraTs.LookAt(TargetPoint);
        AxisInit();

        mIsInitial = true;
    }

    /// <summary> 初始化軸角度 </summary>
    private void AxisInit()
    {
        // A non-zero yaw counts as already seeded, so a second orbit camera continues from the
        // shared angles instead of its own pose.
        if (mSpeedAxisY != 0) { return; }

        Vector3 angle = CameraTs.eulerAngles;
        mSpeedAxisY = angle.y;
        mSpeedAxisX = ClampAngle(angle.x, MIN_ANGLE_V, MAX_ANGLE_V);
    }

    public void SetEnable()
    {
        ResetIdleTime();
        Intensity = 0;
        mDelta = Vector2.zero;
        enabled = true;
    }

    public void SetDisable()
    {
        enabled = false;
        mFov = mFovDefault;
        mFovBouncy = 0f;
    }

    #region Transform

    /// <summary> 相機繞著模型轉動 </summary>
    private void OrbitUpdate()
    {
        // Decay is skipped while idle so that IdleUpdate's constant delta keeps turning the
        // camera; otherwise a drag of 2 becomes 1.6, then 1.28, and so on, until it is no more
        // than 0.3 and drops to 0.
        if (!IsIdleRound)
        {
            mDelta.x = Attenuation(mDelta.x, DeltaAttenH);
            mDelta.y = Attenuation(mDelta.y, DeltaAttenV);
        }

        // Horizontal drag turns yaw and vertical drag lowers pitch, each 1.5 degrees per unit of
        // delta, with pitch held between 10 and 45.
        mSpeedAxisY += mDelta.x * SPEED_H;
        mSpeedAxisX -= mDelta.y * SPEED_V;
        mSpeedAxisX = ClampAngle(mSpeedAxisX, MIN_ANGLE_V, MAX_ANGLE_V);
        // The distance eases from its current value toward 10 over about 0.2 seconds, with the
        // velocity starting at zero on every call.
        mCurrDis = SmoothDamp(Vector3.Distance(CameraPos, TargetPoint), DISTANCE_MAX, DIS_SMOOTH_TIME);

        Quaternion rotation = Quaternion.Euler(mSpeedAxisX, mSpeedAxisY, 0);
        // Rotating the back vector puts the camera mCurrDis behind the target point along its own
        // view, so it faces the point one unit above the target.
        Vector3 position = TargetPoint + (rotation * new Vector3(0f, 0f, -mCurrDis));
        CameraTs.rotation = rotation;
        CameraTs.position = position;
    }

    /// <summary> 衰減 </summary>
    private float Attenuation(float delta, float atten)
    {
        return ((Mathf.Abs(delta) > 0.3f) ? delta * atten : 0f);
    }

    /// <summary> 設定焦距 </summary>
    protected void SetFov(float delta)
    {
        ResetIdleTime();

        // A negative delta widens the view: mFov 80 with delta -10 gives tempFov 90.
        float tempFov = mFov - delta;
        float limitFov = 0;
        bool isResizeAdd = (delta < 0); // 縮小焦距

        // 若焦距超出上限或下限，則保存變化量到回震值
        if (tempFov > FovMax && isResizeAdd)
        {
            limitFov = FovMax;
        }
        else if(tempFov < FovMin && !isResizeAdd)
        {
            limitFov = FovMin;
        }

        if (limitFov != 0)
        {
            // Pushing past a bound builds overshoot that slows near the limit: field of view 80
            // against limit 85 gives diff 5, rate (1 - 5/15) * 0.3 = 0.2, so delta -10 becomes -2
            // and mFovBouncy becomes 2.
            delta *= GetBouncy(1 - (GetFovDiff(limitFov) / BOUNCY)); // 減速
            mFovBouncy = Mathf.Clamp(mFovBouncy - delta, -BOUNCY, BOUNCY);
            mFov = limitFov;
        }
        else if (mFov +  mFovBouncy > FovMax || mFov + mFovBouncy < FovMin)
        {
            // Here limitFov is still 0, so the rate comes from the current field of view itself,
            // divided by 15 and scaled by 0.3.
            delta *= GetBouncy(GetFovDiff(limitFov) / BOUNCY); // 加速拉回
            mFovBouncy -= delta;
        }
        else
        {
            // Inside the range, the request applies directly and the overshoot is dropped.
            mFov = Mathf.Clamp(tempFov, FovMin, FovMax);
            mFovBouncy = 0;
        }
    }

    private float GetFovDiff(float fovLimit)
    {
        return Mathf.Abs(m_Camera.fieldOfView - fovLimit);
    }

    /// <summary> 使用回震調整變化量 </summary>
    private static float GetBouncy(float rate)
    {
        return rate * 0.3f;
    }

    /// <summary> Fov 更新 </summary>
    private void FovUpdate()
    {
        if (!mIsResizing)
        {
            // Without resizing, the overshoot halves each frame, and the view then moves halfway
            // to its target, for example from 80 toward 87 to 83.5.
            mFovBouncy *= 0.5f;
        }

        m_Camera.fieldOfView = Mathf.Lerp(m_Camera.fieldOfView, (mFov + mFovBouncy), 0.5f);
    }
    #endregion

    /// <summary> 重置發呆時間 </summary>
    protected void ResetIdleTime()
    {
        mIdleTime = 0;
    }

    /// <summary> 正常化效果 </summary>
    private void IntensityUpdate()
    {
        if (Intensity > 1) { return; }

        // Rises 0.8 per second, so the overlay goes from 0 to 1 in 1.25 seconds and then stays
        // there.
        Intensity = Mathf.Min(Intensity + (Time.deltaTime * INTENSITY_SPEED), 1);
    }

    /// <summary> Idle狀態自行旋轉 </summary>
    private void IdleUpdate()
    {
        mIdleTime = Mathf.Min(mIdleTime + Time.deltaTime, IDLE_TIME_MAX);
        if (IsIdleRound)
        {
            // Once idle, each frame sets a constant 0.1 delta, turning the view 0.15 degrees per
            // frame.
            mDelta.x = mIdleSpeed;
        }
    }

    private void OnDrawGizmos()
    {
        if (MonoSingleton<Lobby2>.Instance == null || MonoSingleton<Lobby2>.Instance.Reborn == null) { return; }

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(TargetPoint, 0.3f);
    }

    private static float SmoothDamp(float current, float target, float duration)
    {
        float speedHerk = 0;
        return Mathf.SmoothDamp(current, target, ref speedHerk, duration);
    }

    private static float ClampAngle(float angle, float min, float max)
    {
        // Unwraps the angle by at most one turn before clamping, so a pitch of 5 becomes 10 and 30
        // stays 30.
        if (angle < -360f) { angle += 360f; }
        if (angle > 360f) { angle -= 360f; }
        return Mathf.Clamp(angle, min, max);
    }
}
