/*
 * Shows a modal confirm dialog with one or two buttons, held as a single scene instance that Awake
 * registers and OnDestroy clears. The public OpenUI overloads fill in localized default labels and
 * pass everything to the private one. That one loads the prefab under the lobby's top UI layer
 * when no instance exists, brings the panel to the front and stores the callbacks. Showing and
 * hiding switch the canvas, raycast handling and the lobby blocker together. Each button click
 * hides the dialog first and then runs at most one stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class CheckBoxUI : MonoBehaviour
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;
        [SerializeField]
        private RectTransform m_SelfPanel;
        [SerializeField]
        private Button m_GotoBtn;
        [SerializeField]
        private Button m_CancelBtn;
        [SerializeField]
        private Button m_CloseBtn;
        [SerializeField]
        private Text m_GotoBtnText;
        [SerializeField]
        private Text m_CancelBtnText;

        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Message;

        private Action mGotoCallback;
        private Action mCancelCallback;

        private static CheckBoxUI mInstance = null;
        public static CheckBoxUI Instance { get { return mInstance; } }
        public static bool IsEnable
        {
            // False both when no dialog exists and when one exists but its canvas is hidden.
            get { return mInstance == null ? false : mInstance.m_Canvas.enabled; }
        }

        void Awake()
        {
            mInstance = this;
            // The close button goes through the cancel path, so closing runs the cancel callback.
            m_CloseBtn.onClick.AddListener(OnCancelBtnClick);
        }

        void OnDestroy()
        {
            mInstance = null;
            mGotoCallback = null;
            mCancelCallback = null;
            m_CloseBtn.onClick.RemoveListener(OnCancelBtnClick);
        }

        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/CheckBoxUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                return;
            }

            RectTransform parent = Lobby.Instance.UITop;
            if (parent != null)
            {
                uGUITools.AddPrefab(parent, prefab);
            }
        }

        /// <summary>
        /// In the single-button form, okCallback is stored as the cancel callback and the goto
        /// button is hidden, so the one visible button is the left one, showing btnText.
        /// </summary>
        public static void OpenUI(string title, string message, Action okCallback, string btnText = "", TextAnchor align = TextAnchor.MiddleCenter)
        {
            btnText = string.IsNullOrEmpty(btnText) ? Localization2.Localize("btn001") : btnText;
            OpenUI(title, message, true, btnText, string.Empty, okCallback, null, align);
        }

        /// <summary>
        /// The left button is cancel and the right is goto; empty labels fall back to localized
        /// defaults.
        /// </summary>
        public static void OpenUI(string title, string message, Action cancelCallback, Action gotoCallback, string leftText = "", string rightText = "", TextAnchor align = TextAnchor.MiddleCenter)
        {
            OpenUI(title, message, false, leftText, rightText, cancelCallback, gotoCallback, align);
        }

        private static void OpenUI(string title, string message, bool isSingleBtn, string leftText, string rightText, Action cancelCallback, Action gotoCallback, TextAnchor align)
        {
            if (Instance == null ) CreateInstance();
            // Checked again because CreateInstance can return without creating anything (no prefab
            // or no parent), and only Awake sets the instance.
            if (Instance != null)
            {
                // In the single-button case rightText still gets a default, though its button is
                // hidden.
                leftText = string.IsNullOrEmpty(leftText) ? Localization2.Localize("btn072") : leftText;
                rightText = string.IsNullOrEmpty(rightText) ? Localization2.Localize("btn071") : rightText;

                Instance.SetPanelLast();
                Instance.OpenCheckBoxUI(title, message, isSingleBtn, leftText, rightText, cancelCallback, gotoCallback, align);
            }
        }


        public static void CloseUI()
        {
            Instance.ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
            Lobby2Blocker.SetBlocker(isShow);
        }

        private void OpenCheckBoxUI(string title, string message, bool isSingleBtn, string leftText, string rightText, Action cancelCallback, Action gotoCallback,TextAnchor align)
        {
            // Reopening overwrites both callbacks, so an earlier pending one is dropped without
            // running.
            m_GotoBtn.gameObject.SetActive(!isSingleBtn);
            m_Title.text = title;
            m_Message.text = message;
            m_Message.alignment = align;
            mGotoCallback = gotoCallback;
            mCancelCallback = cancelCallback;
            this.SetButtonText(leftText, rightText);
            this.ShowUI(true);
        }

        /// <summary>
        /// 設置 前往 按鍵是否可按
        /// </summary>
        public void SetGotoBtnEnable(bool enable)
        {
            m_GotoBtn.interactable = enable;
            UGUISpriteTool.ChangerSprite(m_GotoBtn.image, enable ? "Common-btn_use.png" : "Common-btn_warning.png");
        }

        /// <summary>
        /// 設置 取消 按鍵是否可按
        /// </summary>
        public void SetCancelEnable(bool enable)
        {
            m_CancelBtn.interactable = enable;
            UGUISpriteTool.ChangerSprite(m_CancelBtn.image, enable ? "Common-btn_default.png" : "Common-btn_warning.png");
        }

        public void SetButtonText(string leftBtnText,string rightBtnText)
        {
            m_CancelBtnText.text = leftBtnText;
            m_GotoBtnText.text = rightBtnText;
        }

        public void OnCancelBtnClick()
        {
            SoundMgr.ClickSound();
            CloseUI();
            // Both callbacks are cleared before the call, so a callback that reopens the dialog
            // keeps the callbacks it sets; clearing afterwards would wipe them.
            if (mCancelCallback != null)
            {
                Action callback = mCancelCallback;
                mCancelCallback = null;
                mGotoCallback = null;
                callback();
            }
        }

        public void OnGotoBtnClick()
        {
            SoundMgr.ClickSound();
            CloseUI();
            if (mGotoCallback != null)
            {
                Action callback = mGotoCallback;
                mGotoCallback = null;
                mCancelCallback = null;
                callback();
            }
        }

        public void RemoveCancelCallback()
        {
            // After this, cancel and close only hide the dialog, while goto keeps its callback.
            mCancelCallback = null;
        }


        private void SetPanelLast()
        {
            // The last sibling renders on top of its siblings in uGUI, which keeps the dialog
            // above other panels under the same parent.
            m_SelfPanel.SetAsLastSibling();
        }


        public void ShowCloseBtn(bool isShow)
        {
            Utility.SetActive(m_CloseBtn, isShow);
        }
    }
}
