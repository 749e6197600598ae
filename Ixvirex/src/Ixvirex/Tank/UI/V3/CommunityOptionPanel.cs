/*
 * Places a pop-up option panel beside a clicked control and hides it when focus is lost.
 * OpenOptionPanel lines the panel up vertically with the target and pulls it back inside the root
 * height if it overflows. It offsets the arrow by the same amount so the arrow still points at the
 * target, then shows the panel and starts focus tracking. Losing focus hides the panel, restores
 * the button sprite and calls onLostFocus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [RequireComponent(typeof(LostFocusExtension))]
    public class CommunityOptionPanel : MonoBehaviour
    {
        //--Component--//
        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;
        [SerializeField]
        private RectTransform m_SelfPanel = null;
        [SerializeField]
        private Image m_Arrow = null;

        //--Function--//
        private LostFocusExtension mLostFocusExtension;

        public Action onLostFocus;
        private Button mClickButton;

        public bool isOpen
        {
            get
            {
                // An exact comparison works here because ShowPanel only ever sets alpha to exactly
                // 1 or 0.
                return m_CanvasGroup.alpha == 1.0F;
            }
        }

        private void Awake()
        {
            mLostFocusExtension = GetComponent<LostFocusExtension>();
            mLostFocusExtension.onLostFocus.AddListener(OnLostFocus);
        }

        public void OpenOptionPanel(RectTransform target)
        {
            mClickButton = target.GetComponent<Button>();

            Vector2 panelInRoot;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                m_SelfPanel.root as RectTransform, target.position, null, out panelInRoot);

            float rootHeight = 768.0F;
            CanvasScaler scaler = m_SelfPanel.root.GetComponent<CanvasScaler>();
            if (scaler != null)
                rootHeight = scaler.referenceResolution.y;

            // Adding half the root height turns a pivot-relative y into a distance from the root's
            // lower edge when the pivot is centered. For example, a root of 768 and a y of 300
            // give 684.
            float height = panelInRoot.y + rootHeight / 2.0F;

            // synchronize position
            m_SelfPanel.position = new Vector3(m_SelfPanel.position.x, target.position.y, m_SelfPanel.position.z);

            // The arrow's x scale, cast to int, gives its facing: -1 when it is mirrored, which
            // makes its offset -4 instead of 4.
            int dir = (int)m_Arrow.rectTransform.localScale.x;
            float top = height - m_SelfPanel.rect.height / 2.0F;
            float bottom = height + m_SelfPanel.rect.height / 2.0F;

            // if overflow from below
            if (top < 0.0F || bottom > rootHeight)
            {
                // Take a 200-high panel at height 684: top is 584 and bottom is 784, so overflow
                // is 16. The panel then moves down 16 while the arrow moves up 16 relative to it,
                // which keeps the arrow level with the target. A negative top gives a negative
                // overflow and the opposite shift.
                float overflow = top < 0.0F ? top : bottom - rootHeight;
                m_SelfPanel.localPosition += new Vector3(0, -overflow, 0);

                // synchronize arrow
                if (m_Arrow != null)
                    m_Arrow.rectTransform.anchoredPosition = new Vector2(4 * dir, overflow);
            }
            else
            {
                if (m_Arrow != null)
                    m_Arrow.rectTransform.anchoredPosition = new Vector2(4 * dir, 0.0F);
            }

            ShowPanel(true);
            mLostFocusExtension.StartFocus();
        }

        public void ClosePanel()
        {
            ShowPanel(false);
        }

        public void OnTargetDeselect()
        {
            mLostFocusExtension.SetOnDeselect();
        }

        private void ShowPanel(bool visible)
        {
            m_CanvasGroup.alpha = visible ? 1.0F : 0.0F;
            m_CanvasGroup.interactable = visible;
            m_CanvasGroup.blocksRaycasts = visible;
            if (mClickButton != null)
                UGUISpriteTool.ChangerSprite(mClickButton.image, visible ? "Legion-btn_edit_selected" : "Legion-btn_edit");
        }

        private void OnLostFocus()
        {
            ShowPanel(false);
            if (onLostFocus != null)
                onLostFocus();
        }
    }
}
