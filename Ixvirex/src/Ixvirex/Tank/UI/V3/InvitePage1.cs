/*
 * Shows the player's invite code, invite count and progress toward invite rewards, and shares an
 * invite message through Facebook or Line. Awake fills the widgets once from the client's session
 * info, then wires the two share buttons, which OnDestroy unwires. Both share paths format the
 * localized inf080 text with the stored invite code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>好友邀請功能</summary>
    public class InvitePage1 : MonoBehaviour
    {
        private int mInviteNum;
        public int InviteNum { get { return mInviteNum; } }
        /// <summary>
        /// Clamped to at least 1 by Init, and used both as the slider maximum and as the last
        /// reward threshold.
        /// </summary>
        private int mInviteTimeMax;
        public int InviteTimeMax { get { return mInviteTimeMax; } }
        private string mInviteCode = string.Empty;
        public string InviteCode { get { return mInviteCode; } }

        [SerializeField]
        private Button m_FacebookBtn;
        [SerializeField]
        private Button m_LineBtn;
        [SerializeField]
        private Text m_InviteCodeLabel;
        [SerializeField]
        private Text m_InviteTimesLabel;

        [SerializeField]
        private Slider m_Slider;
        [SerializeField]
        private StepReward[] m_StepList;


        /// <summary>
        /// Serializable so each step's check image can be set in the Inspector; SetCheck toggles
        /// only the Image component and leaves its GameObject active.
        /// </summary>
        [Serializable]
        public class StepReward
        {
            [SerializeField]
            private Image m_CheckSp;

            public void SetCheck(bool visible)
            {
                m_CheckSp.enabled = visible;
            }
        }

        /// <summary>
        /// Entry i is the invite count at which m_StepList[i] shows its check; readonly fixes only
        /// the array reference, so Init can still overwrite the last entry.
        /// </summary>
        private readonly int[] OBTAIN_REWARD_LEVEL = new[] { 3, 10, 20 };

        private void Awake()
        {
            Init();
            m_FacebookBtn.onClick.AddListener(OnFacebookClick);
            m_LineBtn.onClick.AddListener(OnLineClick);
        }

        private void OnDestroy()
        {
            m_FacebookBtn.onClick.RemoveListener(OnFacebookClick);
            m_LineBtn.onClick.RemoveListener(OnLineClick);
        }

        /// <summary>
        /// The last reward step and the slider's maximum are replaced with the session maximum
        /// before the reward checks and the progress are set, so both use it.
        /// </summary>
        private void Init()
        {
            var info = Client.Instance.SessionInfo;
            SetInviteCode(info.InviteCode);
            SetInviteTimeText(info.InviteTimes);
            // Example: a reported maximum of 0 or -5 becomes 1, so the slider keeps a nonzero
            // range.
            mInviteTimeMax = Mathf.Max(1, info.InviteTimeMax);
            // With a maximum of 25 the thresholds become 3, 10, 25.
            OBTAIN_REWARD_LEVEL[OBTAIN_REWARD_LEVEL.Length-1] = mInviteTimeMax;
            // Set before SetInviteProgress, so the value is not clamped to the previous slider
            // maximum.
            m_Slider.maxValue = mInviteTimeMax;
            SetInviteProgress(info.InviteTimes);
            SetRewardCheckNum(info.InviteTimes);
        }

        private void SetInviteCode(string inviteCode)
        {
            mInviteCode = inviteCode;
            m_InviteCodeLabel.text = inviteCode;
        }

        private void SetInviteProgress(float value)
        {
            m_Slider.value = value;
        }

        private void SetInviteTimeText(int num)
        {
            mInviteNum = num;
            m_InviteTimesLabel.text = num.ToString();
        }

        private void SetRewardCheckNum(int inviteNum)
        {
            var len = m_StepList.Length;
            for (int i=0; i<len; ++i)
            {
                // Example: 12 invites against thresholds 3, 10, 25 checks the first two steps and
                // clears the third.
                var isVisible = inviteNum >= OBTAIN_REWARD_LEVEL[i];
                m_StepList[i].SetCheck(isVisible);
            }
        }

        public void OnFacebookClick()
        {
            SoundMgr.ClickSound();
            var msg = GetInviteMsg();
            IxvirexInvite.ShowFacebookInvite(msg, null, null);
        }

        public void OnLineClick()
        {
            SoundMgr.ClickSound();
            var subject = string.Empty;
            // Line receives a second localized text besides the invite message, along with an
            // empty subject and a null fourth argument.
            var msg = Localization2.instance.Get("10051");
            var msg2 = GetInviteMsg();
            string msg3 = null;
            IxvirexInvite.ShowLineInvite(msg2, subject, msg, msg3, null);
        }

        private string GetInviteMsg()
        {
            var result = string.Format(Localization2.instance.Get("inf080"), InviteCode);
            return result;
        }
    }
}
