/*
 * Recycles a fixed pool of grid cells in a clipped panel so a long list scrolls with few objects.
 * Initial resets the position and clip range, shows and fills the cells whose index passes
 * ValidRange, and hides the rest. Each Update measures how many cells the content has moved past
 * origin. Beyond the interval threshold it moves the first cell to the end, or the last to the
 * front, calls EraseData and then FillData with the new data index, and shifts origin. firstIndex
 * and lastIndex hold the data indices of the pool's two ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HClippedViewHelper : MonoBehaviour
{
	public UIGrid grid;
	public List<GameObject> Cells;
	public Vector3 origin;
	public int interval = 4;
	public int firstIndex;
	public int lastIndex;
	public Action<GameObject, int> EraseData;
	public Action<GameObject, int> FillData;
	public Func<int, bool> ValidRange;
	public bool IsResetPosition;
    /// <summary>
    /// 預設內縮範圍，每次Initial都會重置interval
    /// </summary>
    int mDefaultInterval;

	/// <summary>
	/// Zero means not yet captured: the first Initial stores the panel's clip range, and later
	/// calls restore it.
	/// </summary>
	Vector4 clipRange = Vector4.zero;
	[SerializeField]
	private UIPanel mPanel;
	Vector3 initialPosition;
	bool init = false;
	public UIGrid.Arrangement arrangement;

	void Awake ()
	{
		origin = transform.localPosition;
		initialPosition = transform.localPosition;
		arrangement = grid.arrangement;
	}
		
	void Start ()
	{
        mDefaultInterval = interval;
		mPanel = GetComponent<UIPanel> ();
		if (mPanel == null)
		{
			// Without a UIPanel the component disables itself, so Update never recycles cells.
			this.enabled = false;
		}
	}
	[ContextMenu ("Get Children")]
	public void GetChildren ()
	{
		Cells.Clear ();
		for (int i = 0; i < grid.transform.childCount; i++)
		{
			Cells.Add (grid.transform.GetChild (i).gameObject);
			Cells [i].name = "Item" + i.ToString ("D2");
		}
		grid.sorted = true;
		grid.Reposition ();
	}

	public void Initial ()
	{
		var dragPanel = GetComponent<UIDraggablePanel> ();
		if (dragPanel != null && IsResetPosition)
		{
			dragPanel.ResetPosition ();
		}
        interval = mDefaultInterval;

		init = true;
		origin = initialPosition;
		transform.localPosition = initialPosition;

		if (clipRange == Vector4.zero)
		{
			clipRange = mPanel.clipRange;
		} else
		{
			mPanel.clipRange = clipRange;
		}
		firstIndex = 0;
		lastIndex = 0;
		int itemCount = Cells.Count;
		for (int i = 0; i < itemCount; i++)
		{
			// ValidRange decides which indices have data; lastIndex ends at the highest valid
			// index, or 0 if none.
			if (ValidRange (i))
			{
				Cells [i].name = "Item " + i.ToString ("D2");
				NGUITools.SetActive (Cells [i], true);
				if (FillData != null)
					FillData (Cells [i], i);
				lastIndex = i;
			} else
			{
				NGUITools.SetActive (Cells [i], false);
			}
		}
		grid.sorted = true;
		grid.repositionNow = true;
	}

	void Update ()
	{
		// The loops let a fast drag across several cells recycle more than one cell per frame.
		while (init)
		{
			if (ValidRange (lastIndex + 1) && GetInterval () > interval)
			{					
				ShiftFirst ();
			} else
			{
				break;
			}
		}
		while (init)
		{			
			if (ValidRange (firstIndex - 1) && GetInterval () < -interval)
			{					
				ShiftLast ();
			} else
			{					
				break;
			}
		}	
	}

	/// <summary>
	/// Returns displacement in cells, positive when the content moved left or up. For example,
	/// cellWidth 100, origin.x 0 and localPosition.x -450 give 4.5, which exceeds interval 4, so
	/// ShiftFirst runs.
	/// </summary>
	float GetInterval ()
	{
		float range = 0;
		if (arrangement == UIGrid.Arrangement.Horizontal)
		{
			range = (origin.x - transform.localPosition.x) / grid.cellWidth;
		} else
		{			
			range = (transform.localPosition.y - origin.y) / grid.cellHeight;
		}
		return range;
	}

	GameObject ShiftFirst ()
	{
		GameObject gameObject = Cells [0];
		Cells.RemoveAt (0);
		Cells.Add (gameObject);
		if (arrangement == UIGrid.Arrangement.Horizontal)
		{
			// Moving the cell by pool length times cell size places it just past the former last
			// cell.
			gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3 (grid.cellWidth * Cells.Count, 0f, 0f);
		} else
		{
			gameObject.transform.localPosition = gameObject.transform.localPosition - new Vector3 (0f, grid.cellHeight * Cells.Count, 0f);
		}
		if (EraseData != null)
			EraseData (gameObject, firstIndex);
		firstIndex++;
		lastIndex++;
		if (FillData != null)
			FillData (gameObject, lastIndex);
		MoveOriginUpLeft (true);
		return gameObject;
	}

	GameObject ShiftLast ()
	{
		GameObject gameObject = Cells [Cells.Count - 1];
		Cells.RemoveAt (Cells.Count - 1);
		Cells.Insert (0, gameObject);
		if (arrangement == UIGrid.Arrangement.Horizontal)
		{
			// Moves the cell back by the pool's whole extent, placing it before the former first
			// cell.
			gameObject.transform.localPosition = gameObject.transform.localPosition - new Vector3 (grid.cellWidth * Cells.Count, 0f, 0f);
		} else
		{
			gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3 (0f, grid.cellHeight * Cells.Count, 0f);
		}
		if (EraseData != null)
			EraseData (gameObject, lastIndex);
		firstIndex--;
		lastIndex--;
		if (FillData != null)
			FillData (gameObject, firstIndex);
		MoveOriginUpLeft (false);
		return gameObject;
	}

    public void StopSpringPanel()
    {
        var sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

	/// <summary>
	/// Moves origin by interval cells and then sets interval to 1. With interval 4 and displacement
	/// 4.5, the first shift leaves 0.5, and later shifts happen one cell at a time until Initial
	/// restores the default.
	/// </summary>
	void MoveOriginUpLeft (bool up)
	{
		if (up)
		{
			if (arrangement == UIGrid.Arrangement.Horizontal)
			{
				origin.x -= grid.cellWidth * interval;
			} else
			{
				origin.y += grid.cellHeight * interval;
			}
		} else if (arrangement == UIGrid.Arrangement.Horizontal)
		{
			origin.x += grid.cellWidth * interval;
		} else
		{
			origin.y -= grid.cellHeight * interval;
		}
		interval = 1;
	}
}
