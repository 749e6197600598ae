/*
 * Shows the icon of the chosen payment method and lets the player pick another. UpdateItems must
 * run first: it builds the option list through PaymentOptionUGUI.CreateItems, stores how many
 * methods exist and draws the icon for PaymentIndex. Pressing the button opens the option panel
 * only when more than one method exists; otherwise it just hides the description text. When the
 * panel reports a pick, the icon is redrawn for that index and the index is re-raised through
 * SelectedIndexChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [AddComponentMenu("Lobby/Iap/IapSelectorUGUI")]
    public class IapSelectorUGUI : MonoBehaviour
    {
        [SerializeField]
        IapManagerUGUI m_IapManager;

        [SerializeField]
        Image m_PaymentIcon;

        [SerializeField]
        Text m_PayDescriptionText;

        [SerializeField]
        Button m_PaymentBtn;

        [SerializeField]
        PaymentOptionUGUI m_PaymentOption;

        int mPaymentMethodCount;

        public event Action<int> SelectedIndexChanged;

        public int PaymentIndex
        {
            get { return m_PaymentOption.PaymentIndex; }
        }

        void Awake()
        {
            m_PaymentBtn.onClick.AddListener(ShowPaymentOptions);
            m_PaymentOption.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        void OnDestroy()
        {
            m_PaymentBtn.onClick.RemoveListener(ShowPaymentOptions);
            m_PaymentOption.SelectedIndexChanged -= OnSelectedIndexChanged;
        }

        void OnSelectedIndexChanged(int iapIndex)
        {
            UpdateSchemeIcon(iapIndex);

            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(iapIndex);
            }
        }

        public void ShowPaymentOptions()
        {
            // mPaymentMethodCount stays 0 until UpdateItems runs, so before that the button only
            // hides the description.
            if (mPaymentMethodCount > 1)
            {
                m_PaymentOption.Open();
            }
            else
            {
                m_PayDescriptionText.gameObject.SetActive(false);
            }
        }

        public void UpdateItems()
        {
            mPaymentMethodCount = m_PaymentOption.CreateItems();

            UpdateSchemeIcon(PaymentIndex);
        }

        void UpdateSchemeIcon(int paymentIndex)
        {
            // The name wraps the database's icon key: key K gives "icon_K.png". SetNativeSize then
            // sizes the image to that sprite.
            string spriteName = string.Format("icon_{0}.png", IapDatabase.GetPaymentIcon(paymentIndex));
            UGUISpriteTool.ChangerSprite(m_PaymentIcon, spriteName);
            m_PaymentIcon.SetNativeSize();
        }
    }
}
