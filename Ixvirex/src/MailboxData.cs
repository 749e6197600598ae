/*
 * Builds mail records from a server reply list for the mailbox cache. Parse keeps only dictionary
 * entries, and the dictionary constructor reads fixed keys. It turns a relative time limit into an
 * absolute deletion time and a numeric read flag into a bool.
 */
using System;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Tank;

public class MailboxData
{
    public string MailId;
    public string SenderId;
    public string SenderName;
    public string Legion;
    public string MailTitle;
    public DateTime DeleteTime;
    public bool isRead;

    public MailboxData(string mailId, string uid, string nickname, string legion, string title, DateTime time, bool read)
    {
        MailId = mailId;
        SenderId = uid;
        SenderName = nickname;
        Legion = legion;
        MailTitle = title;
        DeleteTime = time;
        isRead = read;
    }

    public MailboxData(Dictionary<string, object> dict)
    {
        MailId = dict.GetStringValue("mail_id", string.Empty);
        SenderId = dict.GetStringValue("muid", string.Empty);
        SenderName = dict.GetStringValue("name", string.Empty);
        Legion = dict.GetStringValue("legion_name", string.Empty);
        MailTitle = dict.GetStringValue("title", string.Empty);
        // The limit counts in seconds from the moment of parsing, so a time_limit of 3600 gives
        // the parse time plus one hour. A missing key gives the parse time itself.
        DeleteTime = DateTime.Now.AddSeconds(dict.GetIntValue("time_limit", 0));
        // Only exactly 1 counts as read; 0, 2 or a missing key all give false.
        isRead = dict.GetIntValue("read", 0) == 1;
    }

    public static List<MailboxData> Parse(List<object> objsList)
    {
        List<MailboxData> dataList = new List<MailboxData>();
        if (objsList != null)
        {
            for (int index = 0; index < objsList.Count; ++index)
            {
                // mailbox as Dictionary<string, object>
                var mail = objsList[index] as Dictionary<string, object>;
                if (mail != null)
                    dataList.Add(new MailboxData(mail));
            }
        }
        else
            DebugHelper.LogError("mailbox as Dictionary<string, object> is null");

        return dataList;
    }
}
