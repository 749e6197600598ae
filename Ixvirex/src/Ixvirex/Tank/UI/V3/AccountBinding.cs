/*
 * Shows which Google, Facebook and VK accounts are linked to the current login and opens the bind
 * or switch flow. Opening the panel locks both buttons and sends do_guestID_info, and a successful
 * info reply fills each row and unlocks them. Bind, switch and unbind replies from Client update
 * the same rows, so this panel stays in step while AccountBindingAction works on top of it. The
 * active state of each Connected image is the panel's record of what is linked: it drives the
 * AccountIsBound label and is handed to AccountBindingAction on each button click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 帳號綁定面板
    /// </summary>
    [NullCheckable]
    public class AccountBinding : MonoSingleton<AccountBinding>, IPopPanel
    {
        /// <summary>
        /// Type codes compared against the type string in server replies. AccountBindingAction also
        /// uses them in its bind, switch and unbind requests.
        /// </summary>
        public const string GOOGLE = "google";
        public const string FACEBOOK = "fb";
        public const string VK = "vk";

        private const string PREFAB = "Prefab/Lobby3/AccountBinding/AccountBinding";

        public Text MyAccount;

        public Text GoogleAccount;

        public Text FacebookAccount;

        public Text VKAccount;

        public Image GoogleConnected;

        public Image FacebookConnected;

        public Image VKConnected;

        public Text AccountIsBound;

        public Button BindBtn;

        public Button SwitchBtn;


        /// <summary>
        /// 初始化綁定面板
        /// </summary>
        /// <param name="parent">父層</param>
        public static void Initial(RectTransform parent)
        {
            // The prefab is added only when no instance exists. The next lines read Instance
            // again, so they rely on the added prefab having set it.
            if (MonoSingleton<AccountBinding>.Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
            }
            
            // Moving the panel to the last sibling draws it above the other children of the same
            // parent.
            MonoSingleton<AccountBinding>.Instance.transform.SetAsLastSibling();
            UIPanelManager.Open(MonoSingleton<AccountBinding>.Instance, false);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        // Use this for initialization
        void Start()
        {
            BindBtn.onClick.AddListener(BindBtn_Click);
            SwitchBtn.onClick.AddListener(SwitchBtn_Click);
            // Bind and switch replies share one handler because both report a newly linked account
            // in the same form.
            Client.Instance.OnDoGuestIdBind += Instance_OnDoGuestIdBindSwitch;
            Client.Instance.OnDoGuestIdSwitch += Instance_OnDoGuestIdBindSwitch;
            Client.Instance.OnDoGuestIdUnbind += Instance_OnDoGuestIdUnbind;
            Client.Instance.OnDoGuestIdInfo += Instance_OnDoGuestIdInfo;
        }

        /// <summary>
        /// 物件被 Destroy 時會呼叫
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handlers keeps Client from calling into this panel after it is
            // destroyed.
            Client.Instance.OnDoGuestIdBind -= Instance_OnDoGuestIdBindSwitch;
            Client.Instance.OnDoGuestIdSwitch -= Instance_OnDoGuestIdBindSwitch;
            Client.Instance.OnDoGuestIdUnbind -= Instance_OnDoGuestIdUnbind;
            Client.Instance.OnDoGuestIdInfo -= Instance_OnDoGuestIdInfo;
        }

        private void Instance_OnDoGuestIdBindSwitch(int returnCode, string type, string userId, string errMsg)
        {
            // Failed replies change nothing here, since AccountBindingAction shows the error. An
            // unrecognized type still turns the bound label on.
            if (returnCode == 1)
            {
                switch (type)
                {
                    case AccountBinding.GOOGLE:
                        GoogleAccount.text = userId;
                        Utility.SetActive(GoogleConnected, true);
                        break;
                    case AccountBinding.FACEBOOK:
                        FacebookAccount.text = userId;
                        Utility.SetActive(FacebookConnected, true);
                        break;
                    case AccountBinding.VK:
                        VKAccount.text = userId;
                        Utility.SetActive(VKConnected, true);
                        break;
                    default:
                        break;
                }
                Utility.SetActive(AccountIsBound, true);
            }
        }

        private void Instance_OnDoGuestIdUnbind(int returnCode, string type, string errMsg)
        {
            if (returnCode == 1)
            {
                switch (type)
                {
                    case AccountBinding.GOOGLE:
                        GoogleAccount.text = Localization2.GetLang("inf216");
                        Utility.SetActive(GoogleConnected, false);
                        break;
                    case AccountBinding.FACEBOOK:
                        FacebookAccount.text = Localization2.GetLang("inf216");
                        Utility.SetActive(FacebookConnected, false);
                        break;
                    case AccountBinding.VK:
                        VKAccount.text = Localization2.GetLang("inf216");
                        Utility.SetActive(VKConnected, false);
                        break;
                    default:
                        break;
                }
            }
            // This runs even when the unbind failed, and recomputes the label from whichever
            // Connected images remain active. For example, unbinding Google while Facebook is
            // linked keeps the label shown.
            Utility.SetActive(AccountIsBound, (GoogleConnected.gameObject.activeSelf || FacebookConnected.gameObject.activeSelf || VKConnected.gameObject.activeSelf));
        }
        
        private void Instance_OnDoGuestIdInfo(int returnCode, string google, string facebook, string vk, string errMsg)
        {
            // Both buttons become usable only after a successful info reply, so bind and switch
            // start from a known link state.
            BindBtn.interactable = returnCode == 1;
            SwitchBtn.interactable = returnCode == 1;
            if (returnCode == 1)
            {
                string notBindMsg = Localization2.GetLang("inf216");
                // A null or empty id means not linked: the row shows the inf216 text and hides its
                // Connected image.
                if (string.IsNullOrEmpty(google))
                {
                    GoogleAccount.text = notBindMsg;
                    Utility.SetActive(GoogleConnected, false);
                }
                else
                {
                    GoogleAccount.text = google;
                    Utility.SetActive(GoogleConnected, true);
                }
                if (string.IsNullOrEmpty(facebook))
                {
                    FacebookAccount.text = notBindMsg;
                    Utility.SetActive(FacebookConnected, false);
                }
                else
                {
                    FacebookAccount.text = facebook;
                    Utility.SetActive(FacebookConnected, true);
                }
                if (string.IsNullOrEmpty(vk))
                {
                    VKAccount.text = notBindMsg;
                    Utility.SetActive(VKConnected, false);
                }
                else
                {
                    VKAccount.text = vk;
                    Utility.SetActive(VKConnected, true);
                }
                Utility.SetActive(AccountIsBound, (GoogleConnected.gameObject.activeSelf || FacebookConnected.gameObject.activeSelf || VKConnected.gameObject.activeSelf));
            }
        }

        private void BindBtn_Click()
        {
            SoundMgr.ClickSound();
            // Passes the current Connected states so that, for each account, the action panel can
            // choose between starting a login and offering unbind.
            AccountBindingAction.Initial(transform.parent as RectTransform,
                                         AccountBindingAction.Action.Bind,
                                         GoogleConnected.gameObject.activeSelf,
                                         FacebookConnected.gameObject.activeSelf,
                                         VKConnected.gameObject.activeSelf);
        }

        private void SwitchBtn_Click()
        {
            SoundMgr.ClickSound();
            // The same flags are passed here, although Switch mode hides every marker and does not
            // use them.
            AccountBindingAction.Initial(transform.parent as RectTransform,
                                         AccountBindingAction.Action.Switch,
                                         GoogleConnected.gameObject.activeSelf,
                                         FacebookConnected.gameObject.activeSelf,
                                         VKConnected.gameObject.activeSelf);
        }
        
        #region IPopPanel
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.ACCOUNT_BINDING; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Resets the panel to a locked, unbound state before asking the server. The reply to
            // do_guestID_info arrives through Instance_OnDoGuestIdInfo and fills in the rest.
            gameObject.SetActive(true);
            MyAccount.text = Client.Instance.SessionInfo.Account;
            BindBtn.interactable = false;
            SwitchBtn.interactable = false;
            Utility.SetActive(AccountIsBound, false);
            Socket.WriteSocket("do_guestID_info");
        }

        public void ClosePopUI()
        {
            gameObject.SetActive(false);
        }
        #endregion
    }
}
