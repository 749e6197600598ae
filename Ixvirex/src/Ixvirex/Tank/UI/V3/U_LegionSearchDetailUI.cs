/*
 * Shows a legion picked from search results: header text, member list, join button and the viewing
 * player's position, and keeps the member list current from Client events. Refresh stores the
 * LegionData the other handlers work on, while RefreshInfoOnly redraws just the header. Apply
 * results re-request legion info, and personnel changes edit member positions in place and resort
 * the list. Legion chat notices either re-request data or are fed into the personnel-change
 * handler. Closing reshows the search panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionSearchDetailUI : UGUIContainer, IPopPanel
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
        LegionData mData;
        LegionMemberData mMyself;
        /// <summary>
        /// When true, the personnel-change and chat handlers ignore their events.
        /// </summary>
        public bool ReadOnly = false;
        [NonSerialized]
        public bool IsLeader = false;
        [NonSerialized]
        public bool RequestDataOnShow = false;
        public UIEnum.UI UID { get { return UIEnum.UI.LEGION_SEARCH_DETAIL; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
        }

        public void ClosePopUI()
        {
            UGUISingleton<U_Legion>.Instance.SearchUI.SearchPanel.IsVisible = true;
            IsVisible = false;
        }

        private void Start()
        {
            JoinBtn.onClick.AddListener(JoinBtn_Click);

            Client.Instance.OnApplyLegion += Instance_OnApplyLegion;
            Client.Instance.OnLegionPersonnelChanges += Instance_OnLegionPersonnelChanges;
            Client.Instance.OnChannelInfo += Instance_OnChannelInfo;
        }

        private void OnDestroy()
        {
            Client.Instance.OnApplyLegion -= Instance_OnApplyLegion;
            Client.Instance.OnLegionPersonnelChanges -= Instance_OnLegionPersonnelChanges;
            Client.Instance.OnChannelInfo -= Instance_OnChannelInfo;
        }

        private void Instance_OnApplyLegion(int returnCode, int action, string account, string errMsg)
        {
            if (false == IsVisible)
            {
                return;
            }

            if (1 == returnCode)
            {
                // For the player's own account, action 4 (what the kick and leave buttons send)
                // drops mData so later personnel events are ignored, and action 3 (what JoinBtn
                // sends) clears the stored LAST_REJECT_ID. Every success then re-requests legion
                // info.
                if (account == Client.Instance.SessionInfo.Account)
                {
                    if (4 == action)
                    {
                        mData = null;
                    }
                    else if( 3 == action)
                    {
                        AccountPrefs.SetString("LAST_REJECT_ID", string.Empty);
                    }
                }
                NetworkManager.Instance.WriteSocket("get_legion_info");
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        private void Instance_OnLegionPersonnelChanges(int returnCode, string account, int position, string errMsg)
        {
            if (ReadOnly || null == mData)
            {
                return;
            }

            if (1 == returnCode)
            {
                // Accounts not in the cached member list are ignored.
                LegionMemberData memberData = mData.Members.Find(m => m.Account == account);

                if (null == memberData)
                {
                    return;
                }
                // 職位為隊長時連隊長職位一起修改
                if (1 == position)
                {
                    LegionMemberData leader = mData.Members.Find(m => m.Position == LegionMemberData.LegionPosition.Leader);
                    if (null != leader)
                    {
                        leader.Position = LegionMemberData.LegionPosition.CoLeader;
                        if (leader.Account == Client.Instance.SessionInfo.Account)
                        {
                            IsLeader = false;
                            CurrentPosition.text = leader.GetPositionString();
                        }
                    }
                }
                // 修改單一成員職位
                memberData.Position = (LegionMemberData.LegionPosition)position;

                // For the player's own change, IsLeader follows the new value and the settings
                // button stays hidden.
                if( account == Client.Instance.SessionInfo.Account)
                {
                    IsLeader = (1 == position);

                    Utility.SetActive(SettingBtn, false);
                    CurrentPosition.text = memberData.GetPositionString();
                }

                // After resorting, visible cells are redrawn in place from their
                // VirtualScrollItemIndex; cells with index -1 or past the end of the list are
                // skipped.
                mData.SortMembers();
                ScrollPanel.Cells.ForEach(c =>
                {
                    var item = c.GetComponent<U_LegionMemberItem>();
                    if (null != item && -1 < item.VirtualScrollItemIndex && item.VirtualScrollItemIndex < mData.Members.Count)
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

        private void Instance_OnChannelInfo(ChatVO chat)
        {
            if (!ReadOnly && 
                !IsLeader &&
                Channel.Legion == chat.ChatChannel)
            {
                // Join and leave notices refetch only when the panel is visible; otherwise
                // RequestDataOnShow records them. NewPosition is replayed through the personnel
                // handler with code 1, so that handler's error branch isn't reached.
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

        private void JoinBtn_Click()
        {
            SoundMgr.ClickSound();
            // Right after quitting, joining waits for JoinNextLegionTime, measured on
            // realtimeSinceStartup. For example, 500 against 440 leaves 60 seconds, which is shown
            // in a message, and nothing is sent.
            if(LegionStatus.JustQuit == UGUISingleton<U_Legion>.Instance.LegionStatus)
            {
                float remain = UGUISingleton<U_Legion>.Instance.JoinNextLegionTime - Time.realtimeSinceStartup;
                if (remain > 0)
                {
                    string timeString = CountdownLabel.GetRemainTimeString(remain);
                    LobbyAlertUI.AddMessage(string.Format(dfGuiTools.GetLang("lgn042"), timeString));
                    return;
                }
            }
            // Sends action 3 with the player's own account, using mData from the last Refresh.
            NetworkManager.Instance.WriteSocket(string.Format("apply_legion [\"{0}\",\"{1}\",\"{2}\"]", mData.Id, 3, Client.Instance.SessionInfo.Account));
        }

        public void RefreshInfoOnly()
        {
            // Does nothing until Refresh has stored data.
            if( null == mData)
                return;

            IsVisible = true;
            Name.text = string.Format("[{0}] {1}", mData.Tag, mData.Name);
            Id.text = dfGuiTools.GetLang("lgn001") + " " + mData.Id;
            Info.text = mData.Info;
            Score.text = mData.Score.ToString();
            MemberNum.text = string.Concat(mData.Number, "/", mData.Max);
            Type.text = mData.GetTypeString();
        }

        /// <summary>
        /// Expects a non-null legion with a Members list. IsLeader is true only when the player's
        /// own entry has the Leader position.
        /// </summary>
        public void Refresh(LegionData legion)
        {
            IsVisible = true;
            mData = legion;
            RefreshInfoOnly();
            mMyself = legion.Members.Find(m => m.Account == Client.Instance.SessionInfo.Account);
            IsLeader = (null != mMyself && LegionMemberData.LegionPosition.Leader == mMyself.Position);
            Utility.SetActive(SettingBtn, false);

            LegionStatus status = UGUISingleton<U_Legion>.Instance.LegionStatus;
            // Join is offered only in the NoLegion, JustQuit or Reject status.
            Utility.SetActive(JoinBtn, ( LegionStatus.NoLegion == status || 
                                         LegionStatus.JustQuit == status ||
                                         LegionStatus.Reject == status ));

            // The position row appears only when the player is a member of this legion.
            Utility.SetActive(CurrentPosition.transform.parent, null != mMyself);
            CurrentPosition.text = null != mMyself ? mMyself.GetPositionString() : string.Empty;
            
            Utility.SetActive(ScrollPanel, true);

            ScrollPanel.Virtualize(legion.Members, true);
        }
    }
}
