/*
 * A pop panel with buttons for legion battle, two-versus-two and five-versus-five rooms, plus a
 * button for joining by number. A room choice sends a friend_room_open request over
 * NetworkManager's socket; Client's OnFriendRoomOpen and OnFriendRoomJoin replies then open
 * MultiRoomUI on success, or show an alert when an open fails. mClickFlag blocks further choices
 * until a reply or a local outcome clears it. IsOpen, set by Show, makes both handlers ignore
 * replies while the panel is hidden. Show also plays the animator's start or end trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.FriendRoom;

namespace Ixvirex.Tank.UI.V3
{
    public class MultiModeUI : MonoSingleton<MultiModeUI>,IPopPanel
    {
        [SerializeField]
        private Button m_LegionBattleBtn;
        [SerializeField]
        private Button m_TwoVsTwoBtn;
        [SerializeField]
        private Button m_FiveVsFiveBtn;
        [SerializeField]
        private Button m_InviteBtn;

        [SerializeField]
        private Animator mAnimator;
        /// <summary>
        /// Trigger hashes are computed once in Awake so Show can use them.
        /// </summary>
        int mStartHash;
        int mEndHash;

        public bool IsOpen;

        bool mClickFlag;

        private enum MultiMode
        {
            LegionBattleMode,
            TwoVsTwoMode,
            FiveVsFiveMode,
            Invite,
        }

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.MULTI_MODE_UI;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // MultiRoomUI is created up front because the reply handlers open MultiRoomUI.Instance
            // directly.
            if (MonoSingleton<MultiRoomUI>.Instance == null)
            {
                MultiRoomUI.InstanceUI();
            }

            // Cleared on every open, so a request left pending when the panel closed does not
            // block new choices.
            mClickFlag = false;
            Show(true);
        }
        public void ClosePopUI()
        {
            Show(false);
        }
        #region UI Behaviours
        protected override void Awake()
        {
            base.Awake();

            // Removed again in OnDestroy.
            Client.Instance.OnFriendRoomJoin += Instance_OnFriendRoomJoin;
            Client.Instance.OnFriendRoomOpen += Instance_OnFriendRoomOpen;

            m_LegionBattleBtn.onClick.AddListener(delegate()
            {
                OnModeChose(MultiMode.LegionBattleMode);
            });
            m_TwoVsTwoBtn.onClick.AddListener(delegate()
            {
                OnModeChose(MultiMode.TwoVsTwoMode);
            });
            m_FiveVsFiveBtn.onClick.AddListener(delegate()
            {
                OnModeChose(MultiMode.FiveVsFiveMode);
            });
            m_InviteBtn.onClick.AddListener(delegate()
            {
                OnModeChose(MultiMode.Invite);
            });

            mStartHash = Animator.StringToHash("startTrigger");
            mEndHash = Animator.StringToHash("endTrigger");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Client.Instance.OnFriendRoomJoin -= Instance_OnFriendRoomJoin;
            Client.Instance.OnFriendRoomOpen -= Instance_OnFriendRoomOpen;
        }
        #endregion

        private void OnModeChose(MultiMode targetMode)
        {
            // The click sound plays even when the choice is blocked.
            SoundMgr.ClickSound();

            if (mClickFlag)
            {
                return;
            }
            mClickFlag = true;

            switch (targetMode)
            {
                case MultiMode.LegionBattleMode:
                    // With a LegionID of "0" nothing is sent and the inf138 alert shows instead;
                    // the flag is cleared because no reply will come.
                    if (Client.Instance.SessionInfo.LegionID != "0")
                    {
                        // The request text is friend_room_open followed by a JSON-style array:
                        // ["4"] for legion battle, ["2"] for two-versus-two and ["3"] for
                        // five-versus-five.
                        NetworkManager.Instance.WriteSocket(string.Format("friend_room_open [\"{0}\"]", 4));
                    }
                    else
                    {
                        mClickFlag = false;
                        LobbyAlertUI.AddMessage(Localization2.Localize("inf138"));
                    }
                    break;
                case MultiMode.TwoVsTwoMode:
                    NetworkManager.Instance.WriteSocket(string.Format("friend_room_open [\"{0}\"]", 2));
                    break;
                case MultiMode.FiveVsFiveMode:
                    NetworkManager.Instance.WriteSocket(string.Format("friend_room_open [\"{0}\"]", 3));
                    break;
                case MultiMode.Invite:
                    // Only the number pad opens here, so the flag is cleared at once; the join
                    // result arrives through OnFriendRoomJoin.
                    NumberPadUI.InstanceUI();
                    mClickFlag = false;
                    break;
            }
        }

        private void Instance_OnFriendRoomOpen(int returnCode, FriendRoomInfo agr1, string arg2)
        {
            // Replies that arrive while hidden are dropped and leave mClickFlag set until the next
            // OpenPopUI.
            if (IsOpen == false)
            {
                return;
            }
            if (returnCode == (int)ResultCode.SUC)
            {
                UIPanelManager.Open(MultiRoomUI.Instance);
                mClickFlag = false;
            }
            else
            {           
                mClickFlag = false;
                // The error text from the reply is used as a localization key.
                LobbyAlertUI.AddMessage(Localization2.Localize(arg2));
            }
        }

        private void Instance_OnFriendRoomJoin(int returnCode, string roomId, string errMsg)
        {
            if (IsOpen == false)
            {
                return;
            }
            // A failed join shows nothing and leaves the flag unchanged.
            if (returnCode == (int)ResultCode.SUC)
            {
                // Closes the number pad first if it is still open, then opens the room panel.
                if (MonoSingleton<NumberPadUI>.Instance != null && MonoSingleton<NumberPadUI>.Instance.IsOpen == true)
                {
                    UIPanelManager.Close(MonoSingleton<NumberPadUI>.Instance);
                }
                mClickFlag = false;
                UIPanelManager.Open(MultiRoomUI.Instance);
            }

        }

        public void Show(bool show)
        {
            IsOpen = show;
            mAnimator.SetTrigger(show ? mStartHash : mEndHash);
            // Hiding also clears BattlePrepare's HasChildWindow flag.
            if (show == false)
            {
                MonoSingleton<BattlePrepare>.Instance.HasChildWindow = false;
            }
        }
    }
}
