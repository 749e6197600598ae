/*
 * Shows the body of a selected mail with its title, send time and a reply button, plus an
 * unread-count tip. A caller passes the mail through SetMailContent, which fills the texts and
 * reveals the content panel. ShowBackground(false) hides both the background and the content,
 * while ShowBackground(true) leaves the content hidden until SetMailContent runs. A successful
 * OnDeleteMail reply clears the view when the deleted mail is the one shown, and it refreshes the
 * unread count.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class MailContent : MonoBehaviour
    {
        [SerializeField] private RectTransform m_ArrowPanel;
        [SerializeField] private CanvasGroup m_ContentPanel;

        [SerializeField] private UGUI.Image m_Background;
        [SerializeField] private UGUI.Image m_Arrow;

        [SerializeField] private UGUI.Text m_SendTime;
        [SerializeField] private UGUI.Text m_MailTitle;
        [SerializeField] private UGUI.Text m_MailContent;
        [SerializeField] private UGUI.Text m_UnreadTip;

        [SerializeField] private UGUI.Button m_ReplyBtn;

        private MailContentData mMailContentData;





        #region Mono
        private void Awake()
        {
            m_ReplyBtn.onClick.AddListener(OnReplyClick);
            Client.Instance.OnDeleteMail += Instance_OnDeleteMail;
        }
        private void OnDestroy()
        {
            m_ReplyBtn.onClick.RemoveListener(OnReplyClick);
            Client.Instance.OnDeleteMail -= Instance_OnDeleteMail;
        }
        #endregion

        public void ShowBackground(bool visible)
        {
            m_Background.enabled = visible;

            if (!visible)
                ShowContent(false);
        }

        private void ShowContent(bool visible)
        {
            m_ContentPanel.alpha = visible ? 1 : 0;
            m_ContentPanel.interactable = visible;
            m_ContentPanel.blocksRaycasts = visible;
        }

        public void SetUnreadTip(bool visible)
        {
            m_UnreadTip.enabled = visible;

            if (visible)
            {
                // Counts the entries in CommunityData.MailboxList whose isRead is false. The count
                // is recomputed only when the tip is shown.
                int unreadCount = CommunityData.MailboxList.FindAll((MailboxData m) =>
                {
                    return m.isRead == false;
                }).Count;

                m_UnreadTip.text = string.Format(Localization2.Localize("F10024"), unreadCount);
            }
        }

        public void SetMailContent(MailContentData contentData)
        {
            mMailContentData  = contentData;

            // An empty or null title falls back to the localized text for F10010.
            m_MailTitle.text = string.IsNullOrEmpty(mMailContentData.MailTitle) ? Localization2.Localize("F10010") : mMailContentData.MailTitle;
            m_MailContent.text = mMailContentData.MailContent;

            DateTime sendTime = Utility.GetDateTime(mMailContentData.SendTime).ToLocalTime();
            // The send time is converted to local time and shown with year, month, day, hour and
            // minute.
            m_SendTime.text = string.Format("{0:yyyy / MM / dd  HH:mm}", sendTime);

            ShowContent(true);
        }

        private void OnReplyClick()
        {
            // Reads the mail stored by SetMailContent, so that must have run first. The prefix is
            // always added, so replying to "RE: Hi" gives "RE: RE: Hi".
            string receiver = mMailContentData.SenderName;
            string title    = "RE: " + mMailContentData.MailTitle;

            CommunityUI.Instance.OpenSendMail(SendMailUI.SendType.Reply, receiver, title);
        }





        private void Instance_OnDeleteMail(int success, string mailId, string errMsg)
        {
            // Failed deletes change nothing in this view.
            if (success != 1)
                return;


            // 刪除的信件 是目前顯示的 mail
            if (mMailContentData != null && mailId == mMailContentData.MailId)
            {
                this.ShowBackground(false);
                this.SetUnreadTip(true);             // 刷新未讀訊息數
            }
            else if (m_UnreadTip.enabled)   // 顯示未讀數
            {
                this.SetUnreadTip(true);            // 刷新未讀訊息數
            }
        }
    }
}
