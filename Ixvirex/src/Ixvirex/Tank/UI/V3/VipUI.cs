/*
 * Shows the VIP panel with a countdown to the session's VIP expiry. OpenUI creates the singleton
 * from a Resources prefab under the lobby's top UI when none exists, then opens it through
 * UIPanelManager only if an instance now exists. OpenPopUI and ClosePopUI switch the canvas, its
 * raycaster and the countdown together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    public class VipUI : MonoSingleton<VipUI>, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private UnityEngine.UI.GraphicRaycasterEx m_GraphicEx;
        [SerializeField]
        private CountdownText CountdownTimer;

        private static void CreateInstance()
        {
            GameObject VipUIPrefab = Resources.Load("Prefab/Lobby3/VipUI/VipUI", typeof(GameObject)) as GameObject;

            // A missing prefab leaves the instance null, so OpenUI's second check skips opening.
            if (VipUIPrefab == null) return;

            RectTransform Top = Lobby.Instance.UITop;

            if (Top != null)
            {
                uGUITools.AddPrefab(Top, VipUIPrefab);
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.VIP; } }

        public static void OpenUI()
        {
            if (MonoSingleton<VipUI>.Instance == null)
            {
                CreateInstance();
            }

            if (MonoSingleton<VipUI>.Instance != null)
            {
                UIPanelManager.Open(MonoSingleton<VipUI>.Instance, true);
            }

        }

        public void CloseUI()
        {
            UIPanelManager.Close(MonoSingleton<VipUI>.Instance);
        }

        public void OpenPopUI(bool isPush,  params object[] args)
        {
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            // Turning off the canvas and raycaster hides the panel and stops its input without
            // deactivating the GameObject.
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;

            if (isShow)
            {
                // 啟動倒數
                CountdownTimer.Countdown(Utility.GetDateTime(Client.Instance.SessionInfo.VipExpire).ToLocalTime());
            }
            else
            {
                CountdownTimer.IsEnable = false;
            }
        }
    }
}
