/*
 * Provides the pop-up editor for an existing legion, opened through OpenPopUI with a LegionData as
 * its first argument. Saving sends up to two independent socket requests, one for join type and
 * info and one for name and tag, and only for the parts that changed. Two waiting flags track
 * outstanding replies. Only after every pending reply has succeeded does it write the confirmed
 * values into the shared LegionData, refresh the detail header and reopen the legion panel.
 * mCloseAfterSocket decides whether closing the pop-up shows the view panel again.
 */
using Ixvirex;
using Ixvirex.Networking;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class U_EditorUI : UGUIContainer, IPopPanel
    {
        public InputField NameTextbox;
        public InputField TagTextbox;
        public InputField InfoTextbox;

        public Toggle VerifyCheckbox;
        public Toggle FreeCheckbox;
        public Toggle CloseCheckbox;

        public Button SaveBtn;

        #region Pop UI Implement
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.LEGION_EDITOR_UI; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
            // args[0] is cast with as, so a missing or non-LegionData argument reaches Refresh as
            // null, and Refresh throws when it reads legionData.Name.
            Refresh(args[0] as LegionData);
        }

        public void ClosePopUI()
        {
            IsVisible = false;
            // mCloseAfterSocket is set by Refresh and cleared only when all pending edits succeed,
            // so closing with no change, or before the replies arrive, brings the view panel back.
            if (mCloseAfterSocket) U_Legion.Instance.ViewUI.IsVisible = true;
        }
        #endregion

        /// <summary>
        /// The waiting flags are raised in SaveBtn_Click and lowered by the matching reply handler;
        /// SocketComplete refreshes only when both are down.
        /// </summary>
        bool mWaitSocketInfo = false,mWaitSocketName = false,mCloseAfterSocket;
        LegionData mData;
        /// <summary>
        /// Snapshot of the values shown at Refresh; name and tag changes are detected against
        /// these, while info and type are compared with mData directly.
        /// </summary>
        string mLegionName;
        string mLegionTag;
        string mLegionInfo;

        #region Unity Event
        void Start()
        {
            SaveBtn.onClick.AddListener(SaveBtn_Click);

            Client.Instance.OnEditLegionNameAndTag += Instance_OnEditLegionNameAndTag;
            Client.Instance.OnEditLegionTypeAndInfo += Instance_OnEditLegionTypeAndInfo;
        }

        void OnDestroy()
        {
            Client.Instance.OnEditLegionNameAndTag -= Instance_OnEditLegionNameAndTag;
            Client.Instance.OnEditLegionTypeAndInfo -= Instance_OnEditLegionTypeAndInfo;
        }
        #endregion

        /// <summary>
        /// Refresh the UI content
        /// </summary>
        public void Refresh(LegionData legionData)
        {
            IsVisible = true;
            mCloseAfterSocket = true;
            mData = legionData;
            NameTextbox.text = mLegionName = legionData.Name;
            TagTextbox.text = mLegionTag = legionData.Tag;
            InfoTextbox.text = mLegionInfo = legionData.Info;
            SetUILegionType(legionData.Type);
        }

        #region Event Handle
        void Instance_OnEditLegionNameAndTag(int returnCode, string name, string tag, string errMsg)
        {
            // Cleared before SocketComplete runs so its all-done check counts this reply as
            // finished, even when the reply is a failure.
            mWaitSocketName = false;
            if (mData != null)
            {
                SocketComplete(returnCode, errMsg, () =>
                {
                    mData.Name = name;
                    mData.Tag = tag;
                });
            }
        }

        void Instance_OnEditLegionTypeAndInfo(int returnCode, int type, string info, string errMsg)
        {
            mWaitSocketInfo = false;
            if (mData != null)
            {
                SocketComplete(returnCode, errMsg, () =>
                {
                    mData.Type = (LegionType)type;
                    mData.Info = info;
                });
            }
        }

        /// <summary>
        /// On code 1 the action copies the server-confirmed values into mData, which is the object
        /// DetailUI displays. Example: both parts changed, so two requests go out. The first
        /// success leaves the other flag set and nothing refreshes; the second success sees both
        /// flags clear, refreshes the header and reopens the legion panel. Any other code only
        /// shows errMsg.
        /// </summary>
        void SocketComplete(int returnCode, string errMsg, Action action)
        {
            if (returnCode == 1)
            {
                action();

                if (!mWaitSocketInfo && !mWaitSocketName)
                {
                    mCloseAfterSocket = false;
                    U_Legion.Instance.DetailUI.RefreshInfoOnly();
                    UIPanelManager.OpenAssignPop(U_Legion.Instance.UID);
                }
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
        #endregion

        #region UI Event
        void SaveBtn_Click()
        {
            // Info and type are checked against the current mData, so a change is sent only when
            // the form differs from the data the detail panel holds.
            if (InfoTextbox.text != mData.Info || GetLegionTypeFromUI() != mData.Type)
            {
                mWaitSocketInfo = true;
                NetworkManager.Instance.WriteSocket(Socket.CombineString("edit_legion_type_and_info", ((int)GetLegionTypeFromUI()).ToString(), InfoTextbox.text));
            }

            if (NameTextbox.text != mLegionName || TagTextbox.text != mLegionTag)
            {
                mWaitSocketName = true;
                NetworkManager.Instance.WriteSocket(Socket.CombineString("edit_legion_name_and_tag", NameTextbox.text, TagTextbox.text));
            }

            // The pop-up closes immediately without waiting for replies. If neither branch fired,
            // nothing is sent and mCloseAfterSocket stays true, so the view panel returns.
            UIPanelManager.CloseLast();
        }
        #endregion

        /// <summary>
        /// A type not listed in the switch leaves every toggle as it was.
        /// </summary>
        void SetUILegionType(LegionType type)
        {
            switch (type)
            {
                case LegionType.FreeJoin: FreeCheckbox.isOn = true; break;
                case LegionType.RequireVerify: VerifyCheckbox.isOn = true; break;
                case LegionType.Closed: CloseCheckbox.isOn = true; break;
            }
        }

        /// <summary>
        /// Precedence is free-join first, then verification, and Closed when neither toggle is on.
        /// </summary>
        LegionType GetLegionTypeFromUI()
        {
            if (FreeCheckbox.isOn) return LegionType.FreeJoin;
            else if (VerifyCheckbox.isOn) return LegionType.RequireVerify;
            else return LegionType.Closed;
        }
    }
}
