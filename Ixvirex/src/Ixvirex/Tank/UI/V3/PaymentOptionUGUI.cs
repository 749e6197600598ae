/*
 * Pop-up list of payment methods. CreateItems instantiates one PayItemUGUI per entry in
 * IapDatabase.PaymentIconItems, gives each its index and "pic_" sprite, subscribes to its
 * selection, and returns the count to IapSelectorUGUI. Opening and closing go through
 * UIPanelManager, which calls OpenPopUI and ClosePopUI to toggle the canvas and raycasting. A pick
 * closes the panel first and then forwards the index through SelectedIndexChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [AddComponentMenu("Lobby/Iap/PaymentOptionUGUI")]
    public class PaymentOptionUGUI : MonoBehaviour, IPopPanel
    {

        [SerializeField]
        GraphicRaycasterEx m_GraphicRaycasterEx;

        [SerializeField]
        GameObject m_ItemPrefab;

        [SerializeField]
        Canvas m_UICanvas;

        [SerializeField]
        ScrollRect m_ScrollRect;

        UnityEngine.Events.UnityAction mCallback;

        public event Action<int> SelectedIndexChanged;

        public int PaymentIndex
        {
            get { return 0; }
        }

        void Awake()
        {
            // Starts hidden until UIPanelManager opens it.
            OpenCanvas(false);
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.IAP_PAYMENT_OPTION; }
        }

        public void Open()
        {
            UIPanelManager.Open(this, closePrevious: false);
        }

        void Close()
        {
            UIPanelManager.Close(this);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            OpenCanvas(true);
        }

        public void ClosePopUI()
        {
            OpenCanvas(false);
        }

        void OpenCanvas(bool enable)
        {
            m_UICanvas.enabled = enable;
            m_GraphicRaycasterEx.handleRaycast = enable;
        }

        public int CreateItems()
        {
            int paymentNum = IapDatabase.PaymentIconItems.Length;

            // Each call adds a new set of items under the scroll content: three icons in the
            // database give three items with indices 0 to 2.
            for (int i = 0; i < paymentNum; i++)
            {
                GameObject obj = uGUITools.AddPrefab(m_ScrollRect.content.gameObject, m_ItemPrefab);

                PayItemUGUI payItem = obj.GetComponent<PayItemUGUI>();

                string spriteName = string.Format("pic_{0}.png", IapDatabase.GetPaymentIcon(i));

                payItem.SetParam(i, spriteName);

                payItem.SelectedIndexChanged += OnSelectedIndexChanged;
            }

            return paymentNum;
        }

        void OnSelectedIndexChanged(int index)
        {
            this.Close();
            this.SendSelectedIndex(index);
        }

        void SendSelectedIndex(int index)
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(index);
            }
        }
    }
}
