/*
 * Gathers chat messages from the network client into three capped lists (world, legion, invites),
 * shows whichever list matches the selected tab in a virtualized scroll panel, and sends typed
 * text back over the socket. Incoming messages arrive through Instance_OnChannelInfo, which picks
 * a list, filters duplicates, and calls ArrangeChatVO before RefreshChannel redraws. The tab index
 * doubles as the send channel, so tab switching, sending and redrawing all read the shared
 * mSendChannel field. Friend-room join and legion-apply replies from the client prune entries and
 * trigger a redraw.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Ixvirex.Networking;
using Ixvirex.Tank;
using Ixvirex.Tank.UI.FriendRoom;
using UnityEngine;

#endregion

public class ChatManager : MonoSingleton<ChatManager>, IBackClickHandler
{
    public dfPanel ThisPanel;
    public dfTabContainer Container;
    public dfTabstrip Strip;
    public dfTextboxExtension Textbox;
    public dfButton SendBtn;
    public dfScrollPanel ChannelPanel;
    public GameObject ChatItem;
    public dfPanel NoLegionPanel;
    public dfPanel NoReportPanel;
    public Lobby2TweenPosition ChatTween;
    public dfSprite LegionHint;
    public dfSprite WorldHint;
    public dfSprite InviteHint;
    public dfButton SearchLegionBtn;

    /// <summary>
    /// Per-list cap checked in ArrangeChatVO; a list keeps growing until it holds MaxMsgNum + 1
    /// entries, e.g. 11 when this is 10.
    /// </summary>
    public int MaxMsgNum = 10;

    private readonly List<int> mHRTimeList = new List<int>();
    /// <summary>
    /// Holds whichever list RefreshChannel last chose, replaced by a sorted copy whenever that list
    /// is non-empty, so changes to it do not reach the source list.
    /// </summary>
    private List<ChatVO> mCacheList;

    private List<ChatVO> mLegionChatList;

    private List<ChatVO> mWorldChatList;
    private List<ChatVO> mInviteChatList;

    private List<ChatItem> mItemList;
    private bool mShowSearchBtn = true;

    private SendChannel mSendChannel;
    /// <summary>
    /// Panel heights used by RefreshChannel; the invite tab gets the taller one because it hides
    /// the send box.
    /// </summary>
    private float mChatChannelHeight = 590f;
    private float mInviteChannelHeight = 670f;
    /// <summary>
    /// Values must match the tab strip order, since Strip_SelectedIndexChanged casts the selected
    /// tab index straight to this enum.
    /// </summary>
    private enum SendChannel : int
    {
        None = -1,
        World = 0,
        Legion = 1,
        Invite = 2,
        Report = 3
    }


// Use this for initialization
protected override void Awake ()
    {
        base.Awake();
        // The lists are created before the buffered client messages are replayed below, because
        // Instance_OnChannelInfo writes into them.
        mLegionChatList = new List<ChatVO>();
        mWorldChatList = new List<ChatVO>();
        mInviteChatList = new List<ChatVO>();
        mItemList = new List<ChatItem>();
        mCacheList = new List<ChatVO>();

        ThisPanel.LeaveFocus += (df, e) =>
        {
            //好友室按鈕自己會處理
            var friend = MonoSingleton<FriendRoom>.Instance;
            if (friend && e.GotFocus != friend.ChatBtn)
                ChatTween.Hide();
        };

        SendBtn.Click += SendBtn_Click;

        Strip.SelectedIndexChanged += Strip_SelectedIndexChanged;

        SearchLegionBtn.Click += SearchLegionBtn_Click;

        // Messages the client queued before this component existed are fed through the normal
        // handler, then cleared so they are not replayed again.
        foreach (var vo in Client.Instance.ChatList)
            Instance_OnChannelInfo(vo);
        Client.Instance.ChatList.Clear();

        Client.Instance.OnFriendRoomJoin += Instance_OnFriendRoomJoin;
        Client.Instance.OnCheckLegionApply += Instance_OnCheckLegionApply;
        Client.Instance.OnChannelInfo += Instance_OnChannelInfo;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnCheckLegionApply -= Instance_OnCheckLegionApply;
        Client.Instance.OnChannelInfo -= Instance_OnChannelInfo;
        Client.Instance.OnFriendRoomJoin -= Instance_OnFriendRoomJoin;
    }

    public static Func<bool> Open(int openPage, bool showSearchBtn = true)
    {
        MonoSingleton<ChatManager>.Instance.mShowSearchBtn = showSearchBtn;
        MonoSingleton<ChatManager>.Instance.ThisPanel.Focus();
        MonoSingleton<ChatManager>.Instance.ChatTween.Show();
        MonoSingleton<ChatManager>.Instance.ThisPanel.Show();

        // Setting a different index raises SelectedIndexChanged, which redraws; for the same
        // index, no event fires, so the redraw is forced with isRefresh true to bypass the
        // hidden-panel check.
        if (MonoSingleton<ChatManager>.Instance.Strip.SelectedIndex != openPage)
            MonoSingleton<ChatManager>.Instance.Strip.SelectedIndex = openPage;
        else
            MonoSingleton<ChatManager>.Instance.RefreshChannel(true);

        BackClickHandler.Register(MonoSingleton<ChatManager>.Instance);
        // Callers get Close as a delegate so they can dismiss the chat later.
        return MonoSingleton<ChatManager>.Instance.Close;
    }

    //分頁選取改變
    private void Strip_SelectedIndexChanged(dfControl control, int value)
    {
        mSendChannel = (SendChannel)value;

        // The send box is re-enabled first; RefreshChannel then hides it again for tabs that
        // cannot send.
        UseSendBox(true);
        NoLegionPanel.Hide();
        NoReportPanel.Hide();
        RefreshChannel();
    }

    //接收聊天頻道訊息
    private void Instance_OnChannelInfo(ChatVO chatVO)
    {
        List<ChatVO> tempMsgs = null;

        switch (chatVO.ChatChannel)
        {
            // Error messages are only alerted, never stored; AddMessage is the fallback when
            // AddSocketError returns false.
            case Channel.Error:
            {
                if (!LobbyAlert.AddSocketError(chatVO.Msg))
                    LobbyAlert.AddMessage(chatVO.Msg);
                return;
            }
            case Channel.World:
            {
                if (chatVO.ChatCmdKey == ChatVO.CmdKey.TeamInvite)
                    tempMsgs = mInviteChatList;
                else
                    tempMsgs = mWorldChatList;
                break;
            }

            case Channel.Legion:
            {
                // Because && binds tighter than ||, every non-Apply message is kept, while an
                // Apply message is kept only when the player's legion position is neither 0 nor 3.
                if (chatVO.ChatCmdKey != ChatVO.CmdKey.Apply ||
                    Client.Instance.SessionInfo.LegionPosition != 0 &&
                    Client.Instance.SessionInfo.LegionPosition != 3)
                    tempMsgs = mLegionChatList;

                // 離開軍團
                if (chatVO.ChatCmdKey == ChatVO.CmdKey.Leave &&
                    chatVO.NickName == Client.Instance.SessionInfo.Nickname)
                {
                    LegionHint.Hide();
                    // When the player's own leave message arrives, the legion id is reset to "0",
                    // which RefreshChannel reads to show the no-legion panel; the leave message
                    // becomes the only entry.
                    Client.Instance.SessionInfo.SetLegionIdPosition("0", string.Empty, 0);
                    mLegionChatList.Clear();
                    tempMsgs = mLegionChatList;
                }

                // 消除重複申請
                if (chatVO.ChatCmdKey == ChatVO.CmdKey.Apply &&
                    mLegionChatList.Find(c => c.ChatCmdKey == ChatVO.CmdKey.Apply && c.NickName == chatVO.NickName) !=
                    null)
                    tempMsgs = null;

                break;
            }
            default:
            {
                Debug.LogError("無法判別頻道");
                return;
            }
        }

        // Only one invite per sender is kept: the older invite from the same nickname is removed
        // before the new one is added.
        if (chatVO.ChatCmdKey == ChatVO.CmdKey.TeamInvite)
        {
            // 不顯示自己的邀請
            if (chatVO.NickName == Client.Instance.SessionInfo.Nickname)
                return;

            var nicknameChat = tempMsgs.Find(c => c.ChatCmdKey == ChatVO.CmdKey.TeamInvite && c.NickName == chatVO.NickName);
            if (tempMsgs != null && nicknameChat != null)
                tempMsgs.Remove(nicknameChat);
        }

        if (tempMsgs == null)
            return;

        ArrangeChatVO(tempMsgs, chatVO);

        //刷新大廳上的軍團Hint
        if (MonoSingleton<Lobby2>.Instance != null) MonoSingleton<Lobby2>.Instance.SysMenu2.RefreshSubMenuHint();

        RefreshChannel();
    }

    /// <summary>
    /// Shows the unread hint for the message's channel, then stores it. Once the list exceeds
    /// MaxMsgNum, the new message overwrites index 0 and the list is re-sorted oldest first, so
    /// later overwrites replace the oldest entry and the size stays fixed.
    /// </summary>
    private void ArrangeChatVO(List<ChatVO> list, ChatVO addChatVO)
    {
        switch (addChatVO.ChatChannel)
        {
            case Channel.World:
            {
                if (addChatVO.ChatCmdKey == ChatVO.CmdKey.TeamInvite)
                    InviteHint.Show();
                else WorldHint.Show();
                break;
            }

            case Channel.Legion:
                LegionHint.Show();
                break;

            default:
                break;
        }


        if (list.Count > MaxMsgNum)
        {
            list[0] = addChatVO;
            list.Sort((a, b) => a.Time.CompareTo(b.Time));
        }
        else
            list.Add(addChatVO);
    }

    public void RefreshChannel(bool isRefresh = false)
    {
        // Redraws are skipped while the chat is hidden unless forced, so hints stay lit for unseen
        // messages.
        if (ChatTween.CurrentStateIsShow == false && isRefresh == false)
            return;
        ChannelPanel.Size = new Vector2(ChannelPanel.Size.x, mChatChannelHeight);
        switch (mSendChannel)
        {
            case SendChannel.World:
            {
                mCacheList = mWorldChatList;
                WorldHint.Hide();
                break;
            }

            case SendChannel.Invite:
            {
                UseSendBox(false);
                ChannelPanel.Size = new Vector2(ChannelPanel.Size.x, mInviteChannelHeight);
                mCacheList = mInviteChatList;
                InviteHint.Hide();
                break;
            }

            case SendChannel.Legion:
            {
                // A legion id of "0" means no legion; stale legion chat is cleared, and the send
                // box is hidden.
                var noLegionID = Client.Instance.SessionInfo.LegionID == "0";

                // 無軍團，沒有搜尋按鈕
                NoLegionPanel.IsVisible = noLegionID && mShowSearchBtn;
                UseSendBox(!noLegionID);

                LegionHint.Hide();
                if (noLegionID)
                    mLegionChatList.Clear();
                mCacheList = mLegionChatList;
                break;
            }
            case SendChannel.Report:
            {
                UseSendBox(false);
                ChannelPanel.Hide();
                NoReportPanel.Show();

                Debug.LogWarning("目前沒有戰報");
                return;
            }
            default:
            {
                UseSendBox(false);
                ChannelPanel.Hide();

                Debug.LogWarning("VO is Error 沒有該頻道的資料");
                return;
            }
        }

        ChannelPanel.Show();
        if (mCacheList.Count > 0)
        {
            // Apply requests are pinned to the top, then everything else is shown newest first.
            mCacheList = (from i in mCacheList
                          orderby i.ChatCmdKey == ChatVO.CmdKey.Apply descending,
                                  i.Time descending
                          select i).ToList();
        }
        ChannelPanel.ResetVirtualScrollingData();
        ChannelPanel.Virtualize(mCacheList);
        //刷新大廳上的軍團Hint

        if (MonoSingleton<Lobby2>.Instance != null) MonoSingleton<Lobby2>.Instance.SysMenu2.RefreshSubMenuHint();
    }

    private void SendBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch (mSendChannel)
        {
            case SendChannel.None:
                Debug.LogError("發話頻道錯誤");
                break;
            case SendChannel.World:
            case SendChannel.Invite:
                // Invite and world tabs both send through the broadcast command; other channels
                // send nothing, but the text box is cleared in every case.
                NetworkManager.Instance.WriteSocket(Socket.CombineString("broadcast", Textbox.Text));
                break;
            case SendChannel.Legion:
                NetworkManager.Instance.WriteSocket(Socket.CombineString("legion_chat", Textbox.Text));
                break;
        }

        Textbox.Text = string.Empty;
    }

    public void RemoveVO(ChatVO vo)
    {
        mWorldChatList.Remove(vo);
        mLegionChatList.Remove(vo);
        mInviteChatList.Remove(vo);

        //刷新列表
        ThisPanel.Focus();
    }

    #region BackClickHandler

    public bool OnBackClick()
    {
        return Close();
    }

    /// <summary>
    /// Always reports the back click as handled.
    /// </summary>
    public bool Close()
    {
        BackClickHandler.Remove(MonoSingleton<ChatManager>.Instance);
        MonoSingleton<ChatManager>.Instance.ChatTween.Hide();
        ThisPanel.Unfocus();
        return true;
    }

    #endregion

    #region 事件接收

    private void Instance_OnFriendRoomJoin(int returnCode, string roomId, string errMsg)
    {
        // Code 0 only drops the room's invites; code 1 also switches the lobby to the battle UI
        // and closes the chat; any other code is ignored.
        if (returnCode == 0)
        {
            RemoveInviteChat(roomId);
        }
        else if (returnCode == 1)
        {
            MonoSingleton<Lobby2>.Instance.BattleUI();
            Close();

            RemoveInviteChat(roomId);
        }
    }

    /// <summary>
    /// Entries for the room are removed from all three lists, since a room id may appear in any of
    /// them.
    /// </summary>
    private void RemoveInviteChat(string roomID)
    {
        mWorldChatList.RemoveAll(vo => vo.RoomID == roomID);
        mInviteChatList.RemoveAll(vo => vo.RoomID == roomID);
        mLegionChatList.RemoveAll(vo => vo.RoomID == roomID);

        ThisPanel.Focus();
        RefreshChannel();
    }

    private void Instance_OnCheckLegionApply(int retrunCode, string uid, string msg)
    {
        if (!string.IsNullOrEmpty(msg))
            LobbyAlert.AddSocketError(msg);

        // A non-empty uid clears that user's pending Apply entries after the apply request is
        // resolved; the message alone does not change the lists.
        if (!string.IsNullOrEmpty(uid))
        {
            mLegionChatList.RemoveAll(i => i.Uid == uid && i.ChatCmdKey == ChatVO.CmdKey.Apply);
            ThisPanel.Focus();
            RefreshChannel();
        }
    }

    private void SearchLegionBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ThisPanel.Unfocus();
        MonoSingleton<FrontPage>.Instance.LegionBtn_Click(null, null);
    }

    #endregion

    /// <summary>
    /// Shows or hides the send button and the text box together.
    /// </summary>
    private void UseSendBox(bool use)
    {
        SendBtn.IsVisible = use;
        Textbox.Textbox.IsVisible = use;
    }
}
