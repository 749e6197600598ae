/*
 * Keeps one shared cache of the friend, invite, blacklist and mail lists, updated by the client's
 * Pre events. A list reply replaces a whole list through the matching Parse method, while accept,
 * reject and delete replies remove one entry by id. Static properties read through the single
 * instance and fall back to empty lists or defaults when there is none, so EnsureInstance must run
 * before the cache holds anything. A friend list reply clears the refresh flag, and accepting an
 * invite or deleting a friend sets it again.
 */
using System;
using System.Collections.Generic;

using Ixvirex;

using UnityEngine;

public class CommunityData : MonoBehaviour
{
    private static CommunityData mInstance = null;
    private List<FriendData> mFriendList;
    private List<FriendInviteData> mInviteList;
    private List<BlacklistData> mBlacklistList;
    private List<MailboxData> mMailboxList;
    /// <summary>
    /// Local time of the last friend list reply; it holds DateTime's default value until the first
    /// reply arrives.
    /// </summary>
    private DateTime mFriendRankUpdateTime;
    /// <summary>
    /// Starts true, so a new instance reports the friend list as stale until a friend list reply
    /// arrives.
    /// </summary>
    private bool mIsFriendNeedRefresh = true;

    public static bool isFriendNeedRefresh
    {
        get
        {
            // Without an instance the getter reports true, so callers treat the list as stale,
            // while the setter only logs and drops the value.
            if (mInstance == null)
            {
                DebugHelper.LogError("CommunityData.mInstance is null");
                return true;
            }

            return mInstance.mIsFriendNeedRefresh;
        }
        set
        {
            if (mInstance == null)
                DebugHelper.LogError("CommunityData.mInstance is null");
            else
                mInstance.mIsFriendNeedRefresh = value;
        }
    }

    public static List<FriendData> FriendList
    {
        get
        {
            // The fallback is a new list on every read, so anything added to it is lost and two
            // reads return different objects.
            return mInstance != null ? mInstance.mFriendList : new List<FriendData>();
        }
    }

    public static List<FriendInviteData> InviteList
    {
        get
        {
            return mInstance != null ? mInstance.mInviteList : new List<FriendInviteData>();
        }
    }

    public static List<BlacklistData> BlacklistList
    {
        get
        {
            return mInstance != null ? mInstance.mBlacklistList : new List<BlacklistData>();
        }
    }

    public static List<MailboxData> MailboxList
    {
        get
        {
            return mInstance != null ? mInstance.mMailboxList : new List<MailboxData>();
        }
    }

    public static DateTime FriendRankUpdateTime
    {
        get
        {
            return mInstance != null ? mInstance.mFriendRankUpdateTime : DateTime.Now.ToLocalTime();
        }
    }

    // 好友人數已滿
    public static bool isFriendFull
    {
        get
        {
            // An equal count already counts as full: with a limit of 100, the 100th friend makes
            // this true. With no instance the count is 0, so the result is true only when the
            // limit is 0 or below.
            return FriendList.Count >= Client.Instance.SessionInfo.MaxFriendNumber;
        }
    }

    // 黑名單人數已滿
    public static bool isBlacklistFull
    {
        get
        {
            return BlacklistList.Count >= Client.Instance.SessionInfo.MaxBlacklistNumber;
        }
    }

    // 信箱人數已滿
    public static bool isMailFull
    {
        get
        {
            return MailboxList.Count >= Client.Instance.SessionInfo.MaxMailNumber;
        }
    }

    public static void EnsureInstance()
    {
        if (mInstance == null)
        {
            var obj = new GameObject("CommunityData");
            // AddComponent runs Awake at once, which sets mInstance and builds the lists before
            // this assignment.
            mInstance = obj.AddComponent<CommunityData>();
        }
    }

