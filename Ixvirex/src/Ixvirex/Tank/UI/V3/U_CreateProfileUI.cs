/*
 * Runs a pop-up where the player enters a nickname and picks a flag, then pays a fee quoted by the
 * server to save them. Opening calls ChangeNameFlag, which prefills the session nickname and
 * country and asks for the fee. The fee reply sets mFee and mMoneyType and only then shows the
 * confirm button. Confirm checks the balance with HasMoney before sending update_name_and_flag,
 * and a successful reply swaps the role panel for a message panel. Flag picking hands off to
 * U_NationSelector and returns through NationSelected, while random names arrive from the server
 * in batches and are used one at a time.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 第一次進入遊戲時填寫的註冊資料畫面
    /// </summary>
    public class U_CreateProfileUI : UGUISingleton<U_CreateProfileUI>, IPopPanel
    {
        /// <summary>
        /// 新增此介面物件用
        /// </summary>
        private const string PREFAB = "UGUIPrefab/UI/U_CreateProfileUI";
        /// <summary>
        /// 介面主要元件
        /// </summary>
        public RectTransform MainPanel;
        /// <summary>
        /// 選擇國旗按鈕
        /// </summary>
        public Button SelectFlagButton;
        /// <summary>
        /// 國旗圖片
        /// </summary>
        public Image Flag;
        /// <summary>
        /// 名稱輸入框
        /// </summary>
        public InputField Textbox;
        /// <summary>
        /// 顯示錯誤訊息
        /// </summary>
        public Text ErrorMsg;
        public Button RandomNameButton;
        public Text NamingHintLabel;
        public Button ChangeNameBtn;
        public Button ChangeNameCancelBtn;
        public Text ChangeNameBtnText;
        public Image ChangeNameBtnIcon;
        public RectTransform RolePanel;
        public RectTransform MessagePanel;
        public Text MessageLabel;
        /// <summary>
        /// 外部需要此資料來連接趨近"遊戲玩家"狀態
        /// </summary>
        public System.Action OnProfileCreated;
        /// <summary>
        /// 使用者指定之國旗
        /// </summary>
        public string SelectedFlag;
        /// <summary>
        /// Names received but not yet shown; each press of the random button takes the first one.
        /// </summary>
        private List<string> mRandomNames;
        /// <summary>
        /// True while a random_name request is pending, so repeated presses send no second request.
        /// </summary>
        private bool mSocket;
        /// <summary>
        /// Until the fee reply arrives, int.MaxValue makes HasMoney fail for any smaller balance.
        /// </summary>
        private int mFee = int.MaxValue;
        private emMoneyType mMoneyType = emMoneyType.Gold;

        /// <summary>
        /// Prefills from the session, and SelectedFlag is read back from the sprite actually
        /// applied, without its .png suffix. The confirm button stays hidden until
        /// Instance_OnUpdateNameAndFlagFee shows it.
        /// </summary>
        private void ChangeNameFlag()
        {
            NamingHintLabel.text = dfGuiTools.GetLang("acc015");
            Utility.SetActive(ChangeNameBtn, false);
            Utility.SetActive(ChangeNameCancelBtn, true);
            Textbox.text = Client.Instance.SessionInfo.Nickname;
            UGUISpriteTool.ChangerSprite(Flag, Client.Instance.SessionInfo.Country);
            SelectedFlag = UGUISpriteTool.RemovePNG(Flag.sprite.name);
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("update_name_and_flag_fee");
        }


        /// <summary>
        /// 使用 Parent 來 Instantiate U_CreateProfileUI 用
        /// </summary>
        public static void Open()
        {
            // Instance is read right after AddPrefab, so the panel must become Instance while it
            // is being instantiated under the lobby's UITop.
            if (U_CreateProfileUI.Instance == null)
            {
                uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, Resources.Load<GameObject>(PREFAB));
            }

            UIPanelManager.Open(U_CreateProfileUI.Instance, false);
        }


        #region IPopPanel

        public UIEnum.UI UID { get { return UIEnum.UI.CREATE_PROFILE; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ChangeNameFlag();
            IsVisible = true;
        }

        public void ClosePopUI()
        {
            // The panel is destroyed on close, so the next Open instantiates a fresh copy, and
            // Start subscribes its events again.
            IsVisible = false;
            Destroy(base.gameObject);
        }

        #endregion

        #region private method

        protected override void Awake()
        {
            base.Awake();
            mRandomNames = new List<string>();
            Utility.SetActive(ErrorMsg, false);
        }

        void Start()
        {
            Client.Instance.OnRandomName += Socket_RandomNameHandler;
            Client.Instance.OnUpdateNameAndFlagFee += Instance_OnUpdateNameAndFlagFee;
            Client.Instance.OnUpdateNameAndFlag += Instance_OnUpdateNameAndFlag;
            SelectFlagButton.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                // The profile panel stays hidden while the selector is up and is shown again in
                // NationSelected.
                IsVisible = false;
                U_NationSelector.Open(NationSelected);
            });
            RandomNameButton.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                RequestRandomName();
            });
            ChangeNameBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                if (HasMoney(mMoneyType, mFee))
                {
                    // SelectedFlag has any .png stripped again before it is sent along with the
                    // textbox text.
                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket(Socket.CombineString("update_name_and_flag", Textbox.text, UGUISpriteTool.RemovePNG(SelectedFlag)));
                }
                else
                {
                    LobbyAlertUI.NoMoneyMessage();
                }
            });
        }

        /// <summary>
        /// The selector passes an empty string when closed without a choice; the panel reappears
        /// but keeps its current flag.
        /// </summary>
        private void NationSelected(string flag)
        {
            IsVisible = true;
            if (!string.IsNullOrEmpty(flag))
            {
                UGUISpriteTool.ChangerSprite(Flag, flag);
                SelectedFlag = flag;
            }

        }

        /// <summary>
        /// 向伺服器要隨機名稱
        /// </summary>
        private void RequestRandomName()
        {
            if (mSocket)
                return;

            // Names left from an earlier batch are used first, so the server is asked only when
            // the list is empty.
            if (mRandomNames.Count != 0)
            {
                // Take away first name
                this.Textbox.text = mRandomNames[0];
                mRandomNames.RemoveAt(0);
            }
            else
            {
                mSocket = true;
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket("random_name");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnRandomName -= Socket_RandomNameHandler;
            Client.Instance.OnUpdateNameAndFlagFee -= Instance_OnUpdateNameAndFlagFee;
            Client.Instance.OnUpdateNameAndFlag -= Instance_OnUpdateNameAndFlag;
            OnProfileCreated = null;
        }

        /// <summary>
        /// 設定為預設國旗
        /// </summary>
        private void SetDefaultFlag()
        {
            string systemFlag;

            // Takes the part after the underscore as the flag code: a locale of zh_tw becomes
            // ZH_TW and then TW. A code with no underscore, such as EN, is used whole.
            string systemLocaleCode = Platform.getSystemLanguage().ToUpper();
            if (systemLocaleCode.Contains("_"))
            {
                systemFlag = systemLocaleCode.Split('_')[1];
            }
            else
            {
                systemFlag = systemLocaleCode;
            }

            UGUISpriteTool.ChangerSprite(Flag, systemFlag);

            // If the applied sprite is not named after the code, the flag falls back to
            // NationInfo.FLAG_OTHERS.
            if (Flag.sprite.name != systemFlag)
            {
                UGUISpriteTool.ChangerSprite(Flag, NationInfo.FLAG_OTHERS);
            }
        }


        void Socket_RandomNameHandler(string[] names)
        {
            // The reply's names are queued behind any left over; the first queued name goes into
            // the textbox at once, and the pending state ends.
            mRandomNames.AddRange(names);
            // Take away first name
            this.Textbox.text = mRandomNames[0];
            mRandomNames.RemoveAt(0);
            mSocket = false;
        }

        private void Instance_OnUpdateNameAndFlagFee(int moneyType, int fee)
        {
            mFee = fee;
            mMoneyType = (emMoneyType)moneyType;
            // A fee of 0 shows the free-change text with no currency icon. Otherwise the button
            // shows the amount with the Gold or TankCoin icon, plus the warning look when the
            // balance is short.
            if (fee == 0)
            {
                NamingHintLabel.text = Localization2.Localize("acc016");
                ChangeNameBtnText.text = Localization2.Localize("btn044");
                ChangeNameBtnIcon.enabled = false;
            }
            else
            {
                string icon = mMoneyType == emMoneyType.Gold ? "lobby_goldcoin" : "lobby_Tcoin";
                ChangeNameBtnIcon.enabled = true;
                ChangeNameBtnText.text = fee.ToString();
                UGUISpriteTool.ChangerSprite(ChangeNameBtnIcon, icon);

                if (!HasMoney(mMoneyType, mFee))
                {
                    UGUISpriteTool.ChangerSprite(ChangeNameBtn.image, "btn_warning");
                }
            }
            // Runs in both branches; this is where the confirm button becomes usable after
            // ChangeNameFlag hid it.
            Utility.SetActive(ChangeNameBtn, true);
        }

        private void Instance_OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
        {
            if (success)
            {
                // On success, the input area gives way to a message built from the returned
                // nickname; on failure, the server's error text goes to the lobby alert.
                Utility.SetActive(RolePanel, false);
                Utility.SetActive(MessagePanel, true);
                MessageLabel.text = string.Format(Localization2.Localize("acc017"), nickName);
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }

        private bool HasMoney(emMoneyType type, int fee)
        {
            // Gold is checked against Cash and TankCoin against GMoney; any other money type
            // counts as unaffordable. A fee of 100 with 80 Cash returns false.
            switch (type)
            {
                case emMoneyType.Gold:
                    return fee <= Client.Instance.SessionInfo.Cash;
                case emMoneyType.TankCoin:
                    return fee <= Client.Instance.SessionInfo.GMoney;
                default:
                    return false;
            }
        }
        #endregion
    }
}
