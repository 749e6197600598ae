/*
 * Drives the lobby's community and legion buttons. It animates the menu in and out when the
 * pop-panel system opens or closes it. A button click opens the community window, or the legion
 * window once that is unlocked. On each exclamation prompt event it lights each button's
 * notification dot from the session flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class CommunityMenu : MonoSingleton<CommunityMenu>, IPopPanel
    {
        //--Component--//
        public Animator MenuAnimator;
        public Button CommunityBtn;
        public Button LegionBtn;
        public Image CommunityNotify;
        public Image LegionNotify;


        //--Function--//
        int mStartHash;
        int mEndHash;

        protected override void Awake()
        {
            base.Awake();

            // The hashes are computed once, so Show can set triggers without hashing strings on
            // each call.
            mStartHash = Animator.StringToHash("startTrigger");
            mEndHash = Animator.StringToHash("endTrigger");

            CommunityBtn.onClick.AddListener(CommunityBtn_Click);
            LegionBtn.onClick.AddListener(LegionBtn_Click);
            Client.Instance.OnExclamationPrompt += Instance_OnExclamationPrompt;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnExclamationPrompt -= Instance_OnExclamationPrompt;
        }

        void CommunityBtn_Click()
        {
            SoundMgr.ClickMainMenuSound();
            CommunityUI.OpenUI();
            EventTriggerLog.ClickEvent(EventTriggerLog.EventType.Friend);
        }

        public void LegionBtn_Click()
        {
            SoundMgr.ClickMainMenuSound();
            int csIndex;
            if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.Legion, out csIndex, true))
            {
                GoogleTracker.MainMenuLogEvent("軍團");
                U_Legion.Open(false);
                EventTriggerLog.ClickEvent(EventTriggerLog.EventType.Legion);
            }
        }

        public void Show(bool show)
        {
            // Both triggers are reset first so a trigger left pending by an earlier call cannot
            // fire after this one. Calling Show(true) and then Show(false) before the animator
            // updates leaves only the end trigger set.
            MenuAnimator.ResetTrigger(mStartHash);
            MenuAnimator.ResetTrigger(mEndHash);
            MenuAnimator.SetTrigger(show ? mStartHash : mEndHash);
        }

        private void Instance_OnExclamationPrompt(string[] exclamationPrompts)
        {
            // The event's prompt array is not read; the dots follow the session flags, and the
            // community dot covers both mail and friend invites.
            CommunityNotify.enabled =
                Client.Instance.SessionInfo.MailboxNotification ||
                Client.Instance.SessionInfo.FriendInviteNotification;

            LegionNotify.enabled =
                Client.Instance.SessionInfo.LegionNotification;
        }


        //--IPopPanel--//
        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.COMMUNITY_MENU;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            Show(true);
        }

        public void ClosePopUI()
        {
            Show(false);
        }
    }
}
