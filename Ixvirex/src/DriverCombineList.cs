/*
 * Shows one row of four drivers in a virtually scrolled list. When the scroller assigns this tile
 * a row index, it hides its pooled items. It then reuses or creates one item per driver in that
 * row and marks each as selected if DriverCombine's selected list holds its serial id. Finally it
 * re-runs the flow layout.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Driver;

public class DriverCombineList : MonoBehaviour, IDFVirtualScrollingTile
{
	public dfPanel ThisPanel;
	public dfPanelFlowLayout FlowLayout;
    public DriverCombineItem CombinePrefab;
	DriverCombine mDriverCombine;
	List<DriverCombineItem> mList = new List<DriverCombineItem>();

	public dfPanel GetDfPanel()
	{
		return ThisPanel;
	}

	public int VirtualScrollItemIndex { get; set; }

	public void OnScrollPanelItemVirtualize(object obj)
	{
		Refresh();
	}

	void Refresh()
	{
		if (mDriverCombine == null)
		{
			mDriverCombine = DriverCombine.Instance;
		}

		for (int i = 0; i < mList.Count; ++i)
		{
			// Clearing ThisOpen lets the item's visibility handler keep it hidden until RefreshUI
			// opens it again.
			mList[i].ThisOpen = false;
			mList[i].ThisPanel.Hide();
		}

		var cnt = 0;
		// Row 2, for example, covers entries 8 to 11; indexes past the end of the list are
		// skipped, so the last row can hold fewer items.
		for (int i = VirtualScrollItemIndex * 4; i < (VirtualScrollItemIndex + 1) * 4; i++)
		{
			if (mDriverCombine.SelectManager.AllDriverInfo.Count > i)
			{
				var driver = mDriverCombine.SelectManager.AllDriverInfo[i];

				// Reuses the item already bound to this driver, or else any hidden one; a new item
				// is created only when neither exists.
				var item = mList.Find(d => d.Driver.SerialId == driver.SerialId || !d.ThisPanel.IsVisible);
				if (item == null)
				{
					item = ThisPanel.AddPrefab(CombinePrefab.gameObject).GetComponent<DriverCombineItem>();
					mList.Add(item);
				}
                bool isSelect = mDriverCombine.SelectedDriver.Find(d => d.SerialId == driver.SerialId) != null;
				item.OnSelect(isSelect);
				item.Refresh(driver);
				item.ThisPanel.Show();
				// ZOrder follows the driver order, so the flow layout places the items left to
				// right by list index.
				item.ThisPanel.ZOrder = cnt;
				cnt++;
			}
			
		}
		FlowLayout.PerformLayout();
	}
}
