/*
 * Singleton on the main camera that keeps one active camera mode among none, orbit, UGUI orbit and
 * demo. Each mode is an ICamBase stored in mCamDict. Switching disables the current mode and then
 * enables the new one. Awake builds the demo and null modes itself, and SetCamOrbit takes the two
 * orbit modes from their own singletons; Initialize calls it and then disables every mode. The
 * static helpers do nothing when there is no instance. The LookAt and trigger helpers switch to
 * demo mode before forwarding the request.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> 相機管理員 </summary>
public class CameraMgr : MonoSingleton<CameraMgr> 
{
    public enum CamMode : int
    {
        None,
        Orbit,
        OrbitUGui,
        Demo
    }

    [SerializeField]
    private UGuiCamOrbit m_UGuiCamOrbit;
    [SerializeField]
    private dfCamOrbit m_CamOrbit;

    [SerializeField]
    private CamDemo m_CamDemo;
    [SerializeField]
    private CamNull m_CamNull;

    private CamMode mCamMode;
    /// <summary>
    /// mCurrCam starts as a separate CamNull, not the one stored for None, so the first switch
    /// disables that object.
    /// </summary>
    private Dictionary<CamMode, ICamBase> mCamDict = new Dictionary<CamMode,ICamBase>();
    private ICamBase mCurrCam = new CamNull();

    public UGuiCamOrbit UGuiCamOrbit { get { return m_UGuiCamOrbit; } }
    public dfCamOrbit CamOrbit { get { return m_CamOrbit; } }

    public CamDemo CamDemo { get { return m_CamDemo; } }
	public CamNull CamNull { get { return m_CamNull; } }

    public Camera UpgradeCamera 
    {
        get 
        {
            if (m_CamDemo != null) { return m_CamDemo.UpgradeCamera; }
            return null;    
        }
    }

    public static void Initialize()
    {
        if (MonoSingleton<CameraMgr>.Instance == null)
        {
            // Adding the component creates the singleton, and its Awake builds the demo and null
            // modes before SetCamOrbit runs.
            Camera.main.gameObject.AddComponent<CameraMgr>();
        }

        MonoSingleton<CameraMgr>.Instance.SetCamOrbit();

        // Disables every registered mode, which leaves the main camera on because CamDemo's
        // SetDisable enables it.
        foreach (ICamBase cam in MonoSingleton<CameraMgr>.Instance.mCamDict.Values)
        {
            if (cam != null) { cam.SetDisable(); }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // demo
        m_CamDemo = new CamDemo();
        // CamDemo borrows this component to run its coroutines, so it needs the manager as well as
        // the camera.
        m_CamDemo.Initialize(this, camera);

        mCamDict[CamMode.Demo] = m_CamDemo;

        // null
        m_CamNull = new CamNull();
        m_CamNull.Initialize(camera);
        mCamDict[CamMode.None] = m_CamNull;
    }

    public void SetCamOrbit()
    {
        m_CamOrbit = dfCamOrbit.Instance;
        // Entries may be stored as null when an orbit singleton is absent; switching skips null
        // modes, and each orbit camera is initialized only once.
        mCamDict[CamMode.Orbit] = m_CamOrbit;
        if(m_CamOrbit != null && !m_CamOrbit.IsInitialized)
        {
            m_CamOrbit.Initialize(camera);
        }

        m_UGuiCamOrbit = global::UGuiCamOrbit.Instance;
        mCamDict[CamMode.OrbitUGui] = m_UGuiCamOrbit;
        if(m_UGuiCamOrbit != null && !m_UGuiCamOrbit.IsInitialized)
        {
            m_UGuiCamOrbit.Initialize(camera);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 相機模式: UGUI
    /// </summary>
    public static void SetOrbitModeUGui()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            MonoSingleton<CameraMgr>.Instance.SetCameraMode(CamMode.OrbitUGui);
        }
    }

    /// <summary>
    /// 相機模式: 軌道
    /// </summary>
    public static void SetOrbitMode()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            MonoSingleton<CameraMgr>.Instance.SetCameraMode(CamMode.Orbit);
        }
    }

    /// <summary>
    /// 相機模式: Demo
    /// </summary>
    public static void SetDemoMode()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            MonoSingleton<CameraMgr>.Instance.SetCameraMode(CamMode.Demo);
        }
    }

    /// <summary>
    /// 相機模式: 無
    /// </summary>
    public static void SetNull()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            MonoSingleton<CameraMgr>.Instance.SetCameraMode(CamMode.None);
        }
    }

    /// <summary>
    /// 設定相機模式
    /// </summary>
    private void SetCameraMode(CamMode camMode)
    {
        #region 檢查是否等於上次模式
        // mCamMode starts at None, so calling SetNull before any other switch does nothing.
        if (mCamMode == camMode)
        {
            return;
        }
        #endregion

        #region 更換相機模式
        mCamMode = camMode;
        if (mCurrCam != null)
        {
            // Disabling first matters for demo mode, whose SetDisable turns the main camera on and
            // whose SetEnable turns it off.
            mCurrCam.SetDisable();
        }

        // TryGetValue writes null into mCurrCam when the mode is missing, so the next switch has
        // nothing to disable.
        if (mCamDict.TryGetValue(mCamMode, out mCurrCam) && mCurrCam != null)
        {
            mCurrCam.SetEnable();
        }
        #endregion
    }

    /// <summary>
    /// 會Demo咚咚
    /// </summary>
    public static void LookAtGun()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            // Switching first runs CamDemo.SetEnable, which clears the last focus, but only if
            // demo mode was not already active; otherwise a repeat request for the same part is
            // ignored.
            SetDemoMode();
            MonoSingleton<CameraMgr>.Instance.CamDemo.GunMode();
        }
    }

    /// <summary>
    /// 會Demo底座
    /// </summary>
    public static void LookAtTurret()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            SetDemoMode();
            MonoSingleton<CameraMgr>.Instance.CamDemo.TurretMode();
        }
    }

    /// <summary>
    /// 會Demo坦克頭
    /// </summary>
    public static void LookAtHull()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            SetDemoMode();
            MonoSingleton<CameraMgr>.Instance.CamDemo.HullMode();
        }
    }

    /// <summary>
    /// 會Demo輪子
    /// </summary>
    public static void LookAtTracks()
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            SetDemoMode();
            MonoSingleton<CameraMgr>.Instance.CamDemo.TracksMode();
        }
    }

    /// <summary>
    /// 切換場景 Demo 
    /// </summary>
    public static void LobbyTrigger(RuntimeAnimatorController controller)
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            SetDemoMode();
            // Fires the start trigger on the given controller; GarageTrigger below fires the end
            // trigger instead.
            MonoSingleton<CameraMgr>.Instance.CamDemo.LobbyTrigger(controller);
        }
    }

    /// <summary>
    /// 切換場景Demo
    /// </summary>
    public static void GarageTrigger(RuntimeAnimatorController controller)
    {
        if (MonoSingleton<CameraMgr>.Instance != null)
        {
            SetDemoMode();
            MonoSingleton<CameraMgr>.Instance.CamDemo.GarageTrigger(controller);
        }
    }
}
