/*
 * Drives the 3D recruit stage. It swaps the scene lightmaps for the recruit scene, plays the UI,
 * flow and driver animators in sequence, and then asks RecruitFlowMgrUGUI to turn the cards. Open
 * records the lobby's lightmap settings before applying the elite or general set. Remove puts the
 * recorded lightmaps back before destroying the stage, so Open must run first for the restore to
 * have data. PlayRecruitAnim runs the timed sequence, while SkipAnim jumps every animator to its
 * final pose instead.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    public class RecruitStageMgrUGUI : MonoSingleton<RecruitStageMgrUGUI>
    {
        [SerializeField]
        private Animator m_UIAni;

        [SerializeField]
        private Animator m_RecruitAni;

        [SerializeField]
        private Animator m_DriverAni;

        [SerializeField]
        private StageLightmapData m_EliteLightmapData;

        [SerializeField]
        private StageLightmapData m_GerneralLightmapData;

        private StageLightmapData2 mLobbyLightmapData = new StageLightmapData2();

        /// <summary>
        /// HASH_UI_BEGIN and HASH_RECRUIT_START hash the same trigger name, but they are set on
        /// different animators.
        /// </summary>
        private static readonly int HASH_UI_BEGIN = Animator.StringToHash("startTrigger");
        private static readonly int HASH_UI_END = Animator.StringToHash("endTrigger");

        private static readonly int HASH_RECRUIT_START = Animator.StringToHash("startTrigger");

        private static readonly int HASH_ONE_PEOPLE = Animator.StringToHash("OneTrigger");
        private static readonly int HASH_MULTI_PEOPLE = Animator.StringToHash("AllTrigger");

        /// <summary>
        /// Final state of each animator, used by the skip path to jump straight to the end.
        /// </summary>
        private static readonly int HASH_STATE_UI = Animator.StringToHash("Panel_end");
        private static readonly int HASH_STATE_FLOW = Animator.StringToHash("Landing");
        private static readonly int HASH_STATE_MULTI = Animator.StringToHash("Character_5");
        private static readonly int HASH_STATE_ONE = Animator.StringToHash("Character_1");

        /// <summary>
        /// True for more than one recruited driver, which picks the group trigger and state over
        /// the single one.
        /// </summary>
        private static bool IsMultiDriver
        {
            get
            {
                return RecruitFlowMgrUGUI.Instance.DriverNum > 1;
            }
        }

        #region MonoBehaviour functions

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion

        #region Public function

        public static void Open()
        {
            // Does nothing when no stage instance exists.
            if (MonoSingleton<RecruitStageMgrUGUI>.Instance != null) {
                MonoSingleton<RecruitStageMgrUGUI>.Instance.InitRecruitView();
            }
        }

        #endregion

        private void InitRecruitView()
        {
            // The lobby settings must be recorded before SetLightmap overwrites them, or Remove
            // would restore the recruit lightmaps.
            RecordLightmapForLobby();
            SetLightmap(RecruitMenuUGUI.Instance.IsElite ? m_EliteLightmapData : m_GerneralLightmapData);
            PlayReadyAnim();
        }

        private void PlayReadyAnim()
        {
            m_UIAni.SetTrigger(HASH_UI_BEGIN);
        }

        public static void PlayRecruitAnim()
        {
            var stage = MonoSingleton<RecruitStageMgrUGUI>.Instance;
            if (stage != null) {
                // The coroutine runs on the stage object, so SkipAnim's StopAllCoroutines can halt
                // it.
                stage.StartCoroutine(stage.ProcessRecruitAnim(false));
            }
        }

        public IEnumerator ProcessRecruitAnim(bool skip)
        {
            // Skip stops the flow sound and plays each animator's last state on layer 0 at
            // normalized time 1, its end frame.
            if (skip) {
                StopSfx();
                m_UIAni.Play(HASH_STATE_UI, 0, 1f);
                m_RecruitAni.Play(HASH_STATE_FLOW, 0, 1f);
                m_DriverAni.Play(IsMultiDriver ? HASH_STATE_MULTI : HASH_STATE_ONE, 0, 1f);
            }
            else {
                // The full path takes 12 s: 2 s for the UI close, 8 s for the forward move and 2 s
                // for the driver reveal.
                PlaySfx("recruit_flow");
                yield return StartCoroutine(WaitUnlockAnim());
                yield return StartCoroutine(GoForwardAnim());
                yield return StartCoroutine(PeopleAnim());
            }
            // Both paths end by asking the flow manager to turn the cards.
            RecruitFlowMgrUGUI.TurnOnCards();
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

        public static void Remove()
        {
            if (MonoSingleton<RecruitStageMgrUGUI>.Instance != null) {
                // Lightmaps are restored before the object is destroyed. Instance is cleared even
                // when it was already null.
                MonoSingleton<RecruitStageMgrUGUI>.Instance.SetLobbyLightmap();
                Destroy(MonoSingleton<RecruitStageMgrUGUI>.Instance.gameObject);
            }
            MonoSingleton<RecruitStageMgrUGUI>.Instance = null;
        }

        public void SkipAnim()
        {
            // Stops the running sequence first so its later steps can't replay the animations
            // after the jump.
            StopAllCoroutines();
            StartCoroutine(ProcessRecruitAnim(true));
        }

        #region Lightmap

        /// <summary>
        /// Inspector-set lightmap for one stage variant. The getter builds a new one-entry array on
        /// each call, holding only the far lightmap.
        /// </summary>
        [Serializable]
        public class StageLightmapData
        {
            [SerializeField]
            private Texture2D m_LightmapFar;

            [SerializeField]
            private LightProbes m_LightProbes;

            public LightmapData[] LightmapData
            {
                get
                {
                    return new LightmapData[] {
                        new LightmapData() {
                            lightmapFar = m_LightmapFar,
                        }
                    };
                }
            }

            public LightProbes LightProbes {
                get
                {
                    return m_LightProbes;
                }
            }
        }

        /// <summary>
        /// Snapshot of the scene's lightmap settings, taken before the stage replaces them.
        /// </summary>
        public class StageLightmapData2
        {
            public LightmapData[] LightmapData;
            public LightProbes LightProbes;
            public LightmapsMode LightmapsMode;
        }

        private void RecordLightmapForLobby()
        {
            mLobbyLightmapData.LightmapData = LightmapSettings.lightmaps;
            mLobbyLightmapData.LightProbes = LightmapSettings.lightProbes;
            mLobbyLightmapData.LightmapsMode = LightmapSettings.lightmapsMode;
        }

        private void SetLightmap(StageLightmapData data)
        {
            LightmapSettings.lightmaps = data.LightmapData;
            LightmapSettings.lightProbes = data.LightProbes;
            // The stage data supplies only a far lightmap, and the mode is set to NonDirectional
            // with it.
            LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
        }

        private void SetLobbyLightmap()
        {
            // Restores the recorded arrays and probes. The mode is set to NonDirectional, as in
            // SetLightmap.
            LightmapSettings.lightmaps = mLobbyLightmapData.LightmapData;
            LightmapSettings.lightProbes = mLobbyLightmapData.LightProbes;
            LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
        }

        private void PlaySfx(string sfxId)
        {
            SoundMgr.PlaySfx2D(sfxId);
        }

        private void StopSfx()
        {
            SoundMgr.StopSfx2D();
        }

        #endregion
    }
}
