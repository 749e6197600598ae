/*
 * Drives the option popup for a chat entry. Open remembers the chat record and the pressed button,
 * shows or hides invite and block, marks the button selected, and places the option panel against
 * it. Invite and block each send a text command carrying the quoted nickname over the socket, mail
 * opens the mail form, and each of these first closes the panel. Losing focus restores the
 * button's normal sprite.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

public class U_ChatCommunity : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_RectTrans;

    [SerializeField]
    private Button m_InviteBtn;

    [SerializeField]
    private Button m_BlockBtn;

    [SerializeField]
    private Button m_SendMailBtn;

    [SerializeField]
    private CommunityOptionPanel m_CommunityOptionPanel;

    public CommunityOptionPanel CommunityOptionPanel { get { return m_CommunityOptionPanel; } }

    private Button mBtn;
    private ChatVO mChatVO;

    private void Awake()
    {
        m_InviteBtn.onClick.AddListener(InviteClick);
        m_BlockBtn.onClick.AddListener(BlockClick);
        m_SendMailBtn.onClick.AddListener(SendMailClick);
        m_CommunityOptionPanel.onLostFocus += OnLostFocus;
    }

    public void Open(ChatVO vo, Button btn, bool canInviteAndcanBlock)
    {
        mChatVO = vo;
        mBtn = btn;

        uGUITools.SetActive(m_BlockBtn, canInviteAndcanBlock);
        uGUITools.SetActive(m_InviteBtn, canInviteAndcanBlock);

        // Forces a layout pass so the buttons just toggled are sized before the panel is
        // positioned against btn.
        Canvas.ForceUpdateCanvases();

        UGUISpriteTool.ChangerSprite(btn.image, "Chat-btn_edit_selected");
        m_CommunityOptionPanel.OpenOptionPanel(btn.transform as RectTransform);
    }

    private void OnLostFocus()
    {
        if (mBtn != null)
        {
            UGUISpriteTool.ChangerSprite(mBtn.image, "Chat-btn_edit");
        }
    }

    private void InviteClick()
    {
        m_CommunityOptionPanel.ClosePanel();

        string msg = string.Format("invite_friend_by_name [\"{0}\"]", EscapeArg(mChatVO.NickName));
        Socket.WriteSocket(msg);
    }

    private void BlockClick()
    {
        m_CommunityOptionPanel.ClosePanel();

        string msg = string.Format("add_ignore_by_name [\"{0}\"]", EscapeArg(mChatVO.NickName));
        Socket.WriteSocket(msg);
    }

    private void SendMailClick()
    {
        m_CommunityOptionPanel.ClosePanel();
        SendMailUI.OpenUI(SendMailUI.SendType.SendFriend, mChatVO.NickName, string.Empty);
    }

    private static string EscapeArg(string value)
    {
        // Backslashes are doubled before quotes are escaped; otherwise the backslash added for
        // each quote would be doubled as well. For example, x"y becomes x\"y and x\y becomes x\\y.
        // Null is returned as is, and string.Format writes it as empty text.
        return value == null ? value : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
