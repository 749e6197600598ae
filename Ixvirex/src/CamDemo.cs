/*
 * Runs a separate upgrade camera, loaded from Resources, that plays animator-driven shots of tank
 * parts or scene-transition clips in place of the main camera. Enabling it turns the main camera
 * off, and disabling it turns the main camera back on. A focus request stores the part in
 * mCamFocus and then starts coroutines on CameraMgr, because this class is not a MonoBehaviour.
 * Those coroutines load the current tank's animator controller and then fire that part's trigger.
 * After each wait they compare mCamFocus with their own focus and stop if a newer request replaced
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Tank;

public class CamDemo : ICamBase 
{
    private const string CAMERA_PATH = "Art/Upgrade Camera/Upgrade Camera";
    private static readonly int HULL_ID = Animator.StringToHash("Hull");
    private static readonly int GUN_ID = Animator.StringToHash("Gun");
    private static readonly int TRACKS_ID = Animator.StringToHash("Tracks");
    private static readonly int TURRET_ID = Animator.StringToHash("Turret");

    private static readonly int HASH_START_TRIGGER = Animator.StringToHash("startTrigger");
    private static readonly int HASH_END_TRIGGER = Animator.StringToHash("endTrigger");

    private bool mEnabled;
    /// <summary>
    /// Maps each part to its animator trigger hash; ResetTrigger walks every value so that only the
    /// newly set trigger stays pending.
    /// </summary>
    private Dictionary<CamFocus, int> mHashDict;

    private CamFocus mCamFocus;
    private Camera mMainCamera;

    private CameraMgr mCamMgr;          // 相機管理員
    private GameObject mCamGo;      // 相機
    private Camera mCamera;         // 相機
    private Animator mAni;          // 動畫

    private ScreenOverlay mScreenOverlay;
    private DepthOfField34 mDepthOfField34;


    public CamDemo()
    {
        mHashDict = new Dictionary<CamFocus, int>()
        {
            { CamFocus.Gun, GUN_ID },
            { CamFocus.Turret, TURRET_ID },
            { CamFocus.Hull, HULL_ID },
            { CamFocus.Tracks, TRACKS_ID },
        };
    }

    public Camera UpgradeCamera { get { return mCamera; } }

    private bool Enabled
    {
        get { return mEnabled; }
        // Switches the Camera component as well as the flag, so mCamera must exist, which means
        // Initialize has run.
        set
        {
            mEnabled = value;
            mCamera.enabled = mEnabled;
        }
    }

    // 初始化
    public void Initialize(CameraMgr camMgr, Camera cam)
    {
        mCamMgr = camMgr;
        mMainCamera = cam;
        var camOri = Resources.Load(CAMERA_PATH, typeof(GameObject));
        mCamGo = Object.Instantiate(camOri) as GameObject;
        mCamera = mCamGo.camera;
        mAni = mCamGo.GetComponent<Animator>();

        mScreenOverlay = mCamGo.GetComponent<ScreenOverlay>();
        mDepthOfField34 = mCamGo.GetComponent<DepthOfField34>();

        // Leaves the upgrade camera off and the main camera on until a mode switch enables this
        // one.
        SetDisable();   
    }

    public void SetEnable()
    {
        // Reset sets the focus back to Null, so the first part request after enabling is never
        // skipped as a repeat of the last one.
        Reset();
        Enabled = true;
        mMainCamera.enabled = false;
    }

    public void SetDisable()
    {
        Enabled = false;
        mMainCamera.enabled = true;
    }

    // 初始化
    private void Reset()
    {
        mCamFocus = CamFocus.Null;
        // Clearing the controller means no old clip plays until LoadAnimatorControllerd assigns
        // the new one.
        mAni.runtimeAnimatorController = null;
        mScreenOverlay.enabled = true;
        mScreenOverlay.intensity = 0f;
    }

    // 槍管
    public void GunMode()
    {
        FocusLookAt(CamFocus.Gun);
    }

    // 旋轉底座
    public void TurretMode()
    {
        FocusLookAt(CamFocus.Turret);
    }

    // 坦克頭
    public void HullMode()
    {
        FocusLookAt(CamFocus.Hull);
    }

    // 履帶
    public void TracksMode()
    {
        FocusLookAt(CamFocus.Tracks);
    }


    // 焦點在物件上
    private void FocusLookAt(CamFocus focus)
    {
        // A repeat request for the current part is ignored, which also leaves any load already in
        // flight for it untouched.
        if (mCamFocus == focus) { return; }

        mCamFocus = focus;
        // Depth of field is on only when Option.Quality is above 1, for example 2 or more.
        DetectDepthOfField();
        mCamMgr.StartCoroutine(CoFocusLookAt(focus));
    }

    // 切換場景Demo
    public void LobbyTrigger(RuntimeAnimatorController controller)
    {
        LobbyAnimator(controller, HASH_START_TRIGGER);
    }

    // 切換拼裝場景Demo
    public void GarageTrigger(RuntimeAnimatorController controller)
    {
        LobbyAnimator(controller, HASH_END_TRIGGER);
    }

    // 切換場景Demo
    private void LobbyAnimator(RuntimeAnimatorController controller, int hashId)
    {
        if (mAni != null)
        {
            // Sets the controller directly and fires the start or end trigger, without changing
            // mCamFocus; depth of field is turned off for these clips.
            mAni.runtimeAnimatorController = controller;
            mAni.SetTrigger(hashId);

            if (mDepthOfField34 != null)
            {
                mDepthOfField34.enabled = false;
            }
        }
    }

    // 偵測操作焦距啟用
    private void DetectDepthOfField()
    {
        // 建議至少圖像品質為特佳度才啟用此項功能
        mDepthOfField34.enabled = Option.Quality > 1;
    }

    private IEnumerator CoFocusLookAt(CamFocus focus)
    {
        // Waits for the controller load, which may take frames, so the focus can change in the
        // meantime.
        yield return mCamMgr.StartCoroutine(LoadAnimatorControllerd(focus));

        if (mCamFocus != focus) { yield break; /* 若焦點切換即跳離 */ }
        int id;

        if (mHashDict.TryGetValue(focus, out id))
        {
            // Clears all four part triggers first so that a trigger set earlier cannot fire after
            // this one.
            ResetTrigger();
            mAni.SetTrigger(id);
        }
    }

    private void ResetTrigger()
    {
        if (mAni != null)
        {
            foreach (int id in mHashDict.Values)
            {
                mAni.ResetTrigger(id);
            }
        }
    }

    private IEnumerator LoadAnimatorControllerd(CamFocus focus)
    {
        // Asset name is "C_" followed by the recent tank id, for example id 12 gives "C_12"; the
        // same controller serves every part.
        string tankId = string.Format("C_{0}", Client.Instance.SessionInfo.RecentTankId);
        var unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.AnimatorController, tankId);
        yield return mCamMgr.StartCoroutine(unit.WaitForLoading());

        if(mCamFocus != focus) { yield break; /* 若焦點切換即跳離 */ }

        if (mAni != null) 
        {
            // If the loaded asset is not a RuntimeAnimatorController, the cast yields null and the
            // animator is left without a controller.
            mAni.runtimeAnimatorController = unit.Target.mainAsset as RuntimeAnimatorController;
        }
    }
}
