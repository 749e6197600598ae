// Replacement for DFGUI: dfPanel, dfScrollPanel (with virtual scrolling), dfPanelFlowLayout, dfTabstrip and dfTabContainer.
using System.Collections.Generic;
using UnityEngine;

public class dfPanel : dfControl
{
	public string BackgroundSprite { get; set; }
}

/// <summary>
/// A panel whose children scroll. Virtualize fills it from a list: the first child tile
/// (a control with an IDFVirtualScrollingTile component) is the pattern, cloned until every
/// item has a tile, the tiles stacked downwards; tiles left over are hidden.
/// </summary>
public class dfScrollPanel : dfPanel
{
	public Vector2 ScrollPosition { get; set; }

	public void Reset() { ScrollPosition = Vector2.zero; }

	/// <summary>Scrolls back to the top and hides every tile until Virtualize fills them again.</summary>
	public void ResetVirtualScrollingData()
	{
		ScrollPosition = Vector2.zero;
		foreach (IDFVirtualScrollingTile tile in Tiles())
			tile.GetDfPanel().Hide();
	}

	public void Virtualize<T>(IList<T> backingList)
	{
		List<IDFVirtualScrollingTile> tiles = Tiles();
		if (tiles.Count == 0) return;
		dfControl pattern = tiles[0].GetDfPanel();
		float top = pattern.RelativePosition.y;
		for (int i = 0; i < backingList.Count; i++)
		{
			if (i == tiles.Count)
			{
				dfControl clone = AddPrefab(pattern.gameObject);
				tiles.Add(clone.GetComponent<IDFVirtualScrollingTile>());
			}
			dfControl panel = tiles[i].GetDfPanel();
			panel.RelativePosition = new Vector3(pattern.RelativePosition.x, top + i * pattern.Height);
			panel.Show();
			tiles[i].VirtualScrollItemIndex = i;
			tiles[i].OnScrollPanelItemVirtualize(backingList[i]);
		}
		for (int i = backingList.Count; i < tiles.Count; i++)
			tiles[i].GetDfPanel().Hide();
	}

	List<IDFVirtualScrollingTile> Tiles()
	{
		List<IDFVirtualScrollingTile> tiles = new List<IDFVirtualScrollingTile>();
		foreach (dfControl control in Controls)
		{
			IDFVirtualScrollingTile tile = control.GetComponent<IDFVirtualScrollingTile>();
			if (tile != null) tiles.Add(tile);
		}
		return tiles;
	}
}

/// <summary>Lays the panel's visible children out in rows, left to right, wrapping at the panel's width.</summary>
public class dfPanelFlowLayout : MonoBehaviour
{
	public RectOffset BorderPadding = new RectOffset();
	public Vector2 ItemSpacing;
	public List<dfControl> ExcludedControls = new List<dfControl>();

	public void PerformLayout()
	{
		dfControl panel = GetComponent<dfControl>();
		if (panel == null) return;
		float x = BorderPadding.left, y = BorderPadding.top, rowHeight = 0f;
		float right = panel.Width - BorderPadding.right;
		foreach (dfControl control in panel.Controls)
		{
			if (!control.IsVisible || ExcludedControls.Contains(control)) continue;
			if (x > BorderPadding.left && x + control.Width > right)
			{
				x = BorderPadding.left;
				y += rowHeight + ItemSpacing.y;
				rowHeight = 0f;
			}
			control.RelativePosition = new Vector3(x, y);
			x += control.Width + ItemSpacing.x;
			rowHeight = Mathf.Max(rowHeight, control.Height);
		}
	}
}

/// <summary>A row of tab buttons (its child controls); clicking one selects it.</summary>
public class dfTabstrip : dfControl
{
	int selectedIndex;

	public event PropertyChangedEventHandler<int> SelectedIndexChanged;

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (value == selectedIndex) return;
			selectedIndex = value;
			if (SelectedIndexChanged != null) SelectedIndexChanged(this, value);
			Signal("OnSelectedIndexChanged", this, value);
		}
	}

	protected internal override void OnClick(dfMouseEventArgs args)
	{
		List<dfControl> tabs = Controls;
		for (int i = 0; args != null && i < tabs.Count; i++)
			if (tabs[i].Contains(args.Source)) SelectedIndex = i;
		base.OnClick(args);
	}
}

/// <summary>Holds a tabstrip's pages (its child controls).</summary>
public class dfTabContainer : dfControl
{
}
