/*
 * Drives a lobby popup for a friend room, where players on two teams get ready and start a battle.
 * Socket events from Client, subscribed in Awake, bring room snapshots into RefreshRoomInfo. That
 * method stores the local member's record, sets the state of the ready, battle, side, mode and
 * invite buttons, and places members into the two-slot or five-slot team lists through Fill.
 * Button handlers send text commands through NetworkManager, each addressed by the room id shown
 * in m_RoomId, so that label also holds state. When every member is ready and the room qualifies,
 * the Countdown coroutine runs and the owner sends the battle command when it ends.
 */
using Ixvirex.Networking;
using Ixvirex.Tank;
using Ixvirex.Tank.UI.FriendRoom;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 多人對戰房Solo Mode
    /// </summary>
    public class MultiRoomUI : MonoSingleton<MultiRoomUI>, IPopPanel
    {
        /// <summary>
        /// Passed to Resources.Load by InstanceUI, so the prefab must sit under a Resources folder
        /// at this path.
        /// </summary>
        private const string PREFAB_PATH = "Prefab/Lobby3/BattleModeUI/MultiRoomUI";

        /// <summary>
        /// 收到Socket通知時參考用
        /// </summary>
        public static bool MULTI_MODE_CHECK = false;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Text m_RoomId;

        [SerializeField]
        GameObject m_TwoPlayerContainer;
               
        [SerializeField]
        TweenGroupController m_TwoPlayerBackGroundTween;

        [SerializeField]
        GameObject m_FivePlayerContainer;

        [SerializeField]
        TweenGroupController m_FivePlayerBackGroundTween;

        /// <summary>
        /// Slot lists that Fill writes into: team 0 goes to the blue lists and team 1 to the red
        /// lists, using the two-slot or five-slot pair depending on room type.
        /// </summary>
        [SerializeField]
        public List<RoomMemberUI> BluePlayers;

        [SerializeField]
        public List<RoomMemberUI> RedPlayers;

        [SerializeField]
        public List<RoomMemberUI> Blue5Players;

        [SerializeField]
        public List<RoomMemberUI> Red5Players;

        [SerializeField]
        private Button m_InviteBtn;

        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private Button m_ChatBtn;

        [SerializeField]
        private Text m_BattleCountdown;

        [SerializeField]
        private Button m_ChangeSideBtn;

        [SerializeField]
        private Button m_ReadyBtn;

        [SerializeField]
        private Button m_BattleBtn;

        [SerializeField]
        private Button m_GameModeBtn;

        [SerializeField]
        private Text m_GameModeText;

        [SerializeField]
        GameObject m_GameModePanel;

        [SerializeField]
        private Button m_TeamDMBtn;

        [SerializeField]
        private Button m_BloodyBattleBtn;

        [SerializeField]
        DaikonForge.Tween.Components.TweenVector2Property m_HeaderTween;

        [SerializeField]
        DaikonForge.Tween.Components.TweenVector2Property m_FotterTween;

        /// <summary>
        /// The local player's entry from the latest snapshot; it stays null until RefreshRoomInfo
        /// first runs.
        /// </summary>
        private FriendRoomMemberData mData;

        private bool mIsOwner;

        /// <summary>
        /// Copied from mData.Ready on each refresh; it gates the chat button and the side and mode
        /// buttons.
        /// </summary>
        private bool mIReady;

        /// <summary>
        /// Set by auto-join result 2; the next room info snapshot uses it to close BattleMatchUI,
        /// then clears it.
        /// </summary>
        private bool mRoomReady;

        /// <summary>
        /// Lets RefreshRoomInfo know there is a named Countdown coroutine to stop; only those stop
        /// paths and UIclose clear it.
        /// </summary>
        private bool mIsCountdown;

        private int mNowRoomPlayerNum;

        /// <summary>
        /// Blocks repeated side requests for ButtonCDTime seconds; the button's interactable state
        /// is restored separately, by the server's side reply or the next snapshot.
        /// </summary>
        private bool mChangeSideBtnCoolDown;

        private bool mGameModeBtnCoolDown;

        private FriendRoomInfo mNowFriendRoomInfo;

        /// <summary>
        /// True while the chat window was opened from this panel; UIclose then skips sending close
        /// or leave, so the room survives.
        /// </summary>
        public bool GoChat;

        //以此創建按鈕冷卻時間
        public float ButtonCDTime = 1.5f;

        public int RoomPlayerNum { get { return mNowRoomPlayerNum; } }

        //是否為擁有者
        public bool IsOwner { get { return mIsOwner; } }

        #region UI
        //ui ID
        public UIEnum.UI UID { get { return UIEnum.UI.MULTI_ROOM_UI; } }

        /// <summary>
        /// The singleton persists between opens, so the cooldown flags and GoChat are reset here.
        /// Visibility is set last, and handlers that test IsVisible act only after that.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            MULTI_MODE_CHECK = true;
            TweenPlay();
            mChangeSideBtnCoolDown = false;
            mGameModeBtnCoolDown = false;

            GoChat = false;
            IsVisible = true;
        }

        /// <summary>
        /// UIclose runs before hiding because it reads the room id label to address its close or
        /// leave command.
        /// </summary>
        public void ClosePopUI()
        {
            UIclose();
            IsVisible = false;
        }

        /// <summary>
        /// Adds the prefab under the lobby's top UI only when no instance exists yet. The second
        /// null check logs when adding it produced no instance. A missing parent returns before the
        /// panel is hidden.
        /// </summary>
        public static void InstanceUI()
        {
            //尚未實體化
           if (MultiRoomUI.Instance == null)
           {
                //父物件存在
                if (Lobby.Instance != null && Lobby.Instance.UITop != null)
                {
                    //實體化並設置父物件
                    uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load(MultiRoomUI.PREFAB_PATH) as GameObject);
                }
                else
                {
                    Debug.LogError("LobbyCanvas is Null Not Create");
                    return;
                }

                if (MultiRoomUI.Instance == null)
                {
                    Debug.LogError(MultiRoomUI.PREFAB_PATH + "Loading Is Null");
                }
            }
            MultiRoomUI.IsVisible = false;
        }

        /// <summary>
        /// Visibility is the CanvasGroup alpha, not the GameObject's active state, so the panel
        /// keeps receiving socket events while hidden. A missing group counts as hidden.
        /// </summary>
        public static bool IsVisible
        {
            get
            {
                return MultiRoomUI.Instance.m_CanvasGroup != null && MultiRoomUI.Instance.m_CanvasGroup.alpha > 0f;
            }
            private set
            {
                // Interactable and raycast blocking follow the alpha, so a hidden panel cannot
                // take clicks.
                MultiRoomUI.Instance.m_CanvasGroup.alpha = value ? 1f : 0f;
                MultiRoomUI.Instance.m_CanvasGroup.interactable = value;
                MultiRoomUI.Instance.m_CanvasGroup.blocksRaycasts = value;
            }
        }

        #endregion
        #region Unity Event

        /// <summary>
        /// OnDestroy removes exactly these handlers, so Client stops calling into a destroyed
        /// panel.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Client.Instance.OnFriendRoomJoin += Instance_OnFriendRoomJoin;
            Client.Instance.OnFriendRoomOpen += Instance_OnFriendRoomOpen;
            Client.Instance.OnFriendRoomMode += Instance_OnFriendRoomMode;
            Client.Instance.OnFriendRoomSide += Instance_OnFriendRoomSide; 
            Client.Instance.OnFriendRoomInfo += Instance_OnFriendRoomInfo;          
            Client.Instance.OnFriendRoomToLobby += Instance_OnFriendRoomToLobby;
            Client.Instance.OnFriendRoomLeave += Instance_OnFriendRoomLeave;           
            Client.Instance.OnAutoJoin += Instance_OnAutoJoin;

            m_CloseBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                UIPanelManager.Close(MultiRoomUI.Instance);
            });

            m_ChatBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                // Chat is allowed only after the local player is ready.
                if (!mIReady)
                {
                    LobbyAlertUI.AddMessage(Localization2.Localize("team015"));
                }
                else
                {
                    // Set before opening chat, so that a close of this panel while chat is open
                    // does not leave the room.
                    GoChat = true;
                    U_ChatManager.Open(U_ChatManager.SendChannel.World);
                }
            });
            m_InviteBtn.onClick.AddListener(InviteBtn_Click);
            m_ChangeSideBtn.onClick.AddListener(ChangeSideBtn_Click);
            m_ReadyBtn.onClick.AddListener(ReadyBtn_Click);
            m_BattleBtn.onClick.AddListener(BattleBtn_Click);
            m_GameModeBtn.onClick.AddListener(SelectGameModeBtn_Click);
            // Each mode button calls the shared handler with its own GameMode value.
            m_TeamDMBtn.onClick.AddListener(delegate { SelectGameModeHandler(GameMode.Destroy); });
            m_BloodyBattleBtn.onClick.AddListener(delegate{ SelectGameModeHandler(GameMode.BloodyBattle); });          

        }        

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MULTI_MODE_CHECK = false;
            Client.Instance.OnFriendRoomJoin -= Instance_OnFriendRoomJoin;
            Client.Instance.OnFriendRoomOpen -= Instance_OnFriendRoomOpen;
            Client.Instance.OnFriendRoomMode -= Instance_OnFriendRoomMode;
            Client.Instance.OnFriendRoomInfo -= Instance_OnFriendRoomInfo;
            Client.Instance.OnFriendRoomSide -= Instance_OnFriendRoomSide;            
            Client.Instance.OnFriendRoomToLobby -= Instance_OnFriendRoomToLobby;
            Client.Instance.OnFriendRoomLeave -= Instance_OnFriendRoomLeave;
            Client.Instance.OnAutoJoin -= Instance_OnAutoJoin;
        }
        #endregion
        #region TweenClip
        private void TweenPlay()
        {
            m_HeaderTween.Play();
            m_FotterTween.Play();
        }
        private void TweenReset()
        {
        }
        #endregion

        #region private method

        /// <summary>
        /// The owner closes the room and anyone else leaves it. Stopping all coroutines also
        /// cancels the cooldown unlocks and leaves their flags true, which is why OpenPopUI resets
        /// them.
        /// </summary>
        private void UIclose()
        {
            if (GoChat)
            {
                return;
            }

            if (mData != null && mData.IsRoomOwner)
            {
                NetworkManager.Instance.WriteSocket(string.Format("friend_room_close [\"{0}\"]", this.m_RoomId.text));
            }
            else
            {
                NetworkManager.Instance.WriteSocket(string.Format("friend_room_leave [\"{0}\"]", this.m_RoomId.text));
            }

            this.StopAllCoroutines();

            mRoomReady = false;
            mIsCountdown = false;
        }

        /// <summary>
        /// Hands the room id text and the local member's room type to RoomInviteUI.
        /// </summary>
        private void InviteBtn_Click()
        {
            RoomInviteUI.InstanceUI();
            RoomInviteUI.Instance.SetUI(this.m_RoomId.text, this.mData.Type);
        }

        /// <summary>
        /// Asks the server to move the local player to mData.AnotherTeam. The button stays disabled
        /// until Instance_OnFriendRoomSide or RefreshRoomInfo turns it back on.
        /// </summary>
        private void ChangeSideBtn_Click()
        {
            SoundMgr.ClickSound();

            if (mData != null && !mChangeSideBtnCoolDown)
            {
                mChangeSideBtnCoolDown = true;
                StartCoroutine(UnlockChangeSideBtn());

                m_ChangeSideBtn.interactable = false;
                NetworkManager.Instance.WriteSocket(string.Format("friend_room_side [\"{0}\",\"{1}\"]", this.m_RoomId.text, this.mData.AnotherTeam));
            }
        }

        IEnumerator UnlockChangeSideBtn()
        {
            yield return new WaitForSeconds(ButtonCDTime);
            mChangeSideBtnCoolDown = false;
        }

		/// <summary>
		/// Always sends ready value 1; this panel has no unready command. An empty room id label
		/// means no snapshot has arrived yet, so nothing is sent.
		/// </summary>
		private void ReadyBtn_Click()
		{
		    SoundMgr.ClickSound();
            if (!string.IsNullOrEmpty(m_RoomId.text))
            {
                NetworkManager.Instance.WriteSocket(string.Format("friend_room_ready [\"{0}\",\"{1}\"]", this.m_RoomId.text, 1));
            }
        }

        /// <summary>
        /// Called by the owner's button or by Countdown when the timer runs out.
        /// </summary>
        private void BattleBtn_Click()
        {
            SoundMgr.ClickSound();
            NetworkManager.Instance.WriteSocket(string.Format("friend_room_battle [\"{0}\"]", this.m_RoomId.text));
        }

        private void SelectGameModeBtn_Click()
        {
            SoundMgr.ClickSound();
            m_GameModePanel.SetActive(!m_GameModePanel.activeInHierarchy);
        }

        /// <summary>
        /// Toggling here closes the open mode panel. The mode is sent as its integer enum value,
        /// and RefreshRoomInfo sets the mode button's interactable state again.
        /// </summary>
        private void SelectGameModeHandler(GameMode gameMode)
        {
            if (!mGameModeBtnCoolDown)
            {
                mGameModeBtnCoolDown = true;
                StartCoroutine(UnlockGameModeBtn());
                m_GameModeBtn.interactable = false;
                m_GameModePanel.SetActive(!m_GameModePanel.activeInHierarchy);
                NetworkManager.Instance.WriteSocket(string.Format("friend_room_mode [\"{0}\",\"{1}\"]", this.m_RoomId.text, (int)gameMode));
            }
        }

        IEnumerator UnlockGameModeBtn()
        {
            yield return new WaitForSeconds(ButtonCDTime);
            mGameModeBtnCoolDown = false;
        }

        /// <summary>
        /// On success the slots are cleared through the join handler first and then filled from
        /// roomInfo; in the reverse order the clear would wipe the fresh data.
        /// </summary>
        private void Instance_OnFriendRoomOpen(int returnCode, FriendRoomInfo roomInfo, string errMsg)
        {
            if (returnCode == 1)
            {
                Instance_OnFriendRoomJoin(1, roomInfo.RoomId, null);

                RefreshRoomInfo(roomInfo);
            }
            else
            {
                LobbyAlertUI.AddMessage(Localization2.Localize(errMsg));
            }
        }

        /// <summary>
        /// Resets every slot in all four lists to empty with null data; failed joins and hidden
        /// panels change nothing.
        /// </summary>
        private void Instance_OnFriendRoomJoin(int returnCode, string roomId, string errMsg)
        {
            if (!IsVisible)
            {
                return;
            }

            if (returnCode == 1)
            {
                foreach (var player in BluePlayers)
                {
                    player.Refresh(null, string.Empty, false);
                }
                foreach (var player in RedPlayers)
                {
                    player.Refresh(null, string.Empty, false);
                }
                foreach (var player in Blue5Players)
                {
                    player.Refresh(null, string.Empty, false);
                }
                foreach (var player in Red5Players)
                {
                    player.Refresh(null, string.Empty, false);
                }
            }
        }

        private void Instance_OnFriendRoomMode(int returnCode, string errMsg)
        {
            if (returnCode == 0)
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        /// <summary>
        /// Completes the auto-join handshake: the first snapshot after result 2 closes the matching
        /// UI if it is showing.
        /// </summary>
        private void Instance_OnFriendRoomInfo(FriendRoomInfo roomInfo)
        {
            RefreshRoomInfo(roomInfo);

            if (mRoomReady)
            {
                if (BattleMatchUI.Instance != null && BattleMatchUI.IsVisible)
                {
                    UIPanelManager.Close(BattleMatchUI.Instance);
                }
                mRoomReady = false;
            }
        }
        
        /// <summary>
        /// The failure message is shown, yet the button is still restored for a player who is not
        /// ready and kept disabled for one who is.
        /// </summary>
        private void Instance_OnFriendRoomSide(int result, string msg)
        {
            if (result == 0)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize(msg));
            }

            if (!m_ChangeSideBtn.interactable && !mIReady)
            {
                m_ChangeSideBtn.interactable = true;
            }
            else if(mIReady)
            {
                m_ChangeSideBtn.interactable = false;
            }
        }

        /// <summary>
        /// Also acts while the panel is hidden by chat (GoChat true). Only non-owners see the error
        /// text before the panel closes.
        /// </summary>
        private void Instance_OnFriendRoomToLobby(string errMsg)
        {
            if (!IsVisible && !GoChat)
            {
                return;
            }

            if (!mIsOwner)
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
            GoChat = false;
            UIPanelManager.Close(MultiRoomUI.Instance);
        }

        private void Instance_OnFriendRoomLeave(int returnCode)
        {
        }

        /// <summary>
        /// Only result 2 acts: it cancels the countdown, marks the room ready, hides the battle
        /// button and clears the countdown text.
        /// </summary>
        private void Instance_OnAutoJoin(int result, params string[] messages)
        {
            switch (result)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    this.StopAllCoroutines();
                    mRoomReady = true;
                    Utility.SetActive(m_BattleBtn, false);
                    m_BattleCountdown.text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Reads mData.Ready directly, so the snapshot must contain the local account.
        /// </summary>
        private void RefreshRoomInfo(FriendRoomInfo info)
        {
            mNowFriendRoomInfo = info;
            mNowRoomPlayerNum = info.Members.Count;
            this.m_RoomId.text = info.RoomId.ToString();
            this.mIsOwner = info.Owner == Client.Instance.SessionInfo.Account;
            this.mData = info.Members.Find(m => m.Id == Client.Instance.SessionInfo.Account);
            this.mIReady = mData.Ready;
            // The ready button disappears once the player is ready; the battle button shows only
            // for a ready owner.
            Utility.SetActive(this.m_ReadyBtn, !this.mIReady);
            this.m_ReadyBtn.interactable = !this.mIReady;
            Utility.SetActive(this.m_BattleBtn, this.mIsOwner && this.mIReady);

            if (!m_ChangeSideBtn.interactable && !mIReady)
            {
                m_ChangeSideBtn.interactable = true;
            }
            else if (mIReady)
            {
                m_ChangeSideBtn.interactable = false;
            }

            if (!m_GameModeBtn.interactable && !mIReady && mIsOwner)
            {
                m_GameModeBtn.interactable = true;
            }
            else if (mIReady)
            {
                m_GameModeBtn.interactable = false;
            }

            // Team changes are hidden in LegionVsLegion rooms.
            Utility.SetActive(this.m_ChangeSideBtn, info.Type != RoomType.LegionVsLegion);

            // The countdown needs more than one member, all ready, and either a TwoVsTwo room or
            // HaveTwoTeams. Example: two ready members in TwoVsTwo start it, while one member
            // alone stops it.
            if (info.Members.Count > 1)
            {
                if (info.Members.TrueForAll(m => m.Ready))
                {
                    if (info.Type == RoomType.TwoVsTwo || info.HaveTwoTeams())
                    {
                        this.m_BattleBtn.interactable = true;
                        this.m_GameModeBtn.interactable = false;
                        m_ChangeSideBtn.interactable = false;
                        // Started by name so that StopCoroutine("Countdown") in the other branches
                        // can find it.
                        StartCoroutine("Countdown");
                    }
                    else
                    {
                        if (mIsCountdown)
                        {
                            StopCoroutine("Countdown");
                            mIsCountdown = false;
                        }
                        this.m_BattleBtn.interactable = false;
                        this.m_BattleCountdown.text = "";
                        if (m_BattleBtn.isActiveAndEnabled)
                        {
                            // Restores the plain battle label that Countdown overwrote with the
                            // timer.
                            this.m_BattleBtn.GetComponentInChildren<Text>().text = Localization2.Localize("btn053");
                        }
                    }
                }
                else
                {
                    if (mIsCountdown)
                    {
                        StopCoroutine("Countdown");
                        mIsCountdown = false;
                    }
                    this.m_BattleBtn.interactable = false;
                    this.m_BattleCountdown.text = "";
                    if (m_BattleBtn.isActiveAndEnabled)
                    {
                        this.m_BattleBtn.GetComponentInChildren<Text>().text = Localization2.Localize("btn053");
                    }
                }
            }
            else
            {
                if (mIsCountdown)
                {
                    StopCoroutine("Countdown");
                    mIsCountdown = false;
                }
                this.m_BattleBtn.interactable = false;
                this.m_BattleCountdown.text = "";
                if (m_BattleBtn.isActiveAndEnabled)
                {
                    this.m_BattleBtn.GetComponentInChildren<Text>().text = Localization2.Localize("btn053");
                }
            }

            // Null when the owner id is not among the members.
            FriendRoomMemberData owner = info.Members.Find(m => m.Id == info.Owner);

            // 只有自己的小隊的隊長可以邀請好友
            Utility.SetActive(this.m_InviteBtn, owner == null ||
                !(this.mData.Type == RoomType.LegionVsLegion && this.mData.Tag != owner.Tag));

            // Any open mode picker is closed on every snapshot.
            if (m_GameModePanel.activeInHierarchy)
            {
                m_GameModePanel.SetActive(false);
            }

            // This overrides the earlier mode-button assignments: the final value depends only on
            // whether the local account is the owner and the owner is not ready.
            m_GameModeBtn.interactable = owner != null && owner.Id == Client.Instance.SessionInfo.Account && !owner.Ready;
            m_GameModeText.text = GetGameModeText(info.Mode);


            // The unused container is hidden and its background tween reset before the other one
            // plays.
            if (info.Type == RoomType.TwoVsTwo)
            {
                m_FivePlayerContainer.SetActive(false);
                m_FivePlayerBackGroundTween.Reset();
                m_TwoPlayerContainer.SetActive(true);
                m_TwoPlayerBackGroundTween.Play();

                // Members whose Team is neither 0 nor 1 land in no slot.
                this.Fill(info.RoomId, this.mIsOwner, true, this.BluePlayers, info.Members.FindAll(m => m.Team == 0));
                this.Fill(info.RoomId, this.mIsOwner, false, this.RedPlayers, info.Members.FindAll(m => m.Team == 1));
            }
            else
            {
                m_TwoPlayerContainer.SetActive(false);
                m_TwoPlayerBackGroundTween.Reset();
                m_FivePlayerContainer.SetActive(true);
                m_FivePlayerBackGroundTween.Play();

                this.Fill(info.RoomId, this.mIsOwner, true, this.Blue5Players, info.Members.FindAll(m => m.Team == 0));
                this.Fill(info.RoomId, this.mIsOwner, false, this.Red5Players, info.Members.FindAll(m => m.Team == 1));
            }
        }

        /// <summary>
        /// Modes without a localization key fall back to the enum name.
        /// </summary>
        private string GetGameModeText(GameMode gameMode)
        {
            switch (gameMode)
            {
                case GameMode.Destroy:
                    return Localization2.Localize("mod001");
                case GameMode.Melee:
                    return Localization2.Localize("mod002");
                case GameMode.BloodyBattle:
                    return Localization2.Localize("mod006");
                default:
                    return gameMode.ToString();
            }
        }

        /// <summary>
        /// t runs from 10 down to 0 inclusive, which is 11 ticks of one second. The owner sees the
        /// time on the battle button and others see it in the countdown label. mIsCountdown is not
        /// cleared when the timer finishes.
        /// </summary>
        private IEnumerator Countdown()
        {
            mIsCountdown = true;
            var t = 10;
            while (t >= 0)
            {
                string yellowTime = string.Format("<color=#FFFF00>{0}</color>", t);
                if (this.mIsOwner)
                {
                    this.m_BattleBtn.GetComponentInChildren<Text>().text = string.Format("{0}\n{1}", Localization2.Localize("btn053"), yellowTime);
                }
                else
                {
                    this.m_BattleCountdown.text = string.Format(Localization2.Localize("inf091"), yellowTime);
                }
                yield return new WaitForSeconds(1);
                t--;
            }

            // Only the owner sends battle, so the room receives a single command.
            if (this.mIsOwner)
            {
                this.BattleBtn_Click();
            }
        }

        /// <summary>
        /// Two passes keep members in the slot they held last time, using Used flags on both slots
        /// and member records. Example: slots [A, empty, B] with data [B, C]. Pass one keeps B in
        /// slot 2; pass two puts C in slot 0 and clears slot 1, giving [C, empty, B]. Members
        /// beyond the slot count are not shown.
        /// </summary>
        private void Fill(string roomId, bool kickPrivilege, bool blueSet, List<RoomMemberUI> players, List<FriendRoomMemberData> data)
        {
            /*
             * 先换回上次位置
             */
            for (int i = 0; i < players.Count; i++)
            {
                players[i].Used = false;
                if (!string.IsNullOrEmpty(players[i].Id))
                {
                    var find = data.Find(m => m.Id == players[i].Id);
                    if (find != null)
                    {
                        // The flag is written onto the member record itself, so pass two skips it.
                        find.Used = true;
                        players[i].Refresh(find, roomId, kickPrivilege);
                        players[i].Used = true;
                    }
                }
            }

            /*
             * 在没有使用的位子放入剩下的角色
             */
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Used)
                {
                    continue;
                }
                // When no unused member remains, Refresh receives null and the slot shows as
                // empty.
                var findUsedUp = data.Find(m => m.Used == false);
                if (findUsedUp != null)
                {
                    findUsedUp.Used = true;
                }
                players[i].Refresh(findUsedUp, roomId, kickPrivilege);
                players[i].Used = true;
            }
        }

        #endregion
    }
}
