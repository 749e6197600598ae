/*
 * Presents the inbox list and tracks one pending claim. ContentUpdate, while the canvas is on,
 * fills the virtual scroll list and updates the empty-inbox text and the lobby reward
 * notification. OnReceiveReward marks the clicked tile as claimed at once, shows the receiving
 * overlay and sends the claim through InboxLogic. ReceiveResult then confirms the tile or restores
 * its claim button, and hides the overlay. mInboxItem holds the tile awaiting a result and falls
 * back to INBOX_ITEM_NULL when the panel closes or a claim fails.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class InboxUI : MonoBehaviour
    {
        /// <summary>
        /// Lets ReceiveResult's calls on mInboxItem do nothing once the panel has closed or a claim
        /// has failed.
        /// </summary>
        readonly IInboxItem INBOX_ITEM_NULL = new InboxItemNull();

        [SerializeField]
        Canvas m_Canvas;

        [SerializeField]
        GraphicRaycasterEx m_GraphicEx;

        public GameObject InboxItemPrefab;

        [SerializeField]
        UGUIClipHelpper m_ClipHelpper;

        [SerializeField]
        RectTransform m_ScrollContent;

        [SerializeField]
        Text m_NoMessageText;

        [SerializeField]
        Button m_CloseBtn;

        [SerializeField]
        InboxLogic m_InboxLogic;

        [SerializeField]
        InboxReceivingUI m_InboxReceivingUI;

        IInboxItem mInboxItem;

        int mTotalRewardCount;

        bool IsOpening { get { return m_Canvas.enabled; } }

        public void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
            Utility.SetActive(m_CloseBtn, isShow);

            if (isShow == false)
            {
                m_InboxReceivingUI.ShowUI(isShow);
                mInboxItem = INBOX_ITEM_NULL;
            }
        }

        public void ContentUpdate(List<InboxItem.GiftInfo> list)
        {
            // Lists arriving while the panel is hidden are dropped; the next open requests a new
            // one.
            if (IsOpening == false)
            {
                return;
            }

            mTotalRewardCount = list.Count;

            ShowNoMessage(mTotalRewardCount == 0);

            m_ClipHelpper.Virtualize(list, true);

            TeachManager.StepEndGoNext(401);
        }

        public void OnReceiveReward(InboxItem item)
        {
            if (item != null)
            {
                OpenReceivingUI(true);

                mInboxItem = item;

                mInboxItem.SetClaimButton(false);
                mInboxItem.SetCheckTag(true, true);

                m_InboxLogic.GetReward(mInboxItem.Bid);

                TeachManager.StepEndGoNext(402);
            }
        }

        public void ReceiveResult(bool success, string errorCode)
        {
            if (success)
            {
                mInboxItem.SetReceiven(true);
                // When the count reaches zero, the lobby reward notification is turned off and the
                // inbox job removed, as ShowNoMessage does for an empty list.
                mTotalRewardCount--;

                if (mTotalRewardCount <= 0)
                {
                    MonoSingleton<Lobby>.Instance.Info.SetRewardNotify(false);

                    MonoSingleton<Job>.Instance.RemoveInbox();
                }
            }
            else
            {
                // Undoes the changes made in OnReceiveReward so the gift can be claimed again.
                mInboxItem.SetClaimButton(true);
                mInboxItem.SetCheckTag(false, false);
                mInboxItem = INBOX_ITEM_NULL;
            }

            if (string.IsNullOrEmpty(errorCode) == false)
            {
                LobbyAlertUI.AddSocketError(errorCode);
            }

            OpenReceivingUI(false);
        }

        public void OnItemDetail(InboxItem item)
        {
            if (item != null)
            {
                if (item.Data != null && item.Data.Type == 11)
                {
                    SoundMgr.ClickSound();

                    ItemDetailUI.OpenUI(Localization2.Localize(item.Data.Msg + "i"));
                }
            }
        }

        void ShowNoMessage(bool visible)
        {
            m_NoMessageText.enabled = visible;

            // The notification is on exactly when the list has gifts.
            MonoSingleton<Lobby>.Instance.Info.SetRewardNotify(visible == false);

            if (visible)
            {
                MonoSingleton<Job>.Instance.RemoveInbox();
            }
        }

        void OpenReceivingUI(bool visible)
        {
            m_InboxReceivingUI.ShowUI(visible);
        }
    }
}
