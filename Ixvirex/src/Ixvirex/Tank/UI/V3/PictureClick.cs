/*
 * Opens the recruit activity viewer with the texture of the assigned graphic when clicked; clicks
 * during a drag and graphics without a texture are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    public class PictureClick : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Graphic m_Graphic = null;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.dragging)
            {
                return;
            }

            Texture tex = m_Graphic.mainTexture;
            if (tex == null)
            {
                return;
            }

            RecruitActivityUGUI.Open(tex);
        }
    }
}
