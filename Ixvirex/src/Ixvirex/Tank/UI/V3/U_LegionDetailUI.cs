/*
 * Shows one legion's header and its virtualized member list. The same panel serves the player's
 * own legion and a legion they may join. Refresh sets everything from a LegionData, and
 * RefreshInfoOnly redraws just the header. Apply results, personnel changes and legion chat
 * commands either refetch legion info or patch member positions in place. IsLeader is read by
 * member rows to gate their manage buttons, and RequestDataOnShow is read by the main panel's tab
 * handler.
 */
using Ixvirex;
using Ixvirex.Networking;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionDetailUI : UGUIContainer
    {
        public Text Name;
        public Text Id;
        public Text Info;
        public Text Score;
        public Text MemberNum;
        public Text Type;
        public Text CurrentPosition;
        public Button SettingBtn;
        public Button JoinBtn;
        public UGUIClipHelpper ScrollPanel;
        public U_MemberManagement ManagementUI;
        LegionData mData;
        LegionMemberData mMyself;

        /// <summary>
        /// Runtime-only state that Unity does not serialize. IsLeader controls SettingBtn here and
        /// ManageBtn in each member row.
        /// </summary>
        [NonSerialized]
        public bool IsLeader;
        [NonSerialized]
        public bool RequestDataOnShow;

        #region Unity Event

        void Start()
        {
            SettingBtn.onClick.AddListener(SettingBtn_Click);
            JoinBtn.onClick.AddListener(JoinBtn_Click);

            Client.Instance.OnApplyLegion += Instance_OnApplyLegion;
            Client.Instance.OnLegionPersonnelChanges += Instance_OnLegionPersonnelChanges;
            Client.Instance.OnChannelInfo += Instance_OnChannelInfo;
        }

        void OnDestroy()
        {
            Client.Instance.OnApplyLegion -= Instance_OnApplyLegion;
            Client.Instance.OnLegionPersonnelChanges -= Instance_OnLegionPersonnelChanges;
            Client.Instance.OnChannelInfo -= Instance_OnChannelInfo;
        }
        #endregion

        #region Event Handle
        void Instance_OnApplyLegion(int returnCode, int action, string account, string errMsg)
        {
            // Results arriving while the panel is hidden are ignored, including errors.
            if (!IsVisible)
            {
                return;
            }
            if (returnCode == 1)
            {
                // For the player's own account, action 4 drops the cached legion and action 3
                // clears the stored rejection id. JoinBtn_Click sends action 3, so re-applying
                // lets a later rejection from the same legion show again. Every success then
                // refetches legion info.
                if (account == Client.Instance.SessionInfo.Account)
                {
                    if (action == 4)
                    {
                        mData = null;
                    }
                    else if (action == 3)
                    {
                        AccountPrefs.SetString(U_Legion.LAST_REJECT_ID, string.Empty);
                    }
                }
                NetworkManager.Instance.WriteSocket("get_legion_info");
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        void Instance_OnLegionPersonnelChanges(int returnCode, string account, int position, string errMsg)
        {
            // Without a loaded legion there is no member list to patch.
            if (mData == null)
            {
                return;
            }

            if (returnCode == 1)
            {
                LegionMemberData data = mData.Members.Find(m => m.Account == account);
                if (data == null)
                {
                    return;
                }
                // Position code 1 first moves whoever is Leader down to CoLeader, so after the
                // target takes the new position at most one member holds Leader.
                if (position == 1)
                {
                    LegionMemberData co = mData.Members.Find(m => m.Position == LegionMemberData.LegionPosition.Leader);
                    if (co != null) co.Position = LegionMemberData.LegionPosition.CoLeader;
                }
                data.Position = (LegionMemberData.LegionPosition)position;
                LegionMemberData leader = mData.Members.Find(m => m.Position == LegionMemberData.LegionPosition.Leader);
                // Leadership is recomputed from the updated list, so promoting someone else hides
                // SettingBtn for the former leader.
                IsLeader = leader != null && leader.Account == Client.Instance.SessionInfo.Account;
                Utility.SetActive(SettingBtn, IsLeader);

                LegionMemberData myself = mData.Members.Find(m => m.Account == Client.Instance.SessionInfo.Account);
                if (myself != null)
                {
                    CurrentPosition.text = myself.GetPositionString();
                }
                // After sorting, only the visible rows are rebound by their item index. Rows whose
                // index is -1 or past the member count are skipped.
                mData.SortMembers();
                ScrollPanel.Cells.ForEach(c => 
                {
                    U_LegionMemberItem item = c.GetComponent<U_LegionMemberItem>();
                    if (item != null && item.VirtualScrollItemIndex > -1 && item.VirtualScrollItemIndex < mData.Members.Count)
                    {
                        item.Refresh(mData.Members[item.VirtualScrollItemIndex]);
                    }
                });
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        void Instance_OnChannelInfo(ChatVO chat)
        {
            // Only non-leaders react to legion chat commands. Join and Leave refetch now if
            // visible, otherwise they set RequestDataOnShow so the Legion tab fetches later.
            // NewPosition is applied locally through the personnel handler, with chat.Uid as the
            // account.
            if (!IsLeader && chat.ChatChannel == Channel.Legion)
            {
                switch (chat.ChatCmdKey)
                {
                    case ChatVO.CmdKey.Join:
                    case ChatVO.CmdKey.Leave:
                        if (IsVisible)
                        {
                            NetworkManager.Instance.WriteSocket("get_legion_info");
                        }
                        else
                        {
                            RequestDataOnShow = true;
                        }
                        break;

                    case ChatVO.CmdKey.NewPosition:
                        Instance_OnLegionPersonnelChanges(1, chat.Uid, chat.NewPosition, null);
                        break;
                }
            }
        }
        #endregion

        #region Button Event
        void SettingBtn_Click()
        {
            SoundMgr.ClickSound();
            // The detail panel hides itself and opens the view panel with the current legion data.
            IsVisible = false;
            UIPanelManager.Open(U_Legion.Instance.ViewUI, false, mData);
        }

        void JoinBtn_Click()
        {
            SoundMgr.ClickSound();

            // After leaving a legion, applying is blocked until JoinNextLegionTime. The remaining
            // seconds are formatted into the localized countdown message.
            if (U_Legion.Instance.LegionStatus == LegionStatus.JustQuit)
            {
                float time = U_Legion.Instance.JoinNextLegionTime - Time.realtimeSinceStartup;
                if (time > 0)
                {
                    LobbyAlertUI.AddMessage(string.Format(dfGuiTools.GetLang("lgn042"), CountdownLabel.GetRemainTimeString(time)));
                    return;
                }
            }
            // Sends the legion id, action 3 and the player's account as a JSON-style string array;
            // action 3 is the value Instance_OnApplyLegion treats as the player's own apply.
            NetworkManager.Instance.WriteSocket(string.Format("apply_legion [\"{0}\",\"{1}\",\"{2}\"]", mData.Id, 3, Client.Instance.SessionInfo.Account));
        }

        #endregion

        /// <summary>
        /// Does nothing when no legion is loaded. Otherwise it makes the panel visible and redraws
        /// only the header, which the editor calls after a successful save.
        /// </summary>
        public void RefreshInfoOnly()
        {
            if (mData == null)
            {
                return;
            }
            IsVisible = true;
            Name.text = string.Format("[{0}] {1}", mData.Tag, mData.Name);
            Id.text = dfGuiTools.GetLang("lgn001") + " " + mData.Id;
            Info.text = mData.Info;
            Score.text = mData.Score.ToString();
            MemberNum.text = mData.Number + "/" + mData.Max;
            Type.text = mData.GetTypeString();
        }

        public void Refresh(LegionData legion)
        {
            ManagementUI.IsVisible = false;
            IsVisible = true;
            mData = legion;
            RefreshInfoOnly();
            mMyself = legion.Members.Find(m => m.Account == Client.Instance.SessionInfo.Account);
            IsLeader = mMyself != null && mMyself.Position == LegionMemberData.LegionPosition.Leader;
            Utility.SetActive(SettingBtn, IsLeader);
            LegionStatus cur = U_Legion.Instance.LegionStatus;
            // The join button appears only for statuses with no current membership.
            Utility.SetActive(JoinBtn, cur == LegionStatus.NoLegion || cur == LegionStatus.JustQuit || cur == LegionStatus.Reject);
            // The position row is hidden when the player is not among the members.
            Utility.SetActive(CurrentPosition.transform.parent, (mMyself != null));
            CurrentPosition.text = mMyself != null ? mMyself.GetPositionString() : string.Empty;
            Utility.SetActive(ScrollPanel, true);
            ScrollPanel.Virtualize(legion.Members, true);
        }

        public void ManageMember(RectTransform sender, LegionMemberData data)
        {
            // Uses mMyself captured at the last Refresh, not the IsLeader field that personnel
            // changes update.
            bool isLeader = mMyself != null && mMyself.Position == LegionMemberData.LegionPosition.Leader;
            ManagementUI.Refresh(sender, mData.Id, isLeader, data);
        }
    }
}
