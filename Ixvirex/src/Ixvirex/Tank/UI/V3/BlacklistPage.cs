/*
 * Shows the blacklist tab of the community window and lets the player remove a name from it. Open
 * shows a wait overlay and then either requests the list from the server or, when CommunityData
 * already has entries, renders at once. The list reply and a successful removal both lead to
 * OnPageReady, which closes the overlay, fills the scroll view and count tip, and shows the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class BlacklistPage : MonoBehaviour, ICommunityPage
    {
        //--Component--//
        [SerializeField]
        private CanvasGroup m_SelfPanel = null;
        [SerializeField]
        private UGUIClipHelpper m_Scroll = null;
        [SerializeField]
        private Text m_TotalTip = null;


        //--Function--//
        public CommunityUI.TabType PageType
        {
            get
            {
                return CommunityUI.TabType.Blacklist;
            }
        }

        public void Open()
        {
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10F);

            // An empty cache always triggers a fetch, so a blacklist that really is empty is
            // requested again on every open.
            if (CommunityData.BlacklistList.Count == 0)
                Socket.WriteSocket("ignore_list");
            else
                OnPageReady();
        }

        public void Close()
        {
            ShowPage(false);
        }

        private void Awake()
        {
            Client.Instance.OnIgnoreList += Instance_OnIgnoreList;
            Client.Instance.OnDeleteIgnore += Instance_OnDeleteIgnore;
        }

        private void OnDestroy()
        {
            Client.Instance.OnIgnoreList -= Instance_OnIgnoreList;
            Client.Instance.OnDeleteIgnore -= Instance_OnDeleteIgnore;
        }

        private void ShowPage(bool visible)
        {
            m_SelfPanel.alpha = visible ? 1.0F : 0.0F;
            m_SelfPanel.interactable = visible;
            m_SelfPanel.blocksRaycasts = visible;
        }

        private void OnPageReady()
        {
            // not current page
            if (CommunityUI.Instance.CurrentPage.PageType != CommunityUI.TabType.Blacklist)
                return;

            ProcessUI.CloseUI();
            m_Scroll.Virtualize(CommunityData.BlacklistList, true);

            // Hook clickPeace event
            for (int i = 0; i < m_Scroll.Cells.Count; ++i)
            {
                BlacklistItem item = m_Scroll.Cells[i].GetComponent<BlacklistItem>();
                if (item != null)
                    item.onPeaceClick = OnPeaceClick;
            }
            SetTotalTip();
            ShowPage(true);
        }

        private void SetTotalTip()
        {
            int current = CommunityData.BlacklistList.Count;
            int max = Client.Instance.SessionInfo.MaxBlacklistNumber;
            // At or over the limit the count is wrapped in a color tag: 20 of 20 gives
            // "<color=#ff0000>20</color>/20", while 19 of 20 gives "19/20".
            string total = current >= max ? "<color=#ff0000>{0}</color>/{1}" : "{0}/{1}";
            m_TotalTip.text = string.Format(total, current, max);
        }

        private void OnPeaceClick(BlacklistData blacklistData)
        {
            if (blacklistData == null)
                return;

            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10.0F);
            // Sends the UID as a one-element bracketed list, for example del_ignore ["abc"]; the
            // page then waits for the delete reply.
            Socket.WriteSocket(string.Format("del_ignore [\"{0}\"]", blacklistData.UID));
        }

        private void Instance_OnIgnoreList(System.Collections.Generic.List<object> obj)
        {
            OnPageReady();
        }

        private void Instance_OnDeleteIgnore(int success, string uid, string errMsg)
        {
            if (success == 1)
                OnPageReady();
            else
            {
                ProcessUI.CloseUI();
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
    }
}
