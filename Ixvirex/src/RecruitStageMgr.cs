/*
 * Plays the 3D recruit scene. Opening applies the elite or general lightmap set chosen by the
 * recruit menu's mode and starts the UI intro animation. PlayRecruitAnim then runs the UI exit,
 * forward move and driver reveal animations with fixed waits of 2, 8 and 2 seconds, and afterwards
 * asks the recruit flow to turn the cards over. SkipAnim stops that coroutine and jumps each
 * animator to the end of its final state instead. Whether more than one driver was drawn decides
 * which reveal trigger and end state are used; Remove destroys the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecruitStageMgr : MonoSingleton<RecruitStageMgr>
{
    [SerializeField]
    Animator m_UIAni;
    [SerializeField]
    Animator m_RecruitAni;
    [SerializeField]
    Animator m_DriverAni;

    [SerializeField]
    StageLightmapData m_EliteLightmapData;
    [SerializeField]
    StageLightmapData m_GerneralLightmapData;

    /// <summary>
    /// Two triggers share the name startTrigger but drive different animators.
    /// </summary>
    static readonly int HASH_UI_BEGIN = Animator.StringToHash("startTrigger");
    static readonly int HASH_UI_END = Animator.StringToHash("endTrigger");

    static readonly int HASH_RECRUIT_START = Animator.StringToHash("startTrigger");

    static readonly int HASH_ONE_PEOPLE = Animator.StringToHash("OneTrigger");
    static readonly int HASH_MULTI_PEOPLE = Animator.StringToHash("AllTrigger");

    /// <summary>
    /// States that skipping jumps straight to, one per animator.
    /// </summary>
    static readonly int HASH_STATE_UI = Animator.StringToHash("Panel_end");
    static readonly int HASH_STATE_FLOW = Animator.StringToHash("Landing");
    static readonly int HASH_STATE_MULTI = Animator.StringToHash("Character_5");
    static readonly int HASH_STATE_ONE = Animator.StringToHash("Character_1");

    /// <summary>
    /// Sound started by PlaySfx, kept so a skip can stop it.
    /// </summary>
    AudioSource mLastAudio;

    /// <summary>
    /// True for more than one drawn driver, e.g. 5 gives the multi-driver reveal and 1 the single
    /// one.
    /// </summary>
    static bool IsMultiDriver
    {
        get
        {
            return RecruitFlowMgr.Instance.DriverNum > 1;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public static void Open()
    {
        if (RecruitStageMgr.Instance != null)
        {
            RecruitStageMgr.Instance.InitRecruitView();
        }
    }

    /// <summary>
    /// Reads the mode from RecruitMenuUI.Instance, which may create that menu if it does not exist
    /// yet.
    /// </summary>
    private void InitRecruitView()
    {
        SetLightmap(RecruitMenuUI.Instance.IsElite ? m_EliteLightmapData : m_GerneralLightmapData);
        PlayReadyAnim();
    }

    private void PlayReadyAnim()
    {
        m_UIAni.SetTrigger(HASH_UI_BEGIN);
    }

    public static void PlayRecruitAnim()
    {
        RecruitStageMgr stageMgr = RecruitStageMgr.Instance;
        if (stageMgr != null)
        {
            stageMgr.StartCoroutine(stageMgr.ProcessRecruitAnim(false));
        }
    }

    /// <summary>
    /// The skip path plays each end state on layer 0 at normalized time 1, its last frame; both
    /// paths forget the sound and then start the card flip.
    /// </summary>
    public IEnumerator ProcessRecruitAnim(bool skip)
    {
        if (skip)
        {
            StopSfx();
            m_UIAni.Play(HASH_STATE_UI, 0, 1);
            m_RecruitAni.Play(HASH_STATE_FLOW, 0, 1);
            m_DriverAni.Play(IsMultiDriver ? HASH_STATE_MULTI : HASH_STATE_ONE, 0, 1);
        }
        else
        {
            PlaySfx("recruit_flow");
            yield return StartCoroutine(WaitUnlockAnim());
            yield return StartCoroutine(GoForwardAnim());
            yield return StartCoroutine(PeopleAnim());
        }
        mLastAudio = null;
        RecruitFlowMgr.TurnOnCards();
    }
    
    private IEnumerator WaitUnlockAnim()
    {
        m_UIAni.SetTrigger(HASH_UI_END);
        yield return new WaitForSeconds(2f);
    }

    private IEnumerator GoForwardAnim()
    {
        m_RecruitAni.SetTrigger(HASH_RECRUIT_START);
        yield return new WaitForSeconds(8f);
    }

    private IEnumerator PeopleAnim()
    {
        m_DriverAni.SetTrigger(IsMultiDriver ? HASH_MULTI_PEOPLE : HASH_ONE_PEOPLE);
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Clears the singleton right away because Destroy only takes effect later in the frame.
    /// </summary>
    public static void Remove()
    {
        if (RecruitStageMgr.Instance != null)
        {
            Destroy(RecruitStageMgr.Instance.gameObject);
        }
        RecruitStageMgr.Instance = null;
    }

    /// <summary>
    /// Serialized per-stage lighting: one far lightmap texture plus light probes.
    /// </summary>
    [System.Serializable]
    public class StageLightmapData
    {
        [SerializeField]
        Texture2D m_LightmapFar;
        [SerializeField]
        LightProbes m_LightProbes;

        public LightmapData[] LightmapData
        {
            get
            {
                // Builds a fresh single-entry array on every read.
                return new LightmapData[]
                {
                    new LightmapData()
                    {
                        lightmapFar = m_LightmapFar
                    }
                };
            }
        }

        public LightProbes LightProbes
        {
            get
            {
                return m_LightProbes;
            }
        }
    }

    /// <summary>
    /// Replaces the scene-wide lightmap, light probe and lightmap mode settings.
    /// </summary>
    private void SetLightmap(StageLightmapData data)
    {
        LightmapSettings.lightmaps = data.LightmapData;
        LightmapSettings.lightProbes = data.LightProbes;
        LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
    }

    public void SkipAnim()
    {
        StopAllCoroutines();
        StartCoroutine(ProcessRecruitAnim(true));
    }

    private void PlaySfx(string sfxId)
    {
        // Loads from Sound/Effect/, e.g. recruit_flow becomes Sound/Effect/recruit_flow.
        mLastAudio = SoundEffectManager.Play(string.Format("Sound/Effect/{0}", sfxId), Vector3.zero, false);
    }

    private void StopSfx()
    {
        if (mLastAudio != null)
        {
            mLastAudio.Stop();
            mLastAudio = null;
        }
    }
}
