/*
 * Renders one row of a virtual-scrolling chat list from a ChatVO, choosing one of three nested
 * layers by the message's command key. Ordinary messages and legion join or leave notices use the
 * chat layer, legion applications use an agree/reject box, and team invites use an invite box.
 * Refresh first hides every layer and restores the row height, then fills the matching layer, so a
 * recycled row keeps nothing from its previous message. The apply and invite buttons send socket
 * commands built from the stored applicant uid or room id, while Ignore removes the message
 * through ChatManager.
 */
using System;
using Ixvirex.Tank.UI.FriendRoom;
using Ixvirex.Networking;

using UnityEngine;

[NullCheckable]
public class ChatItem : MonoBehaviour, IDFVirtualScrollingTile
{
    [Serializable]
    public class ChatLayer
    {
        [Serializable]
        public class TitleClass
        {
            public dfPanel  ThisPanel;
            public dfSprite Flag;
            public dfLabel  Nick;
        }

        public dfPanel    ThisPanel;
        public Color32    MyTextColor;
        public Color32    OtherTextColor;
        public TitleClass MyInfo;
        public TitleClass OtherInfo;
        public dfLabel    MsgLabel;

        /// <summary>
        /// A message counts as the player's own when its nickname equals the session nickname. Own
        /// messages use MyInfo, right alignment and MyTextColor; all others use OtherInfo, left
        /// alignment and OtherTextColor.
        /// </summary>
        public void ChatInfo(string country, string nickName, string legion)
        {
            ThisPanel.Show();

            bool isMyTextColor = nickName == Client.Instance.SessionInfo.Nickname;
            var info = (isMyTextColor) ? MyInfo : OtherInfo;
            MyInfo.ThisPanel.IsVisible = isMyTextColor;
            OtherInfo.ThisPanel.IsVisible = !isMyTextColor;
            MsgLabel.TextAlignment = (isMyTextColor) ? TextAlignment.Right : TextAlignment.Left;
            MsgLabel.Color = (isMyTextColor) ? MyTextColor : OtherTextColor;
            
            FlagTools.SetFlag(info.Flag, country);

            // The legion name goes before the nickname only when it is non-empty.
            info.Nick.Text = (string.IsNullOrEmpty(legion))? string.Empty : string.Format("{0}", legion);
            info.Nick.Text += nickName;
        }

        /// <summary>
        /// Used for join and leave notices. Reset hides both title bars, so only the centred text
        /// remains.
        /// </summary>
        public void LegionSystemInfo(string msg)
        {
            Reset();
            ThisPanel.Show();
            MsgLabel.Text = msg;
            MsgLabel.TextAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// Restores DefaultSize, initially 610 by 100, on both this panel and its parent row.
        /// </summary>
        public void Reset()
        {  
            ThisPanel.Hide();
            ThisPanel.Size = DefaultSize;
            ThisPanel.Parent.Size = ThisPanel.Size;
            MyInfo.ThisPanel.Hide();
            OtherInfo.ThisPanel.Hide();
        }
    }

    [Serializable]
    public class CheckLayer
    {
        public dfPanel    ThisPanel;
        public dfButton   AgreeBtn;
        public dfButton   RejectBtn;

        public dfSprite   Flag;       
        public dfLabel    TimeLabel;
        public dfLabel    MsgLabel;
        public string     Uid;

        public void Initial()
        {
            RejectBtn.Click += RejectSendSocket;
            AgreeBtn.Click += AgreeSendSocket;
        }

        public void OnDestory()
        {
            RejectBtn.Click -= RejectSendSocket;
            AgreeBtn.Click -= AgreeSendSocket;
        }

        public void SetCheckBox(ChatVO vo)
        {
            ThisPanel.Show();
            // Year-month-day followed by the abbreviated day name in the current culture.
            TimeLabel.Text = vo.Time.ToString("yyyy-MM-dd ddd");
            MsgLabel.Text = string.Format(dfGuiTools.GetLang("lgn051"), vo.NickName);
            Uid = vo.Uid;
        }

        /// <summary>
        /// Both replies send the stored applicant Uid with a code: 2 for reject, 1 for agree.
        /// </summary>
        public void RejectSendSocket(dfControl control, dfMouseEventArgs mouseEvent)
        {
            NetworkManager.Instance.WriteSocket(string.Format("check_legion_apply [\"{0}\",2]", Uid));
        }

        public void AgreeSendSocket(dfControl control, dfMouseEventArgs mouseEvent)
        {
            NetworkManager.Instance.WriteSocket(string.Format("check_legion_apply [\"{0}\",1]", Uid));
        }      
    }

    [Serializable]
    public class InviteLayer
    {
        public dfPanel  ThisPanel;
        public dfButton AgreeBtn;
        public dfButton IgnoreBtn;
        public dfLabel  SocketLabel;
        public dfLabel  MsgLable;
        private string  mRoomId;

        public void Initial()
        {
            AgreeBtn.Click += AgreeSendSocket;
            AgreeBtn.IsVisible = true;
        }

