/*
 * Renders one mail row in a virtual scrolling list and passes its clicks to the page that owns the
 * list. The scroller hands each reused cell a backing item through OnScrollPanelItemVirtualize.
 * That item is kept in MailData and drawn as the sender, the title and an unread marker. Clicking
 * the mail marks it read on that shared MailboxData before the mail callback runs. Clicks on the
 * option button and its deselect are forwarded through delegates the page assigns. SetSelect is
 * driven from outside to move the highlight between rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class MailItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField]
        private Image m_SelectImage;
        [SerializeField]
        private Image m_Arrow;
        [SerializeField]
        private Text m_SenderName;
        [SerializeField]
        private Text m_MailTitle;
        [SerializeField]
        private Text m_ReadStatus;
        [SerializeField]
        private Button m_OptionBtn;
        [SerializeField]
        private Button m_MailBtn;

        /// <summary>
        /// Set through IUGUIVirtualScrollingTile; nothing in this class reads it.
        /// </summary>
        public int VirtualScrollItemIndex { get; set; }

        /// <summary>
        /// Replaced on every virtualize call. It becomes null when the backing item is not a
        /// MailboxData, and then the row's texts keep their previous values.
        /// </summary>
        public MailboxData MailData;
        /// <summary>
        /// Assigned by the owning page. While null, clicks only update the read state.
        /// </summary>
        public Action<MailboxData, RectTransform> MailBtnCallback;
        public Action<MailboxData, RectTransform> OptionBtnCallback;
        public Action OnDeselect;

        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // The as-cast yields null for any other type instead of throwing.
            MailData = backingListItem as MailboxData;
            if (MailData == null)
                return;

            string nickname;
            // With Legion "L1" and SenderName "P2", the row shows "[L1] P2"; with an empty Legion
            // it shows just "P2".
            if (string.IsNullOrEmpty(MailData.Legion))
                nickname = MailData.SenderName;
            else
                nickname = string.Format("[{0}] {1}", MailData.Legion, MailData.SenderName);
            m_SenderName.text = nickname;
            m_MailTitle.text = string.IsNullOrEmpty(MailData.MailTitle) ? Localization2.Localize("F10010") : MailData.MailTitle;
            // Besides setting the marker, this writes the same value back into MailData. It
            // changes nothing here, but the method is shared with the click path.
            SetReadStatus(MailData.isRead);
        }

        void Awake()
        {
            m_MailBtn.onClick.AddListener(OnMailClick);
            m_OptionBtn.onClick.AddListener(OnOptionClick);

            EventTriggerListener.Get(m_OptionBtn.gameObject).onDeselect = OnOptionDeselect;
        }

        void OnDestroy()
        {
            m_MailBtn.onClick.RemoveListener(OnMailClick);
            m_OptionBtn.onClick.RemoveListener(OnOptionClick);
        }

        /// <summary>
        /// Writing isRead into the shared MailboxData keeps the row read when the cell is recycled
        /// and redrawn from the same object. MailData must be non-null.
        /// </summary>
        void SetReadStatus(bool isRead)
        {
            m_ReadStatus.text = isRead ? string.Empty : Localization2.Localize("F10047");
            MailData.isRead = isRead;
        }

        public void SetSelect(bool visible)
        {
            m_SelectImage.enabled = visible;
            m_Arrow.enabled = visible;
        }

        void OnMailClick()
        {
            // Marking the mail read before invoking the callback means the page already sees
            // isRead as true.
            SetReadStatus(true);

            if (MailBtnCallback != null)
                MailBtnCallback(MailData, m_MailBtn.GetComponent<RectTransform>());
        }

        void OnOptionClick()
        {
            if (OptionBtnCallback != null)
                OptionBtnCallback(MailData, m_OptionBtn.GetComponent<RectTransform>());
        }

        void OnOptionDeselect(GameObject go, UnityEngine.EventSystems.BaseEventData eventData)
        {
            if (OnDeselect != null)
                OnDeselect();
        }
    }
}
