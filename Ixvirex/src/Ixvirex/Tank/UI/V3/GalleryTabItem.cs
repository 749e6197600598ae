/*
 * Gallery tab button: the owner sets TabType and OnTabClick, a pointer click invokes that
 * callback, and SetPress swaps the normal and pressed images.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class GalleryTabItem : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Image m_NormalImage;

        [SerializeField]
        private Image m_PressImage;

        public DriverGalleryUI.TabType TabType { get; set; }

        public void SetPress(bool enable)
        {
            m_NormalImage.enabled = !enable;
            m_PressImage.enabled = enable;
        }

        public Action OnTabClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A click before the owner assigns OnTabClick does nothing.
            if (OnTabClick != null)
            {
                OnTabClick();
            }
        }
    }
}
