/*
 * Runs the bind, unbind and switch flows for the external account types. OpenPopUI fixes the mode
 * and the initial link markers. A provider button then either starts that provider's login (auth)
 * or first asks for confirmation through AccountBindingDialog. A token given to GetGoogleToken,
 * GetFBToken or GetVKToken becomes a do_guestID_bind or do_guestID_switch request, depending on
 * mCurrentAction, while a confirmed unbind sends do_guestID_unbind directly. Server replies raise
 * a full-screen success overlay or an alert, and a successful switch arms a logout that runs when
 * the overlay is dismissed or the panel closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 帳號綁定子畫面
    /// </summary>
    [NullCheckable]
    public class AccountBindingAction : MonoSingleton<AccountBindingAction>, IPopPanel
    {
        /// <summary>
        /// 帳號綁定狀態
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// 綁定
            /// </summary>
            Bind,

            /// <summary>
            /// 切換
            /// </summary>
            Switch,
        }

        private const string PREFAB = "Prefab/Lobby3/AccountBinding/AccountBindingAction";

        public Text Title;

        public Button GoogleBtn;

        public Button FacebookBtn;

        public Button VKbtn;

        public GameObject GoogleConnected;

        public GameObject FacebookConnected;

        public GameObject VKConnected;

        public Text Information;

        public Button SuccessFullScreenBtn;

        public Text SuccessText;

        /// <summary>
        /// The mode set by OpenPopUI. It decides what the provider buttons do and which request a
        /// token produces.
        /// </summary>
        private Action mCurrentAction;

        /// <summary>
        /// 關閉時是否進行登出
        /// </summary>
        private bool mLogoutOnClose;

        /// <summary>
        /// 初始化帳號綁定子畫面
        /// </summary>
        /// <param name="parent">父層</param>
        /// <param name="action">帳號綁定狀態</param>
        /// <param name="google">是否已經綁定Google</param>
        /// <param name="facebook">是否已經綁定Facebook</param>
        /// <param name="vk">是否已經綁定VK</param>
        public static void Initial(RectTransform parent, Action action, bool google, bool facebook, bool vk)
        {
            // As in AccountBinding, the following lines assume that adding the prefab has set
            // Instance.
            if (MonoSingleton<AccountBindingAction>.Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
            }
            
            MonoSingleton<AccountBindingAction>.Instance.transform.SetAsLastSibling();
            // The arguments are packed in the order OpenPopUI reads them: the mode, then the
            // Google, Facebook and VK link flags.
            UIPanelManager.Open(MonoSingleton<AccountBindingAction>.Instance, false, new object[] { action, google, facebook, vk });
        }

        // Use this for initialization
        void Start()
        {
            GoogleBtn.onClick.AddListener(GoogleBtn_Click);
            FacebookBtn.onClick.AddListener(FacebookBtn_Click);
            VKbtn.onClick.AddListener(VKbtn_Click);
            SuccessFullScreenBtn.onClick.AddListener(SuccessFullScreenBtn_Click);
            // When AccountBinding also exists, its handlers on these same events run too, so one
            // reply updates both panels.
            Client.Instance.OnDoGuestIdBind += Instance_OnDoGuestIdBind;
            Client.Instance.OnDoGuestIdSwitch += Instance_OnDoGuestIdSwitch;
            Client.Instance.OnDoGuestIdUnbind += Instance_OnDoGuestIdUnbind;
        }

        /// <summary>
        /// 物件被 Destroy 時會呼叫
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnDoGuestIdBind -= Instance_OnDoGuestIdBind;
            Client.Instance.OnDoGuestIdSwitch -= Instance_OnDoGuestIdSwitch;
            Client.Instance.OnDoGuestIdUnbind -= Instance_OnDoGuestIdUnbind;
        }

        /// <summary>
        /// 綁定帳號協定回應
        /// </summary>
        private void Instance_OnDoGuestIdBind(int returnCode, string type, string userId, string errMsg)
        {
            // A successful bind shows that account's marker. A failure only surfaces the server's
            // errMsg.
            if (returnCode == 1)
            {
                SocketSuccess(type, true, "inf209");
            }
            else
            {
                LobbyAlertUI.AddMessage(errMsg);
            }
        }

        /// <summary>
        /// 切換帳號協定回應
        /// </summary>
        private void Instance_OnDoGuestIdSwitch(int returnCode, string type, string userId, string errMsg)
        {
            if (returnCode == 1)
            {
                // Arms the logout that SuccessFullScreenBtn_Click and ClosePopUI perform once the
                // player leaves the success screen.
                mLogoutOnClose = true;

                Login.SaveTrialNickName(string.Empty);
                //當你成功切換帳號完成後，你舊的sn已經沒有用了，如果不清空， 下次登入會下舊的sn，會是你不想要的結果

                SocketSuccess(type, false, "inf218");
            }
            else
            {
                LobbyAlertUI.AddMessage(errMsg);
            }
        }

        /// <summary>
        /// 解除綁定帳號協定回應
        /// </summary>
        private void Instance_OnDoGuestIdUnbind(int returnCode, string type, string errMsg)
        {
            if (returnCode == 1)
            {
                // Unbinding hides the marker, so a second click on the same provider in Bind mode
                // starts a login instead of offering unbind again.
                SocketSuccess(type, false, "inf212");
            }
            else
            {
                LobbyAlertUI.AddMessage(errMsg);
            }
        }

        #region On Button Click

        /// <summary>
        /// Google按鈕點擊事件
        /// </summary>
        private void GoogleBtn_Click()
        {
            SoundMgr.ClickSound();
            ToggleAccountBinding(GoogleConnected, AccountBinding.GOOGLE, () =>
            {
                DebugHelper.LogError("missing google api");
            });
        }

        /// <summary>
        /// facebook按鈕點擊事件
        /// </summary>
        private void FacebookBtn_Click()
        {
            SoundMgr.ClickSound();
            // Facebook auth calls Platform.logoutFB before Platform.getFBButtonClick. GetFBToken
            // is where a Facebook token becomes a bind or switch request.
            ToggleAccountBinding(FacebookConnected, AccountBinding.FACEBOOK, () =>
            {

                Platform.logoutFB();
                Platform.getFBButtonClick();
            });
        }

        /// <summary>
        /// VK按鈕點擊事件
        /// </summary>
        private void VKbtn_Click()
        {
            SoundMgr.ClickSound();
            ToggleAccountBinding(VKConnected, AccountBinding.VK, () =>
            {
                DebugHelper.LogError("missing vk api");
            });
        }

        /// <summary>
        /// 成功送出訊息後點擊事件
        /// </summary>
        private void SuccessFullScreenBtn_Click()
        {
            SoundMgr.ClickSound();
            Utility.SetActive(SuccessFullScreenBtn, false);
            // Dismissing the overlay after a successful switch logs out at once, without waiting
            // for the panel to close.
            if (mLogoutOnClose)
            {
                Login.Logout(fromButtonClick: false);
            }
        }


        #endregion
        
        /// <summary>
        /// 送出訊成功時的畫面顯示
        /// </summary>
        /// <param name="type">帳號類型</param>
        /// <param name="imgActive">圖片是否顯示</param>
        /// <param name="msgId">訊息ID</param>
        private void SocketSuccess(string type, bool imgActive, string msgId)
        {
            // imgActive is true only for bind, so a bind shows the account's marker while a switch
            // or unbind hides it. An unrecognized type still shows the overlay and message.
            Utility.SetActive(SuccessFullScreenBtn, true);
            SuccessText.text = Localization2.GetLang(msgId);
            switch (type)
            {
                case AccountBinding.GOOGLE:
                    GoogleConnected.SetActive(imgActive);
                    break;
                case AccountBinding.FACEBOOK:
                    FacebookConnected.SetActive(imgActive);
                    break;
                case AccountBinding.VK:
                    VKConnected.SetActive(imgActive);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 判斷是否已經綁定
        /// </summary>
        private void ToggleAccountBinding(GameObject ToggleRef, string type, System.Action auth)
        {
            // In Bind mode the marker's state picks the path. For example, if Facebook is not
            // linked its login starts, and if it is linked the dialog asks to unbind and sends
            // do_guestID_unbind ["fb"] on confirm. Switch mode always asks first and starts the
            // login only on confirm.
            switch (mCurrentAction)
            {
                case Action.Bind:
                    if (!ToggleRef.activeSelf)
                    {
                        auth();
                    }
                    else
                    {
                        AccountBindingDialog.Initial(transform.parent as RectTransform,
                                                     AccountBindingDialog.Dialog.Unbind,
                            c =>
                            {
                                if (c)
                                {
                                    Socket.WriteSocket(string.Format("do_guestID_unbind [\"{0}\"]", type));
                                }
                            });
                    }
                    break;
                case Action.Switch:
                    AccountBindingDialog.Initial(transform.parent as RectTransform,
                                                 AccountBindingDialog.Dialog.Switch,
                        c =>
                        {
                            if (c)
                            {
                                auth();
                            }
                        });
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// 獲取Google Token
        /// </summary>
        /// <param name="token"></param>
        public void GetGoogleToken(string token)
        {
            BindOrSwitch(AccountBinding.GOOGLE, token);
        }

        /// <summary>
        /// 獲取Facebook Token
        /// </summary>
        /// <param name="token"></param>
        public void GetFBToken(string token)
        {
            BindOrSwitch(AccountBinding.FACEBOOK, token);
        }

        /// <summary>
        /// 獲取 VK Token
        /// </summary>
        /// <param name="token"></param>
        public void GetVKToken(string token)
        {
            BindOrSwitch(AccountBinding.VK, token);
        }

        private void BindOrSwitch(string type, string token)
        {
            // Null or empty tokens are dropped, so no request goes out without a token.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            switch (mCurrentAction)
            {
                case Action.Bind:
                    // For example, type fb in Switch mode sends do_guestID_switch ["fb", token]
                    // instead.
                    Socket.WriteSocket(string.Format("do_guestID_bind [\"{0}\", \"{1}\"]", type, token));
                    break;
                case Action.Switch:
                    Socket.WriteSocket(string.Format("do_guestID_switch [\"{0}\", \"{1}\"]", type, token));
                    break;
                default:
                    break;
            }
        }

        #region IPopPanel
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.ACCOUNT_BINDING_ACTION; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Hides any overlay left from an earlier use before the panel is shown again.
            Utility.SetActive(SuccessFullScreenBtn, false);
            gameObject.SetActive(true);
            // Bind mode and all-false flags are the fallback when args is null, too short or holds
            // values that cannot be converted. The catch logs the error and keeps whatever was
            // read before the failure: a missing args[3], for example, leaves vk false but keeps
            // the mode and the other two flags.
            mCurrentAction = Action.Bind;
            bool google = false, facebook = false, vk = false;
            try
            {
                mCurrentAction = (Action)Convert.ToInt32(args[0]);
                google = Convert.ToBoolean(args[1]);
                facebook = Convert.ToBoolean(args[2]);
                vk = Convert.ToBoolean(args[3]);

            }
            catch (Exception ex)
            {
                DebugHelper.LogError("AccountBindingAction OpenPopUI, " + ex.Message);
            }
            switch (mCurrentAction)
            {
                case Action.Bind:
                    Title.text = Localization2.GetLang("btn133");
                    Information.text = Localization2.GetLang("inf208");
                    GoogleConnected.SetActive(google);
                    FacebookConnected.SetActive(facebook);
                    VKConnected.SetActive(vk);
                    break;
                case Action.Switch:
                    Title.text = Localization2.GetLang("inf213");
                    Information.text = Localization2.GetLang("inf214");
                    // Switch mode ignores the passed flags and hides every marker, because
                    // ToggleAccountBinding reads the markers only in Bind mode.
                    GoogleConnected.SetActive(false);
                    FacebookConnected.SetActive(false);
                    VKConnected.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        public void ClosePopUI()
        {
            gameObject.SetActive(false);
            // Closing the panel after a successful switch also logs out, which covers closing
            // without tapping the overlay.
            if (mLogoutOnClose)
            {
                Login.Logout(fromButtonClick: false);
            }
        }
        #endregion
    }
}
