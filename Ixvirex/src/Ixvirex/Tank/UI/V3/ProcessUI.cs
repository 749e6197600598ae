/*
 * Static, on-demand message overlay. OpenUI creates the panel under the lobby's UITop if needed,
 * brings it to the front, shows it and sets its text; CloseUI hides it. An optional timer closes
 * it after a number of seconds and runs a callback. That timer lives in the overlay's own
 * coroutines, so stopping them cancels it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class ProcessUI : MonoBehaviour
    {
        private static ProcessUI mInstance = null;
        public static ProcessUI Instance
        {
            get { return mInstance; }
        }

        public static bool IsEnable
        {
            get
            {
                // False both when no panel exists and when it exists but is hidden.
                return mInstance == null ? false : mInstance.m_Canvas.enabled;
            }
        }

        [SerializeField]
        private Canvas m_Canvas = null;
        [SerializeField]
        private GraphicRaycaster m_Graphic = null;
        [SerializeField]
        private RectTransform m_SelfPanel = null;
        [SerializeField]
        private Text m_Message = null;

        void Awake()
        {
            mInstance = this;
        }

        void OnDestroy()
        {
            mInstance = null;
        }

        private static void CreateInstance()
        {
            GameObject perfab = Resources.Load("Prefab/Lobby3/ProcessUI/ProcessUI", typeof (GameObject)) as GameObject;
            if (perfab == null)
            {
                return;
            }

            // The panel registers itself in Awake; nothing here assigns mInstance.
            GameObject obj = uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, perfab);
            if (obj == null)
            {
                return;
            }
        }

        /// <summary>
        /// Each call replaces the message, so a repeated open with no argument clears the text to
        /// empty.
        /// </summary>
        public static void OpenUI(string msg = "")
        {
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                Instance.SetPanelLast();
                Instance.ShowUI(true);
                Instance.SetMessage(msg);
            }
        }

        /// <summary>
        /// Opens as OpenUI(msg); when timeout (seconds) is above 0 and the panel is still open by
        /// then, it closes and onTimeout runs. A timeout of 0 waits until CloseUI.
        /// </summary>
        public static void OpenUI(string msg, System.Action onTimeout, float timeout = 0f)
        {
            OpenUI(msg);
            if (Instance != null)
            {
                // Any earlier timer is cancelled first, so only the latest call counts. Opening
                // with 5 seconds and again 3 seconds later with 10 closes the panel at 13 seconds.
                Instance.StopAllCoroutines();
                if (timeout > 0f) Instance.StartCoroutine(Instance.CloseAfter(timeout, onTimeout));
            }
        }

        private System.Collections.IEnumerator CloseAfter(float timeout, System.Action onTimeout)
        {
            yield return new WaitForSeconds(timeout);
            CloseUI();
            if (onTimeout != null) onTimeout();
        }

        public static void CloseUI()
        {
            if (Instance != null)
            {
                // Cancels a pending timer, so onTimeout does not run after an explicit close.
                Instance.StopAllCoroutines();
                Instance.ShowUI(false);
            }
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        private void SetMessage(string message)
        {
            m_Message.text = message;
        }

        private void SetPanelLast()
        {
            m_SelfPanel.SetAsLastSibling();
        }
    }
}
