/*
 * Toggles the receiving overlay's canvas and raycast handling together; InboxUI shows it while a
 * claim request is pending.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 收件匣的UI顯示
    /// </summary>
    public class InboxReceivingUI : MonoBehaviour
    {
        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycasterEx m_GraphicEx;

        public void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
        }
    }
}
