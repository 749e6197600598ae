/*
 * Disconnect tip panel whose OK button logs the socket out. Awake wires the click handler and
 * passes the button's GameObject to TeachManager.AddInputList; Open and Close only toggle the
 * panel's active state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class TeachDisconnectTip : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_SelfPanel;
        [SerializeField]
        private Button m_OkBtn;

        private void Awake()
        {
            m_OkBtn.onClick.AddListener(OnOkClick);
            TeachManager.AddInputList(m_OkBtn.gameObject);
        }

        #region Main - Ok/Close
        public void Open()
        {
            Utility.SetActive(m_SelfPanel, true);
        }
        public void Close()
        {
            Utility.SetActive(m_SelfPanel, false);
        }

        private void OnOkClick()
        {
            global::Socket.Logout();
        }
        #endregion
    }
}
