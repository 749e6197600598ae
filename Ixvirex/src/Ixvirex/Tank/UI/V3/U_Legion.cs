/*
 * Acts as the singleton root panel for legion features, loaded from a prefab on first Open and
 * managed as a pop panel by UIPanelManager. OpenPopUI picks the Legion or search tab from a page
 * argument. The tab-change handler sends the request each page needs and records CurrentPageType.
 * The get-legion-info reply sets LegionStatus and shows exactly one sub-panel set: create,
 * waiting, rejected or detail. It also stores the session's legion id, tag and position. Mission
 * and reward replies refresh the mission list while the mission page is open.
 */
using Ixvirex;
using Ixvirex.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class U_Legion : UGUISingleton<U_Legion>, IPopPanel
    {
        /// <summary>
        /// 作為記錄上一次拒絕X的軍團ID
        /// </summary>
        public const string LAST_REJECT_ID = "LAST_REJECT_ID";

        #region Variables

        private const string PREFAB = "UGUIPrefab/UI/LegionContainer";

        public UGUITab Tabstrip;
        
        public U_Create CreateUI;
        public UGUIContainer MsgPanel;
        public U_Verifying VerifyingUI;
        public U_Rejected RejectedUI;
        public U_View ViewUI;
        public U_LegionDetailUI DetailUI;

        public UGUIContainer MissionPanel;
        public UGUIClipHelpper MissionClip;

        public UGUITabButton MissionBtn;
        public UGUITabButton TournaBtn;
        public UGUITabButton RankBtn;
        public U_Search SearchUI;
        public U_LegionTournament Tournament;
        public U_LegionRankManager RankManager;

        public Image MissionNotification;

        /// <summary>
        /// Absolute time in Time.realtimeSinceStartup seconds after which joining is allowed again;
        /// JoinBtn_Click in the detail panel compares against it.
        /// </summary>
        public float JoinNextLegionTime;

        public LegionStatus LegionStatus;

        LegionData mLegionData;
        Action mCloseCallback;

        #endregion 

        #region Property

        /// <summary>
        /// Member order matches the tab page numbers (Legion 0, Rank 1, Tournament 2, Mission 3,
        /// Serach 4), which is why the literals 0 and 4 stand for the Legion and search tabs
        /// elsewhere.
        /// </summary>
        public enum PageType { Legion, Rank, Tournament ,Mission ,Serach}
        public PageType CurrentPageType;
        #endregion

        #region Open

        public static void Open(bool search = false)
        {
            // The prefab is instantiated under the lobby's top UI layer only when no instance
            // exists; later calls reuse it.
            if (Instance == null) uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load<GameObject>(PREFAB));
            // Passed through UIPanelManager as args[0] of OpenPopUI: 1 opens the search tab, 0 the
            // Legion tab.
            var path = search ? 1 : 0;
            Debug.Log(Instance+" : "+Instance.UID);
            UIPanelManager.OpenAfterRemoveAll(Instance, path);
        }

        #endregion

        #region Pop UI Implement

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.LEGION; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // args[0] must be a boxed int; any other type makes this unboxing cast throw.
            bool search = (int)args[0] == 1;
            IsVisible = true;
            MissionNotification.enabled = Client.Instance.SessionInfo.LegionNotification;
            GroupContainer.transform.SetAsFirstSibling();
            // These flags make the next switch to the search or Legion tab fetch fresh data.
            SearchUI.ShowRecommendLegion = true;
            DetailUI.RequestDataOnShow = true;
            if (search)
            {
                // When the target tab is already open, the request is sent directly instead of
                // reopening the tab.
                if (Tabstrip.NowOpenPage == (int)PageType.Serach)
                {
                    SearchUI.RequestRecommendLegion();
                }
                else
                {
                    Instance.Tabstrip.Open((int)PageType.Serach, true);
                }
            }
            else
            {
                if (Tabstrip.NowOpenPage == 0)
                {
                    Instance.RequestData();
                }
                else
                {
                    Instance.Tabstrip.Open(0, true);
                }
            }
            // "0" is the legion id stored when the player has no legion, so the mission tab is
            // hidden in that case.
            Utility.SetActive(MissionBtn, Client.Instance.SessionInfo.LegionID != "0");
        }

        public void ClosePopUI()
        {
            IsVisible = false;
        }

        #endregion

        #region Unity Event

        protected override void Awake()
        {
            base.Awake();

            // Each tab switch reopens this panel as the assigned pop and sends only the request
            // for the page being entered. The Legion tab fetches only while
            // DetailUI.RequestDataOnShow is set.
            Instance.Tabstrip.OnTabChanged += (btn) =>
            {
                UIPanelManager.OpenAssignPop(U_Legion.Instance.UID);
                if (btn.PageNum == (int)PageType.Legion && DetailUI.RequestDataOnShow)
                {
                    NetworkManager.Instance.WriteSocket("get_legion_info");
                }

                if (btn.PageNum == (int)PageType.Serach && SearchUI.ShowRecommendLegion)
                {
                    SearchUI.RequestRecommendLegion();
                }
                if (btn.PageNum == (int)PageType.Mission)
                {
                    RreshMission();
                }
                if (btn.PageNum == (int)PageType.Rank)
                {
                    RankManager.Refresh();
                }
                if (btn.PageNum == (int)PageType.Tournament)
                {
                    Tournament.Refresh();
                }
                CurrentPageType = (PageType)btn.PageNum;
            };

            Client.Instance.OnGetLegionInfo += Instance_OnGetLegionInfo;
            Client.Instance.OnLegionMission += Instance_OnLegionMission;
            Client.Instance.OnGetLegionReward += Instance_OnGetLegionReward;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Client.Instance.OnGetLegionInfo -= Instance_OnGetLegionInfo;
            Client.Instance.OnLegionMission -= Instance_OnLegionMission;
            Client.Instance.OnGetLegionReward -= Instance_OnGetLegionReward;
        }

        #endregion

        #region Event Handle

        public void Instance_OnGetLegionInfo(int returnCode, string errMsg, object legionData)
        {
            // Replies other than code 3 are dropped unless the Legion page is current. Code 0 is a
            // server error.
            if (returnCode != 3 && U_Legion.Instance.CurrentPageType != PageType.Legion)
            {
                return;
            }
            if (returnCode == 0)
            {
                LobbyAlertUI.AddSocketError(errMsg);
                return;
            }
            // The return code is used directly as the LegionStatus value, so the two share one
            // numbering.
            bool hasLegion = returnCode == (int)LegionStatus.InLegion;
            Utility.SetActive(MissionBtn, hasLegion);
            Utility.SetActive(TournaBtn, hasLegion);
            Utility.SetActive(RankBtn, hasLegion);
            DetailUI.RequestDataOnShow = false;
            Canvas.ForceUpdateCanvases();
            LegionStatus = (LegionStatus)returnCode;
            // Opens the Legion tab when in a legion or awaiting verification, otherwise the search
            // tab (4).
            Tabstrip.Open(hasLegion || LegionStatus == LegionStatus.WaitForVerifing ? 0 : 4, true);
            CreateUI.IsVisible = LegionStatus == LegionStatus.NoLegion || LegionStatus == LegionStatus.JustQuit;
            ViewUI.IsVisible = false;
            MsgPanel.IsVisible = LegionStatus == LegionStatus.WaitForVerifing || LegionStatus == LegionStatus.Reject;
            VerifyingUI.IsVisible = LegionStatus == LegionStatus.WaitForVerifing;
            RejectedUI.IsVisible = LegionStatus == LegionStatus.Reject;
            DetailUI.IsVisible = LegionStatus == LegionStatus.InLegion;
            // Session legion info is first reset to id "0", empty tag and position 0; only the
            // InLegion branch writes real values.
            Client.Instance.SessionInfo.SetLegionIdPosition("0",string.Empty, 0);

            switch (LegionStatus)
            {
                case LegionStatus.InLegion:
                    mLegionData = new LegionData(legionData);
                    // Own position comes from the member whose account matches the session; if no
                    // member matches, the position is None.
                    LegionMemberData myself = mLegionData.Members.Find(m => m.Account == Client.Instance.SessionInfo.Account);
                    LegionMemberData.LegionPosition position = myself != null ? myself.Position : LegionMemberData.LegionPosition.None;
                    Client.Instance.SessionInfo.SetLegionIdPosition(mLegionData.Id,mLegionData.Tag, (int)position);
                    DetailUI.Refresh(mLegionData);
                    break;

                case LegionStatus.NoLegion:
                    mLegionData = null;
                    CreateUI.Refresh();
                    break;

                case LegionStatus.JustQuit:
                    mLegionData = null;
                    // The server gives the remaining wait in seconds under "time". Example:
                    // realtime 100 and time 3600 make joining allowed once realtime passes 3700.
                    JoinNextLegionTime = Time.realtimeSinceStartup + Utility.GetIntValue((Dictionary<string, object>)legionData, "time");
                    CreateUI.Refresh();
                    break;

                case LegionStatus.WaitForVerifing:
                    mLegionData = new LegionData(legionData);
                    VerifyingUI.Refresh(mLegionData);
                    break;

                case LegionStatus.Reject:
                    mLegionData = new LegionData(legionData);
                    // A rejection from the same legion already recorded is not shown again. The
                    // handler re-runs itself with code 1 and no data, rebuilding the panel as that
                    // status.
                    if (AccountPrefs.GetString(LAST_REJECT_ID, string.Empty) == mLegionData.Id)
                    {
                        Instance_OnGetLegionInfo(1, null, null);
                        return;
                    }
                    RejectedUI.Refresh(mLegionData.Name,mLegionData.Id);
                    break;
            }
            // One-time notice per account. The PlayerPrefs flag is set only by the dialog's
            // confirm callback, so the notice keeps appearing until the player confirms it.
            if (hasLegion && PlayerPrefs.GetInt("LegionScoreChange_Info" + Client.Instance.SessionInfo.Account, 0) == 0)
            {
                CheckBoxUI.OpenUI(Localization2.Localize("lgn075"), Localization2.Localize("lgn076"), () => { PlayerPrefs.SetInt("LegionScoreChange_Info" + Client.Instance.SessionInfo.Account, 1); }, Localization2.Localize("btn001"), TextAnchor.MiddleCenter);
            }
        }

        void Instance_OnLegionMission()
        {
            // Mission data that arrives while another page is open is ignored; entering the
            // mission tab requests it again.
            if (CurrentPageType != PageType.Mission)
                return;
            Lobby.GetExclamationPrompt();
            MissionPanel.IsVisible = true;
            MissionClip.Virtualize(Client.Instance.LegionMission, true);
        }

        void Instance_OnGetLegionReward(int returnCode, string msg)
        {
            if (returnCode == 0)
            {
                LobbyAlertUI.AddSocketError(msg);
            }
            else
            {
                // After a successful claim, RreshMission is passed as the reward window's
                // callback, so the mission list is re-requested.
                U_RewardUI.Open(RreshMission, string.Empty, null);
            }
        }

        private void RreshMission()
        {
            NetworkManager.Instance.WriteSocket("legion_mission_show_info");
        }
        #endregion

        void RequestData()
        {
            NetworkManager.Instance.WriteSocket("get_legion_info");
        }
    }
}
