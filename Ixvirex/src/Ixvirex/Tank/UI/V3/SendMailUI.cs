/*
 * Runs a pop-up for writing a mail, in four modes: normal, to a friend, reply and legion. OpenUI
 * builds the pop-up on first use from a Resources prefab placed under the lobby's top UI. It then
 * passes the mode, receiver and title to UIPanelManager as an object array, in the order OpenPopUI
 * reads them. PrepareMail clears every field and decides which are editable inputs and which are
 * fixed labels. OnSendClick validates and sends "new_mail" or "legion_new_mail", and the shared
 * reply handler closes the pop-up on success.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SendMailUI : MonoBehaviour, IPopPanel
    {
        /// <summary>
        /// Set by Awake and cleared by OnDestroy. It stays null until the prefab has been
        /// instantiated.
        /// </summary>
        private static SendMailUI mInstance = null;
        public static SendMailUI Instance { get { return mInstance; } }

        /// <summary>
        /// mInstance is not assigned here. OpenUI checks it again after this call and does nothing
        /// if it is still null.
        /// </summary>
        private static void CreateInstance()
        {
            var uiPrefab = Resources.Load ("Prefab/Lobby3/Community/SendMailUI", typeof(GameObject)) as GameObject;
            if (uiPrefab == null)
            {
                DebugHelper.LogError("The SendMailUI prefab is not exist !!!");
                return;
            }

            // If UITop is null, no object is created and nothing is logged.
            RectTransform transform = MonoSingleton<Lobby>.Instance.UITop;
            if (transform != null)
            {
                var go = uGUITools.AddPrefab(transform, uiPrefab);
                if (go == null)
                    DebugHelper.LogError("SendMailUI create game object error !!!");
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.SEND_MAIL; } }

        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private GraphicRaycaster m_Graphic;
        [SerializeField]
        private Text m_ReceiverLabel;
        [SerializeField]
        private Text m_TitleLabel;
        [SerializeField]
        private Text m_SendBtnText;
        [SerializeField]
        private InputField m_ReceiverInput;
        [SerializeField]
        private InputField m_TitleInput;
        [SerializeField]
        private InputField m_ContentInput;
        [SerializeField]
        private Button m_SendBtn;
        [SerializeField]
        private Text m_HelpText;

        public static void OpenUI(SendType sendType, string receiver = "", string title = "")
        {
            if (mInstance == null)
                CreateInstance();

            if (mInstance != null)
                UIPanelManager.Open(Instance, false, new object[]{ (int)sendType, receiver, title });
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public enum SendType
        {
            Normal = 0,
            SendFriend = 1,
            Reply = 2,
            Legion = 3,
        }

        private SendType mCurrentType;
        private string mReceiver = string.Empty;
        private string mTitle = string.Empty;

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // An unconvertible mode falls back to 0, which is Normal. args must hold at least
            // three entries.
            mCurrentType = (SendType)Utility.ConvertToInt32(args[0], 0);
            mReceiver = Utility.ConvertToString(args[1], string.Empty);
            mTitle = Utility.ConvertToString(args[2], string.Empty);

            ShowUI(true);
            PrepareMail();

            // Moves the canvas to last among its siblings so it draws above them.
            m_Canvas.GetComponent<RectTransform>().SetAsLastSibling();
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        void ShowUI(bool isShow)
        {
            // Hiding by disabling the Canvas and raycaster keeps the GameObject active, so the
            // Awake subscriptions keep working.
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        void Awake()
        {
            mInstance = this;
            m_SendBtn.onClick.AddListener(OnSendClick);

            // One handler serves both normal and legion send replies.
            Client.Instance.OnNewMail += Instance_OnNewMail;
            Client.Instance.OnLegionNewMail += Instance_OnNewMail;
        }

        void OnDestroy()
        {
            mInstance = null;
            m_SendBtn.onClick.RemoveListener(OnSendClick);

            Client.Instance.OnNewMail -= Instance_OnNewMail;
            Client.Instance.OnLegionNewMail -= Instance_OnNewMail;
        }

        void PrepareMail()
        {
            // Clearing everything first keeps text from a previous opening out of the new mode.
            m_ReceiverInput.text = string.Empty;
            m_TitleInput.text = string.Empty;
            m_ReceiverLabel.text = string.Empty;
            m_TitleLabel.text = string.Empty;
            m_ContentInput.text = string.Empty;
            Utility.SetActive(m_HelpText, false);

            // Friend mode: fixed receiver label with an editable title.
            if (mCurrentType == SendType.SendFriend)
            {
                Utility.SetActive(m_ReceiverInput, false);
                Utility.SetActive(m_TitleInput, true);
                Utility.SetActive(m_ReceiverLabel, true);
                Utility.SetActive(m_TitleLabel, false);
                m_ReceiverLabel.text = mReceiver;
                m_SendBtnText.text = Localization2.Localize("F10035");
            }
            else if (mCurrentType == SendType.Reply)
            {
                Utility.SetActive(m_ReceiverInput, false);
                Utility.SetActive(m_TitleInput, false);
                Utility.SetActive(m_ReceiverLabel, true);
                Utility.SetActive(m_TitleLabel, true);
                m_ReceiverLabel.text = mReceiver;
                m_TitleLabel.text = mTitle;
                m_SendBtnText.text = Localization2.Localize("F10012");
            }
            else if (mCurrentType == SendType.Legion)
            {
                Utility.SetActive(m_ReceiverInput, false);
                Utility.SetActive(m_TitleInput, true);
                Utility.SetActive(m_ReceiverLabel, true);
                Utility.SetActive(m_TitleLabel, false);
                m_ReceiverLabel.text = string.Format("[{0}]{1}", mReceiver, Localization2.GetLang("lgn078"));
                m_SendBtnText.text = Localization2.Localize("F10035");
                Utility.SetActive(m_HelpText, true);
                m_HelpText.text = Localization2.Localize("F10059");
            }
            else
            {
                Utility.SetActive(m_ReceiverInput, true);
                Utility.SetActive(m_TitleInput, true);
                Utility.SetActive(m_ReceiverLabel, false);
                Utility.SetActive(m_TitleLabel, false);
                m_SendBtnText.text = Localization2.Localize("F10035");
            }
        }

        void OnSendClick()
        {
            // Hidden inputs were emptied by PrepareMail, so their labels are used instead. In
            // legion mode the label reads "[name]suffix", which is non-empty and never equals the
            // player's nickname.
            string receiver = string.IsNullOrEmpty(m_ReceiverInput.text) ? m_ReceiverLabel.text : m_ReceiverInput.text;
            string title = string.IsNullOrEmpty(m_TitleInput.text) ? m_TitleLabel.text : m_TitleInput.text;
            string content = m_ContentInput.text;

            if (string.IsNullOrEmpty(receiver))
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10032"));
                return;
            }

            if (receiver == Client.Instance.SessionInfo.Nickname)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10039"));// 不能寄信給自己
                return;
            }

            // Content is required; an empty title is sent as is.
            if (string.IsNullOrEmpty(content))
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("F10056"));
                return;
            }

            // The progress indicator is closed in Instance_OnNewMail.
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);

            if (mCurrentType == SendType.Legion)
            {
                // A legion mail carries only title and content, no receiver.
                var sendString = Socket.CombineString("legion_new_mail", title, content);
                Socket.WriteSocket(sendString);
            }
            else
            {
                var sendString = Socket.CombineString("new_mail", receiver, title, content);
                Socket.WriteSocket(sendString);
            }
        }

        void Instance_OnNewMail(int success, string errMsg)
        {
            ProcessUI.CloseUI();

            if (success == 1)
            {
                // Only success closes the pop-up. On failure the typed text stays for another try.
                CloseUI();
                LobbyAlertUI.AddMessage(Localization2.Localize("F10045"));
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
    }
}
