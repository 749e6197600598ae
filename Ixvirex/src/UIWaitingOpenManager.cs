/*
 * Queues a fixed set of pop-up UI types and opens at most one at a time, in the order the types
 * were seeded in Awake. Each slot pairs a type with an open action, and a slot waits while its
 * action is non-null. AddWaitingUI fills a slot, and CheckUIOpen runs the first waiting action
 * once SetStartCheck has been called and nothing else is open. OnCloseUI empties the open slot and
 * moves on to the next. Clear drops every pending action but keeps the slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWaitingOpenManager : MonoSingleton<UIWaitingOpenManager>
{
    /// <summary>
    /// Set when CheckUIOpen launches an action and reset only by OnCloseUI, so it blocks further
    /// opens until the shown UI reports closing.
    /// </summary>
    private bool mIsUIOpenning;
    /// <summary>
    /// Lets OnCloseUI find which slot to empty.
    /// </summary>
    private Type mOpenningUIType;
    private bool mStartCheck;

    /// <summary>
    /// List position is priority; entries are replaced in place, never added or removed after
    /// Awake.
    /// </summary>
    private List<KeyValuePair<Type, Action>> mWaitingOpenList = new List<KeyValuePair<Type, Action>>();

    public bool isUIOpenning { get { return mIsUIOpenning; } }

    /// <summary>
    /// Slots are appended in priority order with null actions, so for example a pending CheckBoxUI
    /// action runs before a pending AnnounceUI one.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        //強制升版
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(Ixvirex.Tank.UI.V3.CheckBoxUI), null));
        //新手教學
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(Ixvirex.Tank.UI.V3.TeachManager), null));
        //新增版本公告
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(Ixvirex.Tank.UI.V3.AnnounceUI), null));
        //問卷調查
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(Ixvirex.Tank.UI.V3.QuestionnaireUI), null));
        //成功新增優惠碼
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(Ixvirex.Tank.UI.V3.CouponUGUI), null));
        //主要功能解鎖提示
        mWaitingOpenList.Add(new KeyValuePair<Type, Action>(typeof(Ixvirex.Tank.UI.V3.ContentUnlockUI), null));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clearing leaves the list empty, so later AddWaitingUI calls return at the Count check.
        if (mWaitingOpenList != null)
            mWaitingOpenList.Clear();
    }

    /// <summary>
    /// Only replaces the slot whose key matches, so a type not seeded in Awake is dropped, and a
    /// second call for the same type overwrites its earlier pending action.
    /// </summary>
    public static void AddWaitingUI(KeyValuePair<Type, Action> pair)
    {
        if (MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count <= 0) return;

        for (int i = 0; i < MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count; i++)
        {
            if (MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i].Key == pair.Key)
            {
                MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i] = pair;
                // Opens right away if checking has started and no UI is open.
                MonoSingleton<UIWaitingOpenManager>.Instance.CheckUIOpen();
                break;
            }
        }
    }

    private void CheckUIOpen()
    {
        // Nothing opens until SetStartCheck has been called.
        if (!mStartCheck) return;

        if (mIsUIOpenning) return;

        // The first slot with an action wins, and the break keeps it to one.
        foreach (KeyValuePair<Type, Action> pair in mWaitingOpenList)
        {
            if (pair.Value != null)
            {
                // The flag is set before invoking, so an action that re-enters AddWaitingUI cannot
                // open a second UI.
                mIsUIOpenning = true;
                mOpenningUIType = pair.Key;
                pair.Value();
                break;
            }
        }
    }

    public static void OnCloseUI()
    {
        for (int i = 0; i < MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count; i++)
        {
            // When nothing is open, mOpenningUIType is null, no key matches and the call does
            // nothing.
            if (MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i].Key == MonoSingleton<UIWaitingOpenManager>.Instance.mOpenningUIType)
            {
                // Nulling the action stops it from running again.
                KeyValuePair<Type, Action> pair = new KeyValuePair<Type, Action>(MonoSingleton<UIWaitingOpenManager>.Instance.mOpenningUIType, null);
                MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i] = pair;
                MonoSingleton<UIWaitingOpenManager>.Instance.mIsUIOpenning = false;
                MonoSingleton<UIWaitingOpenManager>.Instance.mOpenningUIType = null;
                MonoSingleton<UIWaitingOpenManager>.Instance.CheckUIOpen();
                break;
            }
        }
    }

    public static void Clear()
    {
        // mIsUIOpenning is left as is, so a UI already open still needs OnCloseUI before anything
        // else opens.
        for (int i = 0; i < MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList.Count; i++)
        {
            MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i] = new KeyValuePair<Type, Action>(MonoSingleton<UIWaitingOpenManager>.Instance.mWaitingOpenList[i].Key, null);
        }
    }

    public void SetStartCheck()
    {
        mStartCheck = true;
        CheckUIOpen();
    }
}
