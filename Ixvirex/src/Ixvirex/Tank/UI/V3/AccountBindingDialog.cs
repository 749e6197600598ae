/*
 * Reusable yes/no confirmation for unbinding or switching an account. Initial stores the texts and
 * the callback through Refresh before opening the dialog. Either button reports its choice to that
 * callback and then closes the top panel, and closing clears the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 警示畫面
    /// </summary>
    [NullCheckable]
    public class AccountBindingDialog : MonoSingleton<AccountBindingDialog>, IPopPanel
    {
        /// <summary>
        /// 警示畫面種類
        /// </summary>
        public enum Dialog
        {
            /// <summary>
            /// 解除綁定警示畫
            /// </summary>
            Unbind,

            /// <summary>
            /// 切換帳戶警示畫面
            /// </summary>
            Switch,
        }

        private const string PREFAB = "Prefab/Lobby3/AccountBinding/AccountBindingDialog";

        public Text Title;

        public Text Content;

        public Text ConfirmText;

        public Button CancelBtn;

        public Button ConfirmBtn;

        /// <summary>
        /// Refresh sets this on every Initial call, so each opening replaces the previous caller's
        /// callback.
        /// </summary>
        private Action<bool> mCallback;

        public static void Initial(RectTransform parent, Dialog dialog, Action<bool> callback)
        {
            if (MonoSingleton<AccountBindingDialog>.Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
            }
            
            MonoSingleton<AccountBindingDialog>.Instance.transform.SetAsLastSibling();
            // Refresh runs before Open so the texts and callback are in place when the dialog
            // becomes visible.
            MonoSingleton<AccountBindingDialog>.Instance.Refresh(dialog, callback);
            UIPanelManager.Open(MonoSingleton<AccountBindingDialog>.Instance, false);
        }

        // Use this for initialization
        void Start()
        {
            CancelBtn.onClick.AddListener(() => Click(false));
            ConfirmBtn.onClick.AddListener(() => Click(true));
        }

        private void Click(bool b)
        {
            SoundMgr.ClickSound();

            if (mCallback != null)
            {
                // A callback that throws is logged and does not stop the dialog from closing.
                try
                {
                    mCallback(b);
                }
                catch (Exception ex)
                {
                    DebugHelper.LogError("AccountBindingDialog.Click() error:" + ex.Message);
                }
            }

            // Closes the last panel in UIPanelManager, so this relies on the dialog being the most
            // recently opened panel.
            UIPanelManager.CloseLast();
        }

        private void Refresh(Dialog dialog, Action<bool> callback)
        {
            switch (dialog)
            {
                case Dialog.Unbind:
                    Title.text = Localization2.GetLang("inf210");
                    Content.text = Localization2.GetLang("inf211");
                    ConfirmText.text = Localization2.GetLang("btn136");
                    break;
                case Dialog.Switch:
                    Title.text = Localization2.GetLang("inf217");
                    Content.text = Localization2.GetLang("inf215");
                    ConfirmText.text = Localization2.GetLang("btn134");
                    break;
                // An unlisted value keeps the previous texts but still replaces the callback.
                default:
                    break;
            }
            mCallback = callback;
        }

        #region IPopPanel
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.ACCOUNT_BINDING_DIALOG; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void ClosePopUI()
        {
            mCallback = null;
            gameObject.SetActive(false);
        }

        #endregion
    }
}
