using System;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x020003AB RID: 939
public class ChatInfo
{
	// Token: 0x0600179F RID: 6047 RVA: 0x000B8F78 File Offset: 0x000B7178
	public ChatInfo()
	{
		this.mCacheList = new List<ChatVO>();
		this.LegionChatList = new List<ChatVO>();
		this.InviteChatList = new List<ChatVO>();
		this.WorldChatList = new List<ChatVO>();
	}

	// Token: 0x060017A0 RID: 6048 RVA: 0x000B8FAC File Offset: 0x000B71AC
	public ChatVO Parse(int returnCode, string msg, object chatdata)
	{
		// Messages that arrive before the session has an account are held in the cache and
		// replayed later by ReadCache.
		ChatVO chatVO = new ChatVO(returnCode, msg, chatdata);
		if (string.IsNullOrEmpty(Client.Instance.SessionInfo.Account))
		{
			this.mCacheList.Add(chatVO);
		}
		else
		{
			this.Refresh(chatVO);
		}
		return chatVO;
	}

	// Token: 0x060017A1 RID: 6049 RVA: 0x000B8FF4 File Offset: 0x000B71F4
	public void ReadCache()
	{
		if (this.mCacheList != null && this.mCacheList.Count > 0)
		{
			// Replaying leaves the cache as it is; ClearAll is what empties it.
			foreach (ChatVO vo in this.mCacheList)
			{
				this.Refresh(vo);
			}
		}
	}

	// Token: 0x060017A2 RID: 6050 RVA: 0x000B9058 File Offset: 0x000B7258
	private void Refresh(ChatVO vo)
	{
		switch (vo.ChatChannel)
		{
		case Channel.World:
			// Team invites on World go to the invite list, and the player's own invites are
			// dropped.
			if (vo.ChatCmdKey == ChatVO.CmdKey.TeamInvite)
			{
				if (vo.NickName != Client.Instance.SessionInfo.Nickname)
				{
					Client.Instance.SessionInfo.InviteChatNotification = true;
					this.AddChannelList(ref this.InviteChatList, vo);
				}
			}
			else
			{
				Client.Instance.SessionInfo.WorldChatNotification = true;
				this.AddChannelList(ref this.WorldChatList, vo);
			}
			break;
		// Legion messages are always stored, but the notification flag is raised only for other
		// players' messages.
		case Channel.Legion:
			if (vo.NickName != Client.Instance.SessionInfo.Nickname)
			{
				Client.Instance.SessionInfo.LegionChatNotification = true;
			}
			this.AddChannelList(ref this.LegionChatList, vo);
			break;
		}
	}

	// Token: 0x060017A3 RID: 6051 RVA: 0x000B9124 File Offset: 0x000B7324
	private void AddChannelList(ref List<ChatVO> list, ChatVO vo)
	{
		if (list != null)
		{
			// For invite, apply, join and leave, only the newest entry per nickname is kept. The
			// player's own entries are dropped, and an older entry from the same nickname is
			// removed.
			if (vo.ChatCmdKey == ChatVO.CmdKey.TeamInvite || vo.ChatCmdKey == ChatVO.CmdKey.Apply || vo.ChatCmdKey == ChatVO.CmdKey.Join || vo.ChatCmdKey == ChatVO.CmdKey.Leave)
			{
				if (vo.NickName == Client.Instance.SessionInfo.Nickname)
				{
					return;
				}
				ChatVO chatVO = list.Find((ChatVO c) => (c.ChatCmdKey == ChatVO.CmdKey.TeamInvite || c.ChatCmdKey == ChatVO.CmdKey.Apply || c.ChatCmdKey == ChatVO.CmdKey.Join || c.ChatCmdKey == ChatVO.CmdKey.Leave) && c.NickName == vo.NickName);
				if (list != null && chatVO != null)
				{
					list.Remove(chatVO);
				}
			}
			if (list.Count > 50)
			{
				list[0] = vo;
				list.Sort((ChatVO a, ChatVO b) => a.Time.CompareTo(b.Time));
			}
			else
			{
				list.Add(vo);
			}
		}
	}

	// Token: 0x060017A4 RID: 6052 RVA: 0x000B9218 File Offset: 0x000B7418
	public void ClearAll()
	{
		this.InviteChatList.Clear();
		this.WorldChatList.Clear();
		this.LegionChatList.Clear();
		this.mCacheList.Clear();
	}

	// Token: 0x040016D9 RID: 5849
	public List<ChatVO> LegionChatList;

	// Token: 0x040016DA RID: 5850
	public List<ChatVO> WorldChatList;

	// Token: 0x040016DB RID: 5851
	public List<ChatVO> InviteChatList;

	// Token: 0x040016DC RID: 5852
	public string LoginAccount;

	// Token: 0x040016DD RID: 5853
	private List<ChatVO> mCacheList;
}
