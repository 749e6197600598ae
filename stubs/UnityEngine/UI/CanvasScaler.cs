// Stand-in for Unity: CanvasScaler and GraphicRaycaster (settings only; nothing is drawn, so rays hit nothing).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera
		{
			get
			{
				var canvas = GetComponent<Canvas>();
				return canvas != null ? canvas.worldCamera : null;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {}
	}
}
