/*
 * Shows a confirmation popup for dismissing drivers, listing the title, gold, coin and recruit
 * amounts and an optional notice, and runs a caller-supplied action on confirm. OpenUI stores the
 * action and hands the values to UIPanelManager; OpenPopUI reads them back from its args array in
 * the same order, makes the panel visible and fills the texts. Confirm runs the stored action and
 * then closes; cancel only closes. ClosePopUI hides the panel and drops the action, so each
 * opening needs its own OpenUI call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Ixvirex.Tank.UI.V3
{
    public class DismissCheck : MonoBehaviour, IPopPanel
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private Text m_Title;
        [SerializeField] private Text m_Gold;
        [SerializeField] private Text m_Coin;
        [SerializeField] private Text m_Recruit;
        [SerializeField] private Text m_Notify;
        [SerializeField] private GameObject m_GoldPanel;
        [SerializeField] private GameObject m_CoinPanel;
        [SerializeField] private GameObject m_RecruitPanel;
        [SerializeField] private Button m_ConfirmBtn;
        [SerializeField] private Button m_CancelBtn;
        /// <summary>
        /// Set by OpenUI and cleared by ClosePopUI; may be null, which OnConfirmClick tolerates.
        /// </summary>
        private Action mConfirmCallback;

        private void Awake()
        {
            m_ConfirmBtn.onClick.AddListener(OnConfirmClick);
            m_CancelBtn.onClick.AddListener(OnCancelClick);
        }

        private void OnDestroy()
        {
            m_ConfirmBtn.onClick.RemoveListener(OnConfirmClick);
            m_CancelBtn.onClick.RemoveListener(OnCancelClick);
        }

        #region UI function
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_DISMISS_CHECK; }
        }

        public void OpenUI(string title, int gold, int coin, int recruit, bool isNotify, Action confirmCallback)
        {
            mConfirmCallback = confirmCallback;
            UIPanelManager.Open(this, false, title, gold, coin,recruit, isNotify);
        }

        public void CloseUI()
        {
            UIPanelManager.Close(this);
        }

        /// <summary>
        /// The args indices must match the argument order in OpenUI; a missing or unconvertible
        /// entry falls back to an empty title, zero amounts or no notice.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            var title = Utility.ConvertToString(args[0], string.Empty);
            var gold = Utility.ConvertToInt32(args[1], 0);
            var coin = Utility.ConvertToInt32(args[2], 0);
            var recruit = Utility.ConvertToInt32(args[3],0);
            var isNotify = Utility.ConvertToBool(args[4], false);

            ShowUI(true);
            SetMessage(title, gold, coin, recruit, isNotify);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            mConfirmCallback = null;
        }

        /// <summary>
        /// Hides through the CanvasGroup instead of deactivating the object, and turns off
        /// interactable and blocksRaycasts so the invisible panel cannot catch clicks.
        /// </summary>
        private void ShowUI(bool isShow)
        {
            m_CanvasGroup.alpha = (isShow) ? 1 : 0;
            m_CanvasGroup.interactable = isShow;
            m_CanvasGroup.blocksRaycasts = isShow;
        }
        #endregion

        /// <summary>
        /// Any amount of zero hides its whole panel, so a dismissal paying only gold shows just the
        /// gold row; non-zero values, negative ones included, are printed as they are.
        /// </summary>
        private void SetMessage(string title, int gold, int coin, int recruit, bool isNotify)
        {
            m_Title.text = title;

            m_GoldPanel.SetActive(gold != 0 ? true : false);
            if (gold != 0)
            {
                m_Gold.text = gold.ToString();
            }

            m_CoinPanel.SetActive(coin != 0 ? true : false);
            if (coin != 0)
            {
                m_Coin.text = coin.ToString();
            }

            m_RecruitPanel.SetActive(recruit != 0 ? true : false);
            if (recruit != 0)
            {
                m_Recruit.text = recruit.ToString();
            }

            m_Notify.enabled = isNotify;
        }

        /// <summary>
        /// The action runs before CloseUI, which may lead to ClosePopUI clearing the stored action.
        /// </summary>
        private void OnConfirmClick()
        {
            if (mConfirmCallback != null)
                mConfirmCallback();

            CloseUI();
        }

        private void OnCancelClick()
        {
            CloseUI();
        }
    }
}
