/*
 * Relays pointer down and up from this object to the IPointerMessageTarget components on
 * m_TargetGo, so that object reacts to presses here. The target receives null, not the original
 * event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    public class UIEventReceiver : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public interface IPointerMessageTarget : IEventSystemHandler
        {
            void OnPointerDown(BaseEventData eventData);

            void OnPointerUp(BaseEventData eventData);
        }

        [SerializeField]
        private GameObject m_TargetGo;

        public void OnPointerDown(PointerEventData eventData)
        {
            ExecuteEvents.Execute<IPointerMessageTarget>(m_TargetGo, null, (x, y) => x.OnPointerDown(y));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ExecuteEvents.Execute<IPointerMessageTarget>(m_TargetGo, null, (x, y) => x.OnPointerUp(y));
        }
    }
}
