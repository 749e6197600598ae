/*
 * Builds one chat entry from a channel number, message text and an optional key-value payload read
 * from the server. When a payload is given, its fields are copied by key, and missing keys fall
 * back to defaults.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

//主控台收到內容的資訊
public class ChatVO
{
    public const int ChatChannelMax = 50;

    public enum CmdKey
    {
        None,
        Apply,
        Join,
        Leave,
        NewPosition,
        TeamInvite
    }

    public Channel ChatChannel;

    public string Uid;
    public string NickName;
    public string Flag;
    public string LegionName;

    public DateTime Time;
    public string Msg;
    public CmdKey ChatCmdKey;

    public int NewPosition;

    public string RoomID;
    public int RoomType;
    public int MemberCount;
    public int RoomMemberLimit;
    public ChatVO(int channel, string msg, object obj)
    {
        // The int is cast without range checks; ChatManager logs an error for channels it does not
        // handle.
        ChatChannel = (Channel)channel;
        Msg = msg;
        if (obj != null)
        {
            var t = obj as Dictionary<string, object>;
            Uid = t.GetStringValue("userid", string.Empty);
            NickName = t.GetStringValue("nick", string.Empty);
            Flag = t.GetStringValue("flag", string.Empty);
            LegionName = t.GetStringValue("legion_name", string.Empty);
            // A missing time becomes whatever Utility.GetDateTime returns for 0, and a missing
            // cmd_key becomes None.
            Time = Utility.GetDateTime(t.GetIntValue("time", 0));
            ChatCmdKey = (CmdKey)t.GetIntValue("cmd_key", 0);

            NewPosition = t.GetIntValue("position", 0);

            RoomID = t.GetStringValue("room_id", string.Empty);
            // The room type defaults to -1 rather than 0, unlike the other numeric fields.
            RoomType = t.GetIntValue("open_room_type", -1);
            MemberCount = t.GetIntValue("member_count", 0);
            RoomMemberLimit = t.GetIntValue("room_member_limit", 0);
        }
    }
}
