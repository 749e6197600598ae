/*
 * The inbox panel view. It fills a virtual scroll panel from GiftInfo lists, attaches claim and
 * icon click handlers to each created row, and toggles the no-message label and a receiving
 * overlay. A claim click remembers its row in mInboxItem, disables the row's button and asks
 * InboxLogic to send the request, and ReceiveResult later updates that same row. mInboxItem is set
 * to an InboxItemNull at start, after a failed claim and on hiding.
 */
using Ixvirex.Tank.UI.V3;
using System.Collections.Generic;
using UnityEngine;
using System;
using Ixvirex;

public class InboxUI : MonoBehaviour
{
    [SerializeField]
    private dfScrollPanel m_ScrollPanel;

    [SerializeField]
    private dfPanel m_SelfPanel;

    [SerializeField]
    private InboxLogic m_InboxLogic;

    [SerializeField]
    private dfLabel m_NoMessageLabel;

    [SerializeField]
    private dfPanel m_ReceivingUI;

    /// <summary>
    /// claim btn을 누른 inbox item.
    /// anonymous function에서 클로져로 inbox item을 참조하도록 할시,
    /// 원본 claim btn을 누른 inboxItem의 ClaimBtn을 참조하지 않고,
    /// 마지막 inboxItem의 ClaimBtn을 참조하여, 의도대로 처리가 되지 않기 때문에,
    /// 인스턴스 변수를 두어 원하는 i('클로져 = foreach loop안에서 선언된 i)번째 inboxItem을 참조하도록 함.
    /// </summary>
    private IInboxItem mInboxItem;
    /// <summary>
    /// Assigned instead of null so that ReceiveResult can call through mInboxItem without checks.
    /// </summary>
    private readonly IInboxItem INBOX_ITEM_NULL = new InboxItemNull();

    public dfScrollPanel ScrollPanel
    {
        get { return m_ScrollPanel; }
    }

    private bool IsOpening
    {
        get
        {
            return m_SelfPanel.IsVisible;
        }
    }

    private void Awake()
    {
        mInboxItem = INBOX_ITEM_NULL;

        Show(false);
        ShowNoMessage(false);
        OpenReceivingUI(false);
    }

	public void ContentUpdate(List<InboxItem.GiftInfo> list)
	{
        // Updates that arrive while the panel is hidden are dropped; InboxLogic requests fresh
        // data whenever it shows the panel.
        if (!IsOpening) return;

        var count = list.Count;

        ShowNoMessage(count == 0);

        // Handlers are removed from the current rows before new ones are attached below, so a row
        // present in both passes holds each handler only once.
        ClearItems();

        if (count > 0)
        {
            // 가상 스크롤을 시작하는 함수. 스크롤 패널에 뿌려주는 인덱스 정보를 초기화합니다.
            ScrollPanel.ResetVirtualScrollingData();

            // 초기 값을 받아가서 스크롤 패널에 뿌려줍니다.
            ScrollPanel.Virtualize(list);
        
            // 생성된 아이템에 버튼 등의 콜백을 달아줍니다
            foreach (dfControl w in ScrollPanel.Controls)
            {
                // Only controls carrying an InboxItem get the claim and detail handlers.
                var inboxItem = w.GetComponent<InboxItem>();

                if (inboxItem != null)
                {
                    inboxItem.ClaimBtn.Click += OnReceiveReward;
                    inboxItem.IconBig.Click += OnItemDetail;
                }
            }
        }
	}

    public void ClearItems()
    {
        foreach (dfControl w in ScrollPanel.Controls)
        {
            var giftItem = w.GetComponent<InboxItem>();

            if (giftItem != null)
            {
                giftItem.ClaimBtn.Click -= OnReceiveReward;
                giftItem.IconBig.Click -= OnItemDetail;
            }
        }

        // 가상 스크롤을 끝내는 함수. 스크롤 패널에 뿌려진 요소를 정리합니다.
        ScrollPanel.ResetVirtualScrollingData();
    }

    private void OnItemDetail(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // GetComponentInParent checks the clicked control and then its ancestors. Only ITEM rows
        // open a detail, which is passed the row's Msg.
        var item = control.GetComponentInParent<InboxItem>();

        if (item != null              &&
            item.Data  != null        &&
            item.Data.Type == (int)InboxTypeEnum.ITEM)
        {
            ItemDetail.OpenDeatail(item.Data.Msg, false);
        }
    }

    private void OnReceiveReward(dfControl control, dfMouseEventArgs mouseEvent)
    {
        var item = control.GetComponentInParent<InboxItem>();

        if (item != null &&
           item.Data != null)
        {
            // The overlay shows and the claim button is disabled before sending, so the row cannot
            // be claimed again while the request is pending.
            OpenReceivingUI(true);
            mInboxItem = item;
            mInboxItem.SetClaimButton(false);
            m_InboxLogic.GetReward(mInboxItem.Bid);
        }
    }

    public void ReceiveResult(bool success, string errorCode)
    {
        OpenReceivingUI(false);

        if(success)
        {
            // On success the row is marked received and its check mark fades in, and mInboxItem
            // keeps pointing at it.
            mInboxItem.SetReceiven(true);
            mInboxItem.SetClaimButton(false);
            mInboxItem.SetCheckTag(true, true);
        }
        else
        {
            // On failure the claim button is enabled again and the reference is dropped.
            mInboxItem.SetClaimButton(true);
            mInboxItem = INBOX_ITEM_NULL;
        }

        if(!string.IsNullOrEmpty(errorCode))
        {
            // The error text is localized from the code, with "10054" passed as the fallback code.
            LobbyAlert.AddMessage(CommonTools.GetErrorLang(errorCode, "10054"));
        }
    }

    public void Show(bool visible)
    {
        m_SelfPanel.IsVisible = visible;
        
        if(!visible)
        {
            // A claim result that arrives after closing therefore reaches the null object instead
            // of a hidden row.
            mInboxItem = INBOX_ITEM_NULL; // null방지
        }
    }

    private void ShowNoMessage(bool visible)
    {
        m_NoMessageLabel.IsVisible = visible;
    }

    private void OpenReceivingUI(bool visible)
    {
        m_ReceivingUI.IsVisible = visible;
    }
}
