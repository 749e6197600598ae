/*
 * Drives the top info area: two animator-driven info panels, Rank and Recruit, plus a set of
 * right-side rects that slide and fade together. ShowTopInfo fades out the current type and fades
 * in the requested one by setting triggers on the animators found in mInfoDict. The in and out
 * timelines for the right-side rects are built once in Awake from m_Tweens. ShowRightInfo stops
 * both timelines before playing one, so they never run at the same time.
 */
using System.Collections.Generic;
using UnityEngine;
using DaikonForge.Tween;

namespace Ixvirex.Tank.UI.V3
{
    public class TopInfoManager : MonoBehaviour
    {
        public enum TopInfoType
        {
            None,
            Rank,
            Recruit,
        }

        private const float DURATION = 1.0f;
        private const float INTERVAL = 0.05f;
        private const float END_POSITION = 130.0f;

        private static readonly int FADE_IN_HASH = Animator.StringToHash("startTrigger");
        private static readonly int FADE_OUT_HASH = Animator.StringToHash("endTrigger");
        private static readonly TweenEasingCallback EASE_CALLBACK = TweenEasingFunctions.EaseOutExpo;

        [SerializeField]
        private Info m_Info;
        [SerializeField]
        private RecruitInfo m_RecruitInfo;

        [SerializeField]
        private Animator m_RankAni;

        [SerializeField]
        private Animator m_RecruitAni;

        /// <summary>
        /// Serialized, so the type treated as shown at startup comes from the inspector.
        /// ShowTopInfo ignores a request for the type already set.
        /// </summary>
        [SerializeField]
        private TopInfoType mInfoType;

        Dictionary<TopInfoType, Animator> mInfoDict = new Dictionary<TopInfoType, Animator>();

        [SerializeField]
        private RectTransform[] m_Tweens;
        private TweenTimeline mInfoRTweenIn;
        private TweenTimeline mInfoRTweenOut;

        public RecruitInfo RecruitInfo { get { return m_RecruitInfo; } }

        public TopInfoType InfoType
        {
            get
            {
                return mInfoType;
            }
        }

        void Awake()
        {
            // None gets no animator, so PlayAnim does nothing for it.
            mInfoDict.Add(TopInfoType.Rank, m_RankAni);
            mInfoDict.Add(TopInfoType.Recruit, m_RecruitAni);
            InitTimeline();
        }

        public void ShowTopInfo(TopInfoType infoType)
        {
            if (mInfoType == infoType)
                return;

            // Hiding None is a no-op in PlayAnim, so switching away from None only fades in the
            // new type.
            HideTopInfo(mInfoType);
            mInfoType = infoType;

            if(mInfoType != TopInfoType.None) // 처음 시작시 뛰어줄 일이 없음
                PlayAnim(mInfoType, FADE_IN_HASH);
        }

        void HideTopInfo(TopInfoType infoType)
        {
            PlayAnim(infoType, FADE_OUT_HASH);
        }

        void PlayAnim(TopInfoType infoType, int hash)
        {
            Animator ani;
            if (mInfoDict.TryGetValue(infoType, out ani))
            {
                // Both triggers are cleared before one is set, so a trigger left pending from an
                // earlier call cannot fire after the new one.
                ani.ResetTrigger(FADE_IN_HASH);
                ani.ResetTrigger(FADE_OUT_HASH);
                ani.SetTrigger(hash);
            }
        }

        public void ShowRightInfo(bool show)
        {
            mInfoRTweenIn.Stop();
            mInfoRTweenOut.Stop();
            if (show)
            {
                mInfoRTweenIn.Play();
            }
            else
            {
                mInfoRTweenOut.Play();
            }
        }
        void InitTimeline()
        {
            // Built once. The in-timeline's end values capture each rect's anchored x at Awake,
            // and that is where the rects return to.
            mInfoRTweenIn = GetTweenIn();
            mInfoRTweenOut = GetTweenOut();
        }
        TweenTimeline GetTweenIn()
        {
            TweenTimeline timeline = new TweenTimeline();
            float dur = 1;
            for (int i = 0; i < m_Tweens.Length; i++)
            {
                int idx = i;
                RectTransform rts = m_Tweens[idx];
                // Each entry in m_Tweens is expected to carry a CanvasGroup for the alpha tween.
                CanvasGroup cg = rts.GetComponent<CanvasGroup>();
                // Position
                var x_tween = Tween<float>.Obtain();
                x_tween.SetDuration(dur);
                x_tween.SetEasing(EASE_CALLBACK);
                // The start value is read when the tween starts, so the slide begins from wherever
                // the rect is at that moment; the end is the x captured here.
                x_tween.OnSyncStartValue(delegate { return rts.anchoredPosition.x; });
                x_tween.SetEndValue(rts.anchoredPosition.x);
                x_tween.OnExecute(delegate (float x)
                {
                    TweenTools.SetAnchoredPosition(rts, 0, x);
                });
                // Alpha
                var a_tween = Tween<float>.Obtain();
                a_tween.SetDuration(dur);
                a_tween.SetEasing(TweenEasingFunctions.Linear);
                a_tween.OnSyncStartValue(delegate { return cg.alpha; });
                a_tween.SetEndValue(1);
                a_tween.OnExecute(delegate (float alpha)
                {
                    cg.alpha = alpha;
                });
                // Entries are staggered by INTERVAL. With four rects they start at 0, 0.05, 0.10
                // and 0.15 seconds, and each position-and-alpha pair runs for 1 second.
                timeline.Add(idx * INTERVAL, x_tween, a_tween);
            }
            return timeline;
        }
        TweenTimeline GetTweenOut()
        {
            TweenTimeline timeline = new TweenTimeline();
            float dur = 1;
            for (int i = 0; i < m_Tweens.Length; i++)
            {
                int idx = i;
                RectTransform rts = m_Tweens[idx];
                CanvasGroup cg = rts.GetComponent<CanvasGroup>();
                // Position
                var x_tween = Tween<float>.Obtain();
                x_tween.SetDuration(dur);
                x_tween.SetEasing(EASE_CALLBACK);
                x_tween.OnSyncStartValue(delegate { return rts.anchoredPosition.x; });
                // Rects whose x was below 0 at Awake slide to +END_POSITION (130); all others
                // slide to -130.
                x_tween.SetEndValue(rts.anchoredPosition.x < 0 ? END_POSITION : -END_POSITION);
                x_tween.OnExecute(delegate (float x)
                {
                    TweenTools.SetAnchoredPosition(rts, 0, x);
                });
                // Alpha
                var a_tween = Tween<float>.Obtain();
                a_tween.SetDuration(dur);
                // Unlike the linear fade in the in-timeline, alpha here falls toward 0 on the same
                // ease-out-expo curve as position.
                a_tween.SetEasing(EASE_CALLBACK);
                a_tween.OnSyncStartValue(delegate { return cg.alpha; });
                a_tween.SetEndValue(0);
                a_tween.OnExecute(delegate (float alpha)
                {
                    cg.alpha = alpha;
                });
                timeline.Add(idx * INTERVAL, x_tween, a_tween);
            }
            return timeline;
        }
    }
}
