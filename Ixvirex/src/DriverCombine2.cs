/*
 * Shows a filtered list of drivers to pick one for combining, and unwinds the pages opened from it
 * one back step at a time. Open adds the prefab under the given parent when no instance exists,
 * points the filter button at Refresh, fills the list and returns Close as the back handler.
 * Picking a driver opens DriverCombine, hides this panel and keeps the close function
 * DriverCombine returns. Close first clears the select manager's callback, then the combine page's
 * callback, or closes an open DriverDetail instead. Only when neither callback is left does it
 * hide itself and return true.
 */
using Ixvirex.Tank.UI.Driver;
using Ixvirex.Tank.UI.Driver.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DriverCombine2 : MonoSingleton<DriverCombine2>
{
	public DriverSelectManager SelectManager;
	public dfControl ThisPanel;

	private Func<bool> mThisCallBack;

	public static Func<bool> Open(dfControl parent)
	{
		if (MonoSingleton<DriverCombine2>.Instance == null && parent != null)
			parent.AddPrefab(Resources.Load("Prefab/Lobby/DriverCombine2") as GameObject);

		MonoSingleton<DriverFilterBtn>.Instance.FilterBtnShow(true);
		// Each time the filter changes, the filtered driver list goes straight to Refresh.
		MonoSingleton<DriverFilterBtn>.Instance.SetFilter(null, MonoSingleton<DriverCombine2>.Instance.Refresh);
		MonoSingleton<DriverCombine2>.Instance.Refresh(DriverFilterBtn.GetDrivers());
		MonoSingleton<DriverCombine2>.Instance.ThisPanel.Show();
		return MonoSingleton<DriverCombine2>.Instance.Close;
	}

	protected override void Awake()
	{
		base.Awake();
		SelectManager.OnSelected += OnSelected;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SelectManager.OnSelected -= OnSelected;
	}

	public void Refresh(List<Driver> driver)
	{
		// Removes from the caller's list in place. Drivers at IsLevelToFinal cannot be combined
		// further and never appear.
		driver.RemoveAll(d => d.IsLevelToFinal);
		// Descending on a bool puts drivers in a tank (true) ahead of the rest.
		var Sort = driver.OrderByDescending(d => d.IsUseInTank);
		SelectManager.Reset();
		SelectManager.Refresh(Sort.ToList());
	}

	private void OnSelected(List<Driver> selectedDriver)
	{
		// Only the first selected driver is used.
		mThisCallBack = DriverCombine.Open(selectedDriver[0], DriverCombine.FromPage.Home);
		ThisPanel.Hide();
	}

	private bool Close()
	{
		// With no nested callback left, this panel is the top layer and closes itself.
		if (mThisCallBack == null && SelectManager.CallBack == null)
		{
			MonoSingleton<DriverFilterBtn>.Instance.FilterBtnShow(false);
			ThisPanel.Hide();
			// Returns false while the DriverCombine panel is still visible.
			if (MonoSingleton<DriverCombine>.Instance != null && MonoSingleton<DriverCombine>.Instance.ThisPanel.IsVisible)
				return false;

			return true;
		}

		if (SelectManager.CallBack != null)
		{
			SelectManager.CallBack();
			SelectManager.CallBack = null;
		}
		else if (mThisCallBack != null)
		{
			if (MonoSingleton<DriverDetail>.Instance != null)
			{
				// An open detail popup is closed first, using up this back step.
				if (MonoSingleton<DriverDetail>.Instance.ThisPanelIsOpen)
				{
					MonoSingleton<DriverDetail>.Instance.Close();
					return false;
				}
			}

			mThisCallBack();
			mThisCallBack = null;
		}

		return false;
	}
}
