/*
 * Shows recruitment guarantee progress as a countdown plus a "Lucky/LuckyMax" text and slider.
 * Awake subscribes to OnUpdateRecruitData and sends driver_guarantee_page; each successful reply
 * restarts the countdown and either animates the lucky value upward or sets it at once. Every step
 * of the tween calls UpdateRecruitInfo, which writes the shown value back into mRecruitData, so
 * the next animation starts from what is on screen. When the countdown runs out, the bar animates
 * down to zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DaikonForge.Tween;

namespace Ixvirex.Tank.UI.V3
{
    public class RecruitInfo : MonoBehaviour
    {
        #region Tween Parameter.

        const float TWEEN_DURATION = 2.0f;

        #endregion

        #region UI.

        [SerializeField]
        CountdownText m_RemainTimeText;
        [SerializeField]
        Slider m_LuckySlider;
        [SerializeField]
        Text m_LuckyText;
        #endregion

        #region Member.
        Tween<int> mLuckyTween;

        Transform mTs;
        Transform mParentTs;

        /// <summary>
        /// Starts with lucky 0 out of 60 and no remaining time until the first reply arrives.
        /// </summary>
        readonly RecruitData mRecruitData = new RecruitData(true, 0, 60, 0);
        #endregion

        void Awake()
        {
            mTs = transform;
            mParentTs = mTs.parent;
            Client.Instance.OnUpdateRecruitData += OnUpdateRecruitLuckyInfo;
            TweenInit();
            RequestRecruitLuckyInfo();
        }

        void OnDestroy()
        {
            Client.Instance.OnUpdateRecruitData -= OnUpdateRecruitLuckyInfo;
        }

        void TweenInit()
        {
            mLuckyTween = GetTween();
        }

        Tween<int> GetTween()
        {
            Tween<int> tween = Tween<int>.Obtain();
            tween.SetEasing(TweenEasingFunctions.Linear);
            tween.OnExecute(value =>
                {
                    UpdateRecruitInfo(value);
                });
            return tween;
        }

        public static void RequestRecruitLuckyInfo()
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("driver_guarantee_page");

        }

        void OnUpdateRecruitLuckyInfo(RecruitData data)
        {
            if (data.Success)
            {
                SetRecruitInfo(data);
            }
        }

        void SetRecruitInfo(RecruitData data)
        {
            // Lucky is not copied here; it changes only through the tween or UpdateRecruitInfo, so
            // the comparison below is made against the value now on screen.
            mRecruitData.Success = data.Success;
            mRecruitData.LuckyMax = data.LuckyMax;
            mRecruitData.RemainTime = data.RemainTime;
            if (mRecruitData.RemainTime > 0)
            {
                m_RemainTimeText.Countdown(mRecruitData.RemainTime, OnTimeOut);
            }
            else
            {
                m_RemainTimeText.Text = CountdownText.GetRemainTimeString(0);
            }
            // Only increases are animated; a value that is equal or lower is set straight away.
            if (data.Lucky > mRecruitData.Lucky)
            {
                PlayTween(mRecruitData.Lucky, data.Lucky);
            }
            else
            {
                UpdateRecruitInfo(data.Lucky);
            }
        }

        void UpdateRecruitInfo(int lucky)
        {
            mRecruitData.Lucky = lucky;
            m_LuckyText.text = string.Format("{0}/{1}", mRecruitData.Lucky, mRecruitData.LuckyMax);
            m_LuckySlider.value = (float)mRecruitData.Lucky / (float)mRecruitData.LuckyMax;
        }

        void OnTimeOut()
        {
            PlayTween(mRecruitData.Lucky, 0);
        }

        public void PlayTween(int start, int end)
        {
            // A tween that is still running is stopped first so it stops driving the display.
            mLuckyTween.Stop();
            // Duration is proportional to the distance covered: going from 0 to 30 with LuckyMax
            // 60 takes 30 / 60 * 2 = 1 second, and a full bar takes 2 seconds.
            mLuckyTween.SetDuration(Mathf.Abs(start - end) / (float)mRecruitData.LuckyMax * TWEEN_DURATION);
            mLuckyTween.OnSyncStartValue(() => start);
            mLuckyTween.OnSyncEndValue(() => end);
            mLuckyTween.Play();
        }

        public void AssignContainerHang(Transform parentTS)
        {
            // Moves the panel under another parent and draws it on top; RestoreContainerHang
            // returns it to the parent captured in Awake.
            mTs.SetParent(parentTS);
            uGUITools.BringToFront(mTs);
        }

        public void RestoreContainerHang()
        {
            mTs.SetParent(mParentTs);
            uGUITools.SendToBack(mTs);
        }
    }



    public class RecruitData
    {
        public int Lucky;
        public int LuckyMax;
        public int RemainTime;
        public bool Success = true;
        public string Error = string.Empty;

        public RecruitData(bool success, int lucky, int luckyMax, int remainTime)
        {
            Success = success;
            Lucky = lucky;
            LuckyMax = luckyMax;
            RemainTime = remainTime;
        }

        /// <summary>
        /// Reads a server list of the form [flag, lucky, max, remaining time] when the flag is 1,
        /// or [flag, error message] when it is not.
        /// </summary>
        public RecruitData(System.Collections.Generic.List<object> list)
        {
            Success = list.GetIntValue(0, 0) == 1;
            if (Success)
            {
                Lucky = list.GetIntValue(1, 0);
                LuckyMax = list.GetIntValue(2, 0);
                RemainTime = list.GetIntValue(3, 0);
            }
            else
            {
                Error = list.GetStringValue(1, string.Empty);
            }
        }
    }
}
