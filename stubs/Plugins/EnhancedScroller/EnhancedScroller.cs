// Replacement for EnhancedUI.EnhancedScroller: EnhancedScroller and EnhancedScrollerCellView, a list whose cells its delegate supplies.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public string cellIdentifier;
		[System.NonSerialized] public int cellIndex;
		[System.NonSerialized] public int dataIndex;
	}

	/// <summary>Asks its delegate for the number of cells and a view for each, and keeps the views under its container.</summary>
	public class EnhancedScroller : MonoBehaviour
	{
		public RectTransform container;
		public IEnhancedScrollerDelegate Delegate;
		private readonly List<EnhancedScrollerCellView> cellViews = new List<EnhancedScrollerCellView>();
		private readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();

		public void ReloadData()
		{
			foreach (var view in cellViews)
				view.gameObject.SetActive(false);
			recycled.AddRange(cellViews);
			cellViews.Clear();
			if (Delegate == null)
				return;
			Transform parent = container != null ? container : transform;
			int count = Delegate.GetNumberOfCells(this);
			for (int i = 0; i < count; i++)
			{
				EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
				view.cellIndex = i;
				view.dataIndex = i;
				view.transform.SetParent(parent, false);
				view.gameObject.SetActive(true);
				cellViews.Add(view);
			}
		}

		/// <summary>A view of the prefab for the delegate to fill: one the last reload let go, else a new copy.</summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			var view = recycled.Find(v => v.cellIdentifier == cellPrefab.cellIdentifier);
			if (view != null)
				recycled.Remove(view);
			else
				view = Object.Instantiate(cellPrefab);
			return view;
		}
	}
}