    private void Awake()
    {
        mInstance = this;
        mFriendList = new List<FriendData>();
        mInviteList = new List<FriendInviteData>();
        mBlacklistList = new List<BlacklistData>();
        mMailboxList = new List<MailboxData>();

        // Each handler added here has a matching removal in OnDestroy; keep the two lists in step
        // so a destroyed instance stops receiving replies.
        Client.Instance.PreFriendList += Instance_PreFriendList;
        Client.Instance.PreInviteFriendList += Instance_PreInviteFriendList;
        Client.Instance.PreIgnoreList += Instance_PreIgnoreList;
        Client.Instance.PreAcceptInviteFriend += Instance_PreAcceptInviteFriend;
        Client.Instance.PreRejectInviteFriend += Instance_PreRejectInviteFriend;
        Client.Instance.PreDeleteFriend += Instance_PreDeleteFriend;
        Client.Instance.PreDeleteIgnore += Instance_PreDeleteIgnore;
        Client.Instance.PreMailList += Instance_PreMailList;
        Client.Instance.PreDeleteMail += Instance_PreDeleteMail;
    }

    private void OnDestroy()
    {
        mInstance = null;

        Client.Instance.PreFriendList -= Instance_PreFriendList;
        Client.Instance.PreInviteFriendList -= Instance_PreInviteFriendList;
        Client.Instance.PreIgnoreList -= Instance_PreIgnoreList;
        Client.Instance.PreAcceptInviteFriend -= Instance_PreAcceptInviteFriend;
        Client.Instance.PreRejectInviteFriend -= Instance_PreRejectInviteFriend;
        Client.Instance.PreDeleteFriend -= Instance_PreDeleteFriend;
        Client.Instance.PreDeleteIgnore -= Instance_PreDeleteIgnore;
        Client.Instance.PreMailList -= Instance_PreMailList;
        Client.Instance.PreDeleteMail -= Instance_PreDeleteMail;
    }

    private void Instance_PreFriendList(List<object> obj)
    {
        if (obj == null)
            return;

        // Clearing first also empties the old list object, which a caller may still hold from
        // FriendList, before Parse supplies a new one.
        mFriendList.Clear();
        mFriendList = FriendData.Parse(obj);
        mFriendRankUpdateTime = DateTime.Now.ToLocalTime();

        mIsFriendNeedRefresh = false;
    }

    private void Instance_PreInviteFriendList(List<object> obj)
    {
        if (obj == null)
            return;

        mInviteList.Clear();
        mInviteList = FriendInviteData.Parse(obj);
    }

    private void Instance_PreIgnoreList(List<object> obj)
    {
        if (obj == null)
            return;

        mBlacklistList.Clear();
        mBlacklistList = BlacklistData.Parse(obj);
    }

    private void Instance_PreAcceptInviteFriend(string uid)
    {
        // Only the first invite with a matching UID is removed. An unknown uid leaves the list
        // unchanged but still marks the friend list stale.
        FriendInviteData invite = mInviteList.Find(i => i.UID == uid);
        if (invite != null)
            mInviteList.Remove(invite);

        mIsFriendNeedRefresh = true;
    }

    private void Instance_PreRejectInviteFriend(string uid)
    {
        FriendInviteData invite = mInviteList.Find(i => i.UID == uid);
        if (invite != null)
            mInviteList.Remove(invite);
    }

    private void Instance_PreDeleteFriend(string uid)
    {
        FriendData friend = mFriendList.Find(f => f.UID == uid);
        if (friend != null)
            mFriendList.Remove(friend);

        mIsFriendNeedRefresh = true;
    }

    private void Instance_PreDeleteIgnore(string uid)
    {
        BlacklistData blacklist = mBlacklistList.Find(b => b.UID == uid);
        if (blacklist != null)
            mBlacklistList.Remove(blacklist);
    }

    private void Instance_PreMailList(List<object> obj)
    {
        if (obj == null)
            return;

        mMailboxList.Clear();
        mMailboxList = MailboxData.Parse(obj);
    }

    private void Instance_PreDeleteMail(string mailId)
    {
        // Mail is matched by MailId rather than by sender, so deleting one mail keeps the others
        // from the same sender.
        MailboxData mail = mMailboxList.Find(m => m.MailId == mailId);
        if (mail != null)
            mMailboxList.Remove(mail);
    }
}
