/*
 * Controls the lobby inbox. On first use the Instance getter creates the inbox prefab under the
 * lobby's interactive panel, and Awake registers the component as the singleton and subscribes to
 * the client's inbox events. Open shows the UI, requests the inbox contents over the socket and
 * registers with PopManager2 for back clicks, then returns Close to the caller. Server replies
 * come back through ContentUpdate and ReceiveResult, which track the unclaimed gift count and pass
 * results to InboxUI and LuckyBag. GetReward sends a claim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;

public class InboxLogic : MonoBehaviour, IPopBackClickHandler
{
    [SerializeField]
    public InboxUI m_InboxUI;
    
    public LuckyBag m_LuckyBag;

    #region SingleTon

    private static InboxLogic mInstance = null;
    public static InboxLogic Instance
    {
        get
        {
            // mInstance is set only in Awake, so this returns non-null only if adding the prefab
            // created an InboxLogic; a missing lobby panel or prefab leaves it null.
            if (mInstance == null)
            {
                InstanceInboxUI();
            }

            return mInstance;
        }
        private set { mInstance = value; }
    }

    public static Func<bool> Open()
    {
        if(Instance != null)
        {
            Instance.Show(true);
            // The caller gets Close back to invoke later, for example on a back action.
            return Close;
        }

        return null;
    }
    
    private static bool Close()
    {
        // Sub-panels close first, item detail before lucky bag. In those cases the result is the
        // negation of that panel's Close and the inbox stays open. Only when neither is visible
        // does the inbox hide and return true.
        if (MonoSingleton<ItemDetail>.Instance != null &&
           MonoSingleton<ItemDetail>.Instance.ThisPanel.IsVisible)
        {
            return !MonoSingleton<ItemDetail>.Instance.Close();
        }
        else if (Instance.m_LuckyBag.ThisPanel.IsVisible)
        {
            return !Instance.m_LuckyBag.Close();
        }

        Instance.Show(false);
        
        return true;

    }

    /// <summary>
    /// Inbox ui를 instance하는 함수
    /// - inbox 기능이 추가되면서, Lobby2에서 번거롭게 inbox prefab을 포함하도록 할 필요가 없어짐.
    /// </summary>
    private static void InstanceInboxUI()
    {
        IDFControlHost guiTarget = null;

        if(Lobby2.Instance != null)
        {
            guiTarget = Lobby2.Instance.Panels.UserInteractivePanel; // uielement를 child로 인스턴스할 곳. dfGuiManger, dfPanel 둘다 IDFControlHost를 상속받고있음.
        }

        if(guiTarget == null)
        {
            return;
        }

        GameObject prefab = Resources.Load("Prefab/Inbox/InboxUI", typeof(GameObject)) as GameObject;

        if(prefab == null)
        {
            return;
        }

        guiTarget.AddPrefab(prefab);
    }

    #endregion


    int mInboxNum = 0;

    private void Awake()
    {
        Instance = this;

        Client.Instance.OnInboxContentUpdate += OnInboxContentUpdate;
        Client.Instance.OnInboxReveiveResult += OnInboxReceiveResult;
    }

    private void OnDestroy()
    {
        Instance = null;

        Client.Instance.OnInboxContentUpdate -= OnInboxContentUpdate;
        Client.Instance.OnInboxReveiveResult -= OnInboxReceiveResult;
    }

    //-----------------------------------------
    #region Network
    private void OnInboxContentUpdate(bool success, List<Ixvirex.Tank.UI.V3.InboxItem.GiftInfo> list)
    {
        // Client reports the uGUI inbox's gift type; this screen's rows hold its own, same fields.
        ContentUpdate(success, list == null ? null : list.ConvertAll(g => new InboxItem.GiftInfo { Bid = g.Bid, RewardNo = g.RewardNo, ItemNum = g.ItemNum, SendDate = g.SendDate, IsReceive = g.IsReceive }));
    }

    private void OnInboxReceiveResult(bool success, System.Object[] objs)
    {
        ReceiveResult(success, objs);
    }

    public void ContentUpdate(bool success, List<InboxItem.GiftInfo> list)
    {
        if(success)
        {
            // The count is kept to detect when the last gift is claimed; a failed update leaves
            // both the count and the list unchanged.
            mInboxNum = list.Count;

            m_InboxUI.ContentUpdate(list);
        }
    }

    public void ReceiveResult(bool success, System.Object[] objs)
    {
        if(success)
        {
            int prevInboxNum = mInboxNum;

            // Each successful claim removes one, clamped at 0. Going from 1 to 0 clears the
            // session's BoxFlag and refreshes the menu hint, while starting from 0 changes
            // nothing.
            mInboxNum = Mathf.Max(0, mInboxNum - 1);
           
            if (objs != null && objs.Length > 0)
            {
                // Any extra objects returned with a successful claim go to the lucky bag display.
                m_LuckyBag.Refresh(objs);
            }

            if (prevInboxNum != 0 && mInboxNum == 0)
            {
                Client.Instance.SessionInfo.BoxFlag = false;

                Lobby2.Instance.SysMenu2.RefreshSubMenuHint();
            }
        }

        // On failure the first object is read as the error code for InboxUI; a success passes an
        // empty code.
        string errorCode = (!success && objs != null) ? Utility.ConvertToString(objs[0], string.Empty) : string.Empty;
        
        m_InboxUI.ReceiveResult(success, errorCode);

        if(success)
        {
            BattlePrepare.ResetSocketUpdateFlag();

            if(Lobby2.Instance != null)
            {
                Lobby2.Instance.ResetSocketUpdateFlag();
            }
        }
    }

    #endregion

    public bool OnBackClick()
    {   
        return Close();
    }

    private void Show(bool show)
    {

        m_InboxUI.Show(show);

        if (show)
        {
            InboxItemsRequest();

            // Registers the nearest dfControl at or above this component as the popup for back
            // clicks; hiding removes that registration.
            PopManager2.Register(this.GetComponentInParent<dfControl>(), this);
        }
        else
        {
            PopManager2.Remove(this);
        }
    }

    public void ClearItems()
    {
        m_InboxUI.ClearItems();
    }

    void InboxItemsRequest()
    {
        NetworkManager.Instance.WriteSocket("get_inbox_own_info");
    }

    public void GetReward(int bid)
    {
        // The bid is sent as a quoted string inside a bracketed list, so bid 42 sends
        // receive_inbox ["42"].
        NetworkManager.Instance.WriteSocket(string.Format("receive_inbox [\"{0}\"]", bid));
    }
}
