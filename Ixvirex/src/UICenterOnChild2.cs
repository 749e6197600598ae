using UnityEngine;

/// <summary>
/// NGUI's centring on a child, with a limit: the draggable panel it sits in is kept from moving
/// left past PanelPositionMin, nor right past its start.
/// </summary>
public class UICenterOnChild2 : UICenterOnChild
{
	public float PanelPositionMin;

	void LateUpdate()
	{
		UIPanel panel = GetComponentInParent<UIPanel>();
		if (panel == null)
			return;
		Vector3 position = panel.transform.localPosition;
		float x = Mathf.Clamp(position.x, PanelPositionMin, 0f);
		if (x != position.x)
			panel.transform.localPosition = new Vector3(x, position.y, position.z);
	}
}
