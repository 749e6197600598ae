/*
 * Entry point for the inbox panel. OpenUI instantiates the panel prefab under the lobby's top
 * layer when no instance exists, then opens it through UIPanelManager; showing the panel sends
 * "get_inbox_own_info" over the socket. Client events deliver the gift list and claim results. The
 * list goes to InboxUI for display. A claim result updates the local gift count, opens the
 * lucky-bag view for returned rewards, informs InboxUI and resets socket-update flags. The single
 * live instance sits in a static field set in Awake and cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class InboxLogic : MonoBehaviour, IPopPanel
    {

        private static InboxLogic mInstance = null;

        [SerializeField]
        Canvas m_Canvas;

        [SerializeField]
        GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        InboxUI m_InboxUI;

        [SerializeField]
        InboxLuckyBagUI m_LuckyBagUI;

        /// <summary>
        /// Gift count from the last successful list, decremented on each successful claim. It is
        /// used only to detect that the last gift was claimed.
        /// </summary>
        int mInboxNum;

        public static InboxLogic Instance
        {
            get { return mInstance; }
        }

        void Awake()
        {
            mInstance = this;
            Client.Instance.OnNewInboxContentUpdate += OnInboxContentUpdate;
            Client.Instance.OnInboxReveiveResult += OnInboxReceiveResult;
        }

        void OnDestroy()
        {
            mInstance = null;
            Client.Instance.OnNewInboxContentUpdate -= OnInboxContentUpdate;
            Client.Instance.OnInboxReveiveResult -= OnInboxReceiveResult;
        }

        static void CreateInstance()
        {
            GameObject go = Resources.Load("Prefab/Lobby3/InboxUI/InboxUI", typeof(GameObject)) as GameObject;

            if (go == null)
            {
                return;
            }

            RectTransform rt = Lobby.Instance.UITop;

            if (rt != null)
            {
                GameObject obj = uGUITools.AddPrefab(rt, go);

                if (obj == null)
                {
                    return;
                }
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.INBOX; }
        }

        public static void OpenUI()
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            // mInstance is set only in Awake, so this second check passes only if creating the
            // prefab brought an instance to life. A missing prefab or UITop leaves the panel
            // unopened.
            if (mInstance != null)
            {
                UIPanelManager.Open(Instance);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;

            m_InboxUI.ShowUI(isShow);

            // Every show sends a new request, so the list is reloaded each time the panel opens.
            if (isShow)
            {
                InboxItemsRequest();
            }
        }

        public void OnRewardClick(InboxItem item)
        {
            Instance.m_InboxUI.OnReceiveReward(item);
        }

        public void OnIconInfoClick(InboxItem item)
        {
            Instance.m_InboxUI.OnItemDetail(item);
        }

        void InboxItemsRequest()
        {
            NetworkManager.Instance.WriteSocket("get_inbox_own_info");
        }

        public void GetReward(int bid)
        {
            // The bid goes into a one-element string array, so bid 42 sends receive_inbox ["42"].
            NetworkManager.Instance.WriteSocket(string.Format("receive_inbox [\"{0}\"]", bid));
        }

        void OnInboxContentUpdate(bool success, List<InboxItem.GiftInfo> list)
        {
            ContentUpdate(success, list);
        }

        void OnInboxReceiveResult(bool success, object[] objs)
        {
            ReceiveResult(success, objs);
        }

        public void ContentUpdate(bool success, List<InboxItem.GiftInfo> list)
        {
            if (success)
            {
                mInboxNum = list.Count;

                m_InboxUI.ContentUpdate(list);
            }
        }

        public void ReceiveResult(bool success, object[] objs)
        {
            if (success)
            {
                int preInboxNum = mInboxNum;

                // Clamped at 0. From 1 the count drops to 0, and since preInboxNum was 1, BoxFlag
                // is cleared. From 0 it stays 0 and BoxFlag is left alone.
                mInboxNum = Mathf.Max(0, mInboxNum - 1);

                if (objs != null && objs.Length > 0)
                {
                    m_LuckyBagUI.OpenUI(objs);
                }

                if (preInboxNum != 0 && mInboxNum == 0)
                {
                    Client.Instance.SessionInfo.BoxFlag = false;
                }
            }

            // On failure with objs given, the first element of objs is the error code. On success
            // the code is empty, so InboxUI shows no socket error.
            string errorCode = !success && objs != null ? Utility.ConvertToString(objs[0], string.Empty) : string.Empty;

            m_InboxUI.ReceiveResult(success, errorCode);

            if (success)
            {
                BattlePrepare.ResetSocketUpdateFlag();

                if (Lobby2.Instance != null)
                {
                    Lobby2.Instance.ResetSocketUpdateFlag();
                }
            }
        }
    }
}
