using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chat window: one channel's lines (the client's world or legion list) as U_ChatItemCell rows,
/// and a box that sends to that channel. A row's button opens U_ChatCommunity for its sender.
/// </summary>
public class U_ChatManager : UGUISingleton<U_ChatManager>, IPopPanel, IEnhancedScrollerDelegate
{
    private const string PREFAB_PATH = "UGUIPrefab/UI/U_ChatManager";

    /// <summary>
    /// The channel lines are sent to and read from, numbered as the server numbers it.
    /// </summary>
    public enum SendChannel
    {
        World = Channel.World,
        Legion = Channel.Legion
    }

    [SerializeField]
    private Button m_CloseBtn;

    [SerializeField]
    private EnhancedScroller m_Scroller;

    /// <summary>
    /// The row the scroller copies: the sender's name (NickName), the line (Message) and the
    /// button that opens the option menu (EditBtn).
    /// </summary>
    [SerializeField]
    private U_ChatItemCell m_ChatItemCell;

    [SerializeField]
    private InputField m_InputField;

    [SerializeField]
    private Button m_SendBtn;

    [SerializeField]
    private U_ChatCommunity m_ChatCommunity;

    private SendChannel mSendChannel;

    public UIEnum.UI UID { get { return UIEnum.UI.CHAT_MANAGER; } }

    private List<ChatVO> Lines
    {
        get { return mSendChannel == SendChannel.Legion ? Client.Instance.LegionChatList : Client.Instance.WorldChatList; }
    }

    public static void Open(SendChannel channel)
    {
        if (Instance == null)
        {
            if (Lobby.Instance == null || Lobby.Instance.UITop == null)
            {
                Debug.LogError("LobbyCanvas is Null Not Create");
                return;
            }
            uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load(PREFAB_PATH) as GameObject);
        }
        UIPanelManager.Open(Instance, true, channel);
    }

    public void OpenPopUI(bool isPush, params object[] args)
    {
        mSendChannel = (SendChannel)args[0];
        IsVisible = true;
        uGUITools.BringToFront(transform);
        m_Scroller.ReloadData();
    }

    public void ClosePopUI()
    {
        m_ChatCommunity.CommunityOptionPanel.ClosePanel();
        IsVisible = false;
    }

    protected override void Awake()
    {
        base.Awake();
        m_Scroller.Delegate = this;
        m_CloseBtn.onClick.AddListener(() =>
        {
            SoundMgr.ClickSound();
            UIPanelManager.Close(this);
        });
        m_SendBtn.onClick.AddListener(SendBtn_Click);

        Client.Instance.OnChannelInfo += Instance_OnChannelInfo;
        Client.Instance.OnInviteFriendByName += Instance_OnInviteFriendByName;
        Client.Instance.OnAddIgnoreByName += Instance_OnAddIgnoreByName;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnChannelInfo -= Instance_OnChannelInfo;
        Client.Instance.OnInviteFriendByName -= Instance_OnInviteFriendByName;
        Client.Instance.OnAddIgnoreByName -= Instance_OnAddIgnoreByName;
    }

    private void SendBtn_Click()
    {
        SoundMgr.ClickSound();
        string command = mSendChannel == SendChannel.Legion ? "legion_chat" : "broadcast";
        NetworkManager.Instance.WriteSocket(Socket.CombineString(command, m_InputField.text));
        m_InputField.text = string.Empty;
    }

    /// <summary>
    /// The client has already put the line in its list; the rows are rebuilt while the window is
    /// open.
    /// </summary>
    private void Instance_OnChannelInfo(ChatVO chatVO)
    {
        if (IsVisible)
        {
            m_Scroller.ReloadData();
        }
    }

    private void Instance_OnInviteFriendByName(int success, string errMsg)
    {
        if (success == 1)
        {
            LobbyAlertUI.AddMessage(Localization2.Localize("F10026"));
        }
        else
        {
            LobbyAlertUI.AddSocketError(errMsg);
        }
    }

    private void Instance_OnAddIgnoreByName(int success, string errMsg)
    {
        if (success == 1)
        {
            LobbyAlertUI.AddMessage(Localization2.Localize("F10013"));
        }
        else
        {
            LobbyAlertUI.AddSocketError(errMsg);
        }
    }

    #region IEnhancedScrollerDelegate

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return Lines.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return m_ChatItemCell.RectTrans.rect.height;
    }

    /// <summary>
    /// Invite and block are offered on other players' lines only.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        ChatVO vo = Lines[dataIndex];
        U_ChatItemCell cell = scroller.GetCellView(m_ChatItemCell) as U_ChatItemCell;
        cell.name = "Cell" + dataIndex;
        cell.transform.Find("NickName").GetComponent<Text>().text = vo.NickName;
        cell.transform.Find("Message").GetComponent<Text>().text = vo.Msg;
        Button editBtn = cell.transform.Find("EditBtn").GetComponent<Button>();
        editBtn.onClick.RemoveAllListeners();
        editBtn.onClick.AddListener(() =>
        {
            SoundMgr.ClickSound();
            m_ChatCommunity.Open(vo, editBtn, vo.NickName != Client.Instance.SessionInfo.Nickname);
        });
        cell.Show();
        return cell;
    }

    #endregion
}
