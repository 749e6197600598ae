/*
 * Warning dialog that appears when Show makes its canvas group opaque and interactive. Its button
 * hides the group again, then calls OnButtonClicked if one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Ixvirex.Tank.UI.V3
{
    public class Warning : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private Text m_TitleLabel;
        [SerializeField] private Text m_MessageLabel;
        [SerializeField] private Button m_Button;

        /// <summary>
        /// Optional callback run after the dialog hides; when null, the click only hides it.
        /// </summary>
        public Action OnButtonClicked;

        private void Awake()
        {
            m_Button.onClick.AddListener(Button_OnClicked);
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(Button_OnClicked);
        }

        public void Show()
        {
            m_CanvasGroup.alpha = 1f;
            m_CanvasGroup.interactable = true;
            m_CanvasGroup.blocksRaycasts = true;
        }

        public void Button_OnClicked()
        {
            m_CanvasGroup.alpha = 0f;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;

            if (OnButtonClicked != null)
            {
                OnButtonClicked();
            }
        }
    }
}
