/*
 * Turns a UI Text into a countdown to a finish time: a coroutine rewrites the text once a second,
 * optionally inside a localized format string. Countdown stores the finish time, callback and
 * format key and restarts the coroutine. When time runs out, the text is hidden if
 * m_HideTextAfterTimeout is set, and then the callback runs. Setting Text, or setting IsEnable to
 * false, stops a running countdown. Static GetRemainTimeString overloads format a span as days,
 * hours, minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

namespace Ixvirex.Tank.UI.V3
{
    [RequireComponent(typeof(Text))]
    public class CountdownText : MonoBehaviour
    {
        /// <summary>
        /// Fetched in Awake, so every member that touches the text needs Awake to have run first.
        /// </summary>
        private Text mText = null;
        private DateTime mFinishTime;
        private Action mCallback = null;
        private string mFormatKey = string.Empty;

        /// <summary>隱藏文字 [計時結束後]</summary>
        [SerializeField]
        private bool m_HideTextAfterTimeout = true;

        public string Text
        {
            set
            {
                // Stops the countdown so the coroutine cannot overwrite text that was set by hand.
                this.StopAllCoroutines();
                mText.text = value;
            }
            get { return mText.text; }
        }

        public bool IsEnable
        {
            set
            {
                if (value == false) this.StopAllCoroutines();
                mText.enabled = value;
            }
            get
            {
                return mText.enabled;
            }
        }

        public Color32 Color
        {
            set { mText.color = value; }
            get { return mText.color; }
        }

        void Awake()
        {
            mText = gameObject.GetComponent<Text>();
        }

        IEnumerator CoUpdateRemainTime()
        {
            mText.enabled = true;
            // Checked once a second, so the last update shows at most about one second left and
            // the callback fires within a second after the finish. If the finish time has already
            // passed, the loop is skipped, the text is enabled without being updated, and the
            // callback still runs.
            while (mFinishTime > DateTime.Now)
            {
                UpdateRemainTime();

                yield return new WaitForSeconds(1.0f);
            }

            if (m_HideTextAfterTimeout)
            {
                mText.enabled = false;
            }

            if (mCallback != null)
            {
                mCallback();
            }
        }

        void UpdateRemainTime()
        {
            string remain = GetRemainTimeString(mFinishTime);
            mText.text = string.IsNullOrEmpty(mFormatKey) ? remain : string.Format(Localization2.GetLang(mFormatKey), remain);
        }

        /// <summary>
        /// formatKey, when given, is the language key of the text that holds the remaining time
        /// as {0}; empty shows the time alone.
        /// </summary>
        public void Countdown(int secondsLeft, Action callback = null, string formatKey = "")
        {
            Countdown(DateTime.Now.AddSeconds(secondsLeft), callback, formatKey);
        }

        public void Countdown(DateTime finishTime, Action callback = null, string formatKey = "")
        {
            mFinishTime = finishTime;
            mCallback = callback;
            mFormatKey = formatKey;

            // Stops any earlier countdown so only one coroutine writes the text.
            StopAllCoroutines();
            StartCoroutine(CoUpdateRemainTime());
        }

        public static string GetRemainTimeString(TimeSpan ts)
        {
            string s = string.Empty;

            // Each unit appears once its whole total reaches 1, and every smaller unit follows it:
            // 86405 seconds gives "1d: 0h: 0m: 5s" and 45 seconds gives "45s". A negative span
            // shows only a negative seconds value.
            if (Mathf.FloorToInt((float)ts.TotalDays) > 0)
            {
                s += ts.Days + "d: ";
            }

            if (Mathf.FloorToInt((float)ts.TotalHours) > 0)
            {
                s += ts.Hours + "h: ";
            }

            if (Mathf.FloorToInt((float)ts.TotalMinutes) > 0)
            {
                s += ts.Minutes + "m: ";
            }

            s += ts.Seconds + "s";

            return s;
        }

        public static string GetRemainTimeString(float seconds)
        {
            return GetRemainTimeString(TimeSpan.FromSeconds(seconds));
        }

        public static string GetRemainTimeString(DateTime time)
        {
            return GetRemainTimeString(time - DateTime.Now);
        }

        public void StopCountdown()
        {
            // Only stops the coroutine: the text keeps its last value and the callback does not
            // run.
            base.StopAllCoroutines();
        }
    }
}
