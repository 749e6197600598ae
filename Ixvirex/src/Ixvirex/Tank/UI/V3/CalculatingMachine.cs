/*
 * Numeric keypad popup that builds a non-negative integer digit by digit and hands it to a
 * caller's callback. When no instance has registered itself in Awake, OpenUI creates the panel
 * from its prefab under the lobby's UITop, then opens it with the callback and message. OpenPopUI
 * resets the field to "0" each time. Showing and hiding toggle the Canvas and GraphicRaycaster
 * instead of the GameObject, so the instance and its static reference stay alive between uses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class CalculatingMachine : MonoBehaviour, IPopPanel
    {

        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private UnityEngine.UI.GraphicRaycaster m_Graphic;
        [SerializeField]
        private RectTransform m_SelfPanel;

        [SerializeField]
        private Button[] m_NumberBtn;
        [SerializeField]
        private Button m_BackBtn;
        [SerializeField]
        private Button m_ConfirmBtn;

        [SerializeField]
        private InputField m_InputField;
        [SerializeField]
        private Text m_Message;

        /// <summary>
        /// Set from args[0] on open and cleared on close. While it is null, Confirm does nothing.
        /// </summary>
        public Action<int> onConfirmClick;

        private static CalculatingMachine mInstance = null;
        public static CalculatingMachine Instance
        {
            get
            {
                return mInstance;
            }
        }

        private void Awake()
        {
            CalculatingMachine.mInstance = this;
            for (int i = 0; i < m_NumberBtn.Length; i++)
            {
                // Copies the loop index so each button's listener keeps its own digit: button i
                // enters digit i.
                int numIndex = i;
                m_NumberBtn[i].onClick.AddListener(() =>
                {
                    OnNumberClick(numIndex);
                });
            }
            m_BackBtn.onClick.AddListener(OnBackClick);
            m_ConfirmBtn.onClick.AddListener(OnConfirmClick);
        }

        private void OnDestroy()
        {
            mInstance = null;
        }

        private static void CreateInstance()
        {
            // A missing prefab or a null UITop leaves Instance null, and OpenUI then opens
            // nothing.
            GameObject calculator = Resources.Load("Prefab/Lobby3/CalculatingMachineUI/CalculatingMachineUI", typeof(GameObject))
                as GameObject;
            if (calculator == null)
            {
                DebugHelper.LogError("The CalculatingMachineUI prefab is not exist !!!");
                return;
            }
            RectTransform uiRoot = MonoSingleton<Lobby>.Instance.UITop;
            if (uiRoot != null)
            {
                GameObject instance = uGUITools.AddPrefab(uiRoot, calculator);
                if (instance == null)
                {
                    DebugHelper.LogError("CalculatingMachineUI create game object error !!!");
                }
            }
        }

        #region IPopPanel
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.CALCULATING_MACHINE; }
        }
        #endregion

        #region public method
        public static void OpenUI(Action<int> onConfirm, string message = "")
        {
            if (Instance == null)
            {
                CreateInstance();
            }
            // Checked again because the Awake of the newly added prefab is what sets the static
            // instance.
            if (Instance != null)
            {
                UIPanelManager.Open(Instance, false, onConfirm, message);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // args must hold the callback followed by the message, the order OpenUI passes them. A
            // value of the wrong type becomes null through as.
            this.onConfirmClick = args[0] as Action<int>;
            this.m_Message.text = args[1] as string;
            this.m_InputField.text = "0";
            this.m_SelfPanel.SetAsLastSibling();
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            this.onConfirmClick = null;
        }

        private void ShowUI(bool isShow)
        {
            this.m_Canvas.enabled = isShow;
            this.m_Graphic.enabled = isShow;
        }
        #endregion

        #region private method
        private void OnNumberClick(int num)
        {
            int value;
            if (int.TryParse(this.m_InputField.text, out value))
            {
                // A leading zero is never kept, a field at its character limit ignores more
                // digits, and the first non-zero digit replaces "0". For example, "0" then 5 gives
                // "5", and 3 then gives "53". Once the text no longer parses as an int, for
                // instance past int.MaxValue, every digit click is ignored.
                if (value == 0 && num == 0)
                {
                    return;
                }
                if (this.m_InputField.text.Length == this.m_InputField.characterLimit)
                { 
                    return;
                }
                if (value == 0)
                {
                    this.m_InputField.text = num.ToString();
                }
                else
                {
                    this.m_InputField.text += num.ToString();
                }
            }
        }

        private void OnBackClick()
        {
            int value;
            if (int.TryParse(this.m_InputField.text, out value))
            {
                if (value == 0)
                {
                    return;
                }
                // Deleting the only remaining digit shows "0" rather than an empty field, so "53"
                // becomes "5" and then "0".
                if (this.m_InputField.text.Length == 1)
                {
                    this.m_InputField.text = "0";
                }
                else
                {
                    this.m_InputField.text = this.m_InputField.text.Remove(this.m_InputField.text.Length - 1);
                }
            }
        }

        private void OnConfirmClick()
        {
            if (this.onConfirmClick != null)
            {
                int value;
                // The panel closes only after a parsed value reaches the callback. Unparseable
                // text is logged and the panel stays open.
                if(int.TryParse(this.m_InputField.text, out value))
                {
                    onConfirmClick(value);
                    CloseUI();
                }
                else
                {
                    Debug.LogError("input number error, text = " + m_InputField.text);
                }
            }
        }
        #endregion
    }
}
