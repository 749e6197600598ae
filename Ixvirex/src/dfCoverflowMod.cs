using UnityEngine;

/// <summary>
/// The game's coverflow over DFGUI: the visible controls of the container stand in a row,
/// itemSpacing apart in their child order, moved so that the selected one is at the middle of
/// the coverflow's control.
/// </summary>
public class dfCoverflowMod : MonoBehaviour
{
	public dfControl container;
	public float itemSpacing = 10f;

	[SerializeField]
	private int mSelectedIndex;

	public int selectedIndex
	{
		get { return mSelectedIndex; }
		set
		{
			mSelectedIndex = Mathf.Max(0, value);
			Layout();
		}
	}

	void LateUpdate()
	{
		Layout();
	}

	private void Layout()
	{
		if (container == null)
			return;
		dfControl self = GetComponent<dfControl>();
		float middle = self != null ? self.Width / 2f : 0f;
		float x = 0f;
		float selectedMiddle = 0f;
		int index = 0;
		foreach (dfControl item in container.Controls)
		{
			if (!item.IsVisible)
				continue;
			if (index == mSelectedIndex)
				selectedMiddle = x + item.Width / 2f;
			item.RelativePosition = new Vector3(x, item.RelativePosition.y);
			x += item.Width + itemSpacing;
			index++;
		}
		container.RelativePosition = new Vector3(middle - selectedMiddle, container.RelativePosition.y);
	}
}