        public void SetInviteBox(string legionId, string nickName, string roomId, int roomType)
        {
            ThisPanel.Show();
            mRoomId = roomId;
            string msg = string.Empty;
            // Room types without a case fall back to a fixed literal message.
            switch ((RoomType)roomType) {
                case RoomType.TwoVsTwo:
                    msg = dfGuiTools.GetLang("team011");
                    break;
                case RoomType.FiveVsFive:
                    msg = dfGuiTools.GetLang("team012");
                    break;
                case RoomType.LegionVsLegion:
                    msg = dfGuiTools.GetLang("team010");
                    break;
                default:
                    msg = "沒有此模式的邀請";
                    break;
            }

            // The nickname sits inside a dfGUI colour tag between the legion id and the mode text.
            MsgLable.Text = string.Format("{0}[color #00FFAA] {1} [/color] " + msg, legionId, nickName);
        }

        /// <summary>
        /// Does nothing when Lobby2 reports DriverExceed. While the friend-room match panel is
        /// visible, it shows an alert instead of joining.
        /// </summary>
        void AgreeSendSocket(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (Lobby2.Instance.DriverExceed() == false) {
                if (FriendRoom.Instance.FriendRoomMatch.Control.IsVisible) {
                    LobbyAlert.AddMessage(dfGuiTools.GetLang("team009"));
                }
                else {
                    NetworkManager.Instance.WriteSocket(string.Format("friend_room_join [\"{0}\"]", mRoomId));
                }
            }
        }

        public void OnDestory()
        {
            AgreeBtn.Click -= AgreeSendSocket;
        }
    }

    public dfPanel     ThisPanel;
    public ChatLayer   ChatBox;
    public CheckLayer  CheckBox;
    public InviteLayer InviteBox;
    public dfControl   TimeLineHR;
    /// <summary>
    /// Row size used by the resets; ChatItem.Reset restores only its height.
    /// </summary>
    public static Vector2 DefaultSize = new Vector2(610f, 100f);

    private ChatVO mVO;

    #region IDFVirtualScrollingTile Function

    public dfPanel GetDfPanel()
    {
        return ThisPanel;
    }

    #endregion

    #region Property

    public int VirtualScrollItemIndex { get; set; }

    #endregion

    void Awake()
    {        
        CheckBox.Initial();
        InviteBox.Initial();
    }

    void Start()
    {
        InviteBox.IgnoreBtn.Click += IgnoreBtn_Click;
    }

    void IgnoreBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Remove();
    }

    /// <summary>
    /// Unhooks the apply and invite button handlers added in Awake.
    /// </summary>
    void OnDestory()
    {
        CheckBox.OnDestory();
        InviteBox.OnDestory();
    }

    /// <summary>
    /// A null or non-ChatVO argument makes Refresh throw after the reset. The exception is caught
    /// and logged, which leaves the row with every layer hidden.
    /// </summary>
    public void OnScrollPanelItemVirtualize(System.Object obj)
    {
        try {
            Refresh(obj as ChatVO);
        }
        catch (Exception) {
            UnityEngine.Debug.LogError("ChatItem Is Error");
        }
    }

    /// <summary>
    /// Null messages are ignored and leave the row as it was.
    /// </summary>
    public void AddMessage(ChatVO vo)
    {
        if (vo != null) Refresh(vo);

    }

    void Reset()
    {
        // Keeps the current width and restores only the default height.
        ThisPanel.Size = new Vector2(ThisPanel.Size.x,DefaultSize.y);
        TimeLineHR.Hide();
        ChatBox.ThisPanel.Hide();
        CheckBox.ThisPanel.Hide();
        InviteBox.ThisPanel.Hide();
    }

    void Refresh(ChatVO vo)
    {
        Reset();
        mVO = vo;
        ThisPanel.Opacity = 1f;
        // Command keys without a case leave every layer hidden by Reset.
        switch (vo.ChatCmdKey) {
            case ChatVO.CmdKey.None:
                ChatBox.ThisPanel.Show();
                ChatBox.MsgLabel.Text = vo.Msg;
                // In the legion channel, the legion name is left out of the title.
                string nickName = (vo.ChatChannel == Channel.Legion) ? string.Empty: vo.LegionName;
                ChatBox.ChatInfo(vo.Flag, vo.NickName, nickName);
                break;
            case ChatVO.CmdKey.Apply:
                CheckBox.ThisPanel.Show();
                CheckBox.SetCheckBox(vo);
                break;
            // LegionSystemInfo resets and shows the panel itself, which the Leave case relies on.
            case ChatVO.CmdKey.Join:
                ChatBox.ThisPanel.Show();
                ChatBox.LegionSystemInfo(string.Format(dfGuiTools.GetLang("lgn048"), vo.NickName));
                break;
            case ChatVO.CmdKey.Leave:
                ChatBox.LegionSystemInfo(string.Format(dfGuiTools.GetLang("lgn047"), vo.NickName));
                break;
            case ChatVO.CmdKey.TeamInvite:
                InviteBox.SetInviteBox(vo.LegionName, vo.NickName, vo.RoomID, vo.RoomType);
                break;
        }
    }

    /// <summary>
    /// Drops this row's message from ChatManager, then asks it to refresh the channel.
    /// </summary>
    public void Remove()
    {
        ChatManager.Instance.RemoveVO(mVO);
        ChatManager.Instance.RefreshChannel(true);
    }
}
