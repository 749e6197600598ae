/*
 * Runs the mailbox tab of the community screen: it lists mail, shows a mail's content and deletes
 * mail through socket requests. Open shows a progress indicator and sends "mail_list". The
 * OnMailList reply calls OnPageReady, which fills the virtual scroll from
 * CommunityData.MailboxList and hooks each cell's delegates back into this page. Selecting a mail
 * shows its content from a local cache, or sends "mail_content" and queues the mail so the reply
 * can be matched to it. The option panel keeps its own target, mSelectMailOption, which "del_mail"
 * uses. A successful delete rebuilds the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class MailboxPage : MonoBehaviour, ICommunityPage
    {
        [SerializeField]
        private CanvasGroup m_SelfPanel;
        [SerializeField]
        private UGUIClipHelpper m_Scroll;
        [SerializeField]
        private Text m_DeleteTip;
        [SerializeField]
        private Text m_TotalTip;

        [SerializeField]
        private Button m_NewMailBtn;
        [SerializeField]
        private Button m_DeleteBtn;

        [SerializeField]
        private CommunityOptionPanel m_OptionPanel;
        [SerializeField]
        private MailContent m_MailContent;

        public CommunityUI.TabType PageType { get { return CommunityUI.TabType.Mailbox; } }

        /// <summary>
        /// Mail whose content is on display, compared by reference with rows and replies. ResetPage
        /// sets it to null.
        /// </summary>
        private MailboxData mSelectMail;
        /// <summary>
        /// Kept apart from mSelectMail, so opening options on a row does not change the content on
        /// display.
        /// </summary>
        private MailboxData mSelectMailOption;
        /// <summary>
        /// Fetched contents, searched by MailId. ResetPage does not clear it, so content fetched
        /// once is reused when the page is opened again.
        /// </summary>
        private List<MailContentData> mMailContentList;
        /// <summary>
        /// Mails whose "mail_content" request is still out, first in first out. Replies are matched
        /// by arrival order, not by id.
        /// </summary>
        private Queue<MailboxData> mPendingContentMails = new Queue<MailboxData>();

        public void Open()
        {
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
            // Clears both selections before the list request, so no stale selection survives until
            // the reply.
            ResetPage();
            Socket.WriteSocket("mail_list");
        }

        public void Close()
        {
            // Hides the page through the CanvasGroup only. The object stays alive and its Client
            // subscriptions remain in place.
            ShowPage(false);
        }

        void Awake()
        {
            mMailContentList = new List<MailContentData>();

            m_NewMailBtn.onClick.AddListener(OnNewMailClick);
            m_DeleteBtn.onClick.AddListener(OnDeleteClick);

            // Subscribed in Awake and removed in OnDestroy, so replies are handled while the page
            // is hidden too.
            Client.Instance.OnMailList += Instance_OnMailList;
            Client.Instance.OnMailContent += Instance_OnMailContent;
            Client.Instance.OnDeleteMail += Instance_OnDeleteMail;
        }

        void OnDestroy()
        {
            m_NewMailBtn.onClick.RemoveListener(OnNewMailClick);
            m_DeleteBtn.onClick.RemoveListener(OnDeleteClick);

            Client.Instance.OnMailList -= Instance_OnMailList;
            Client.Instance.OnMailContent -= Instance_OnMailContent;
            Client.Instance.OnDeleteMail -= Instance_OnDeleteMail;
        }

        void ShowPage(bool visible)
        {
            // Alpha alone would still catch clicks. Turning off interactable and blocksRaycasts
            // makes a hidden page neither draw nor take input.
            m_SelfPanel.alpha = (visible) ? 1 : 0;
            m_SelfPanel.interactable = (visible);
            m_SelfPanel.blocksRaycasts = (visible);
        }

        void ResetPage()
        {
            mSelectMail = null;
            mSelectMailOption = null;
            m_MailContent.ShowBackground(false);
            m_MailContent.SetUnreadTip(false);
        }

        void OnPageReady()
        {
            ProcessUI.CloseUI();
            m_Scroll.Virtualize(CommunityData.MailboxList, true);

            // Every visible cell is rewired on each rebuild. Plain assignment instead of += keeps
            // repeated rebuilds from stacking handlers. The highlights are cleared here, but
            // mSelectMail is left as it was.
            for (int i = 0; i < m_Scroll.Cells.Count; i++)
            {
                MailItem mailItem = m_Scroll.Cells[i].GetComponent<MailItem>();
                if (mailItem != null)
                {
                    mailItem.SetSelect(false);
                    mailItem.MailBtnCallback = OnMailClick;
                    mailItem.OptionBtnCallback = OnOptionClick;
                    mailItem.OnDeselect = () => { m_OptionPanel.OnTargetDeselect(); };
                }
            }

            SetTotalTip();
            ShowPage(true);
        }

        void SetTotalTip()
        {
            var allCount = CommunityData.MailboxList.Count;
            var maxCount = Client.Instance.SessionInfo.MaxMailNumber;
            // With 50 mails and a maximum of 50, the count shows in red as "50/50"; with 49 it
            // shows as plain "49/50".
            string frmt = (allCount >= maxCount) ? "<color=#ff0000>{0}</color>/{1}" : "{0}/{1}";
            m_TotalTip.text = string.Format(frmt, allCount, maxCount);
        }

        void OnMailClick(MailboxData mailData, RectTransform mailBtn)
        {
            if (mailData == null)
                return;

            mSelectMail = mailData;

            m_MailContent.ShowBackground(true);
            m_MailContent.SetUnreadTip(false);

            // Only the row whose MailData is the same object as the clicked mail stays
            // highlighted.
            for (int i = 0; i < m_Scroll.Cells.Count; i++)
            {
                MailItem mailItem = m_Scroll.Cells[i].GetComponent<MailItem>();
                if (mailItem != null)
                    mailItem.SetSelect(mailItem.MailData == mailData);
            }

            // On a cache hit the content is shown at once and no request is sent.
            MailContentData data = mMailContentList.Find((MailContentData m) => { return m.MailId == mailData.MailId; });
            if (data != null)
            {
                m_MailContent.SetMailContent(data);
            }
            else
            {
                // The mail is queued before the request is written, so the reply handler can
                // dequeue it.
                mPendingContentMails.Enqueue(mailData);
                Socket.WriteSocket(Socket.CombineString("mail_content", mailData.MailId));
            }
        }

        void OnNewMailClick()
        {
            CommunityUI.Instance.OpenSendMail(SendMailUI.SendType.Normal, string.Empty, string.Empty);
        }

        void OnOptionClick(MailboxData mailData, RectTransform optionBtn)
        {
            // The option button acts as a toggle. While the panel is open, a click on any row only
            // closes it and does not retarget it.
            if (m_OptionPanel.isOpen)
            {
                m_OptionPanel.ClosePanel();
                return;
            }

            mSelectMailOption = mailData;

            m_OptionPanel.OpenOptionPanel(optionBtn);
            SetDeleteTip(mailData.DeleteTime);
        }

        void OnDeleteClick()
        {
            // Without an option target nothing is sent. The list refreshes in
            // Instance_OnDeleteMail, not here.
            if (mSelectMailOption == null)
                return;

            m_OptionPanel.ClosePanel();
            Socket.WriteSocket(Socket.CombineString("del_mail", mSelectMailOption.MailId));
        }

        void SetDeleteTip(DateTime deleteTime)
        {
            // The count is rounded up. 2.3 days left shows 3, and a time 0.5 days in the past
            // shows 0.
            TimeSpan deltaTS = deleteTime - DateTime.Now;
            int days = Mathf.CeilToInt((float)deltaTS.TotalDays);
            m_DeleteTip.text = string.Format(Localization2.Localize("F10023"), days);
        }

        void Instance_OnMailList(List<object> obj)
        {
            // The unread tip is turned on before the rebuild. The List argument is not read; the
            // rows come from CommunityData.MailboxList.
            m_MailContent.SetUnreadTip(true);
            OnPageReady();
        }

        void Instance_OnMailContent(int success, Dictionary<string, object> dict, string errMsg)
        {
            ProcessUI.CloseUI();

            // The reply is applied to the mail whose request went out first and is still pending,
            // and it is shown only if that mail is still selected.
            MailboxData requestMail = (mPendingContentMails.Count > 0) ? mPendingContentMails.Dequeue() : mSelectMail;
            if (requestMail == null)
            {
                DebugHelper.LogError("找不到選擇的信件");
                return;
            }
            else if (dict == null)
            {
                DebugHelper.FormatLogError("obj as Dictionary<string, object> error, mail id : {0}", requestMail.MailId);
                return;
            }

            if (success == 1)
            {
                // Id, title and sender come from the list entry. Only the content and "ctime" are
                // read from the reply, with defaults of empty and 0.
                string id = requestMail.MailId;
                string title = requestMail.MailTitle;
                string sendId = requestMail.SenderId;
                string sendName = requestMail.SenderName;
                string content = Utility.GetStringValue<string, object>(dict, "content", string.Empty);
                int sendTime = Utility.GetIntValue<string, object>(dict, "ctime", 0);

                var data = new MailContentData(id, title, content, sendId, sendName, sendTime);
                // The content is cached even when another mail was selected meanwhile, so a later
                // click on this mail needs no request.
                mMailContentList.Add(data);
                if (requestMail == mSelectMail)
                    m_MailContent.SetMailContent(data);
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        void Instance_OnDeleteMail(int success, string mailId, string errMsg)
        {
            if (success == 1)
            {
                // The rebuild reads CommunityData.MailboxList; mailId is not read here.
                OnPageReady();

                LobbyAlertUI.AddMessage(Localization2.Localize("F10046"));
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
    }

    /// <summary>
    /// Holds one mail's fetched content together with its list fields; SendTime is the raw "ctime"
    /// integer.
    /// </summary>
    public class MailContentData
    {
        public string MailId;
        public string MailTitle;
        public string MailContent;
        public string SenderId;
        public string SenderName;
        public int SendTime;

        public MailContentData(string mailId, string mailTitle, string mailContent, string senderId, string senderName, int sendTime)
        {
            MailId = mailId;
            MailTitle = mailTitle;
            MailContent = mailContent;
            SenderId = senderId;
            SenderName = senderName;
            SendTime = sendTime;
        }
    }
}
