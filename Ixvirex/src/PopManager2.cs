/*
 * Tracks the open popup controls with their back handlers and sends a back action to the popup
 * drawn frontmost. The manager joins the BackClickHandler stack when its first popup registers and
 * leaves it when the last one is removed. Popups are ordered by comparing z-order chains from the
 * root control down.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopManager2 : MonoSingleton<PopManager2>, IBackClickHandler
{
	private class Pop
	{
		public dfControl Control;

		public IPopBackClickHandler Handler;

		public static int SortByZOrder(Pop lhs, Pop rhs)
		{
			List<int> zOrder = GetZOrder(lhs.Control);
			List<int> zOrder2 = GetZOrder(rhs.Control);
			return CompareZOrder(zOrder, zOrder2);
		}

		/// <summary>
		/// Builds the ZOrder chain from the root to the control, such as [0, 2, 1]. A hidden
		/// control yields the single value -9999, which places it low in the sort.
		/// </summary>
		public static List<int> GetZOrder(dfControl control)
		{
			List<int> list = new List<int>();
			if (control.IsVisible)
			{
				while (control != null)
				{
					list.Add(control.ZOrder);
					control = control.Parent;
				}
				list.Reverse();
			}
			else
			{
				list.Add(-9999);
			}
			return list;
		}

		/// <summary>
		/// Compares the chains element by element. [0,2,1] against [0,3] gives -1 at index 1. When
		/// one chain is a prefix of the other, the longer one ranks higher, so the child [0,2,5]
		/// ranks above [0,2].
		/// </summary>
		public static int CompareZOrder(List<int> listL, List<int> listR)
		{
			int num = Mathf.Min(listL.Count, listR.Count);
			for (int i = 0; i < num; i++)
			{
				if (listL[i] > listR[i])
				{
					return 1;
				}
				if (listL[i] < listR[i])
				{
					return -1;
				}
			}
			if (listL.Count == listR.Count)
			{
				return 0;
			}
			return (listL.Count > listR.Count) ? 1 : (-1);
		}
	}

	private List<Pop> mList;

	protected override void Awake()
	{
		base.Awake();
		mList = new List<Pop>();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		mList.Clear();
		mList = null;
	}

	public bool OnBackClick()
	{
		if (mList.Count > 0)
		{
			// The list is sorted on every call because visibility and z-order can change. After
			// sorting, the last entry is the frontmost popup.
			mList.Sort(Pop.SortByZOrder);
			IPopBackClickHandler handler = mList[mList.Count - 1].Handler;
			if (handler.OnBackClick())
			{
				// The list is read again after the handler call because that call may have changed
				// it. The entry now on top is notified if it implements IPopBecameTop.
				if (mList.Count > 0 && mList[mList.Count - 1].Handler is IPopBecameTop)
				{
					(mList[mList.Count - 1].Handler as IPopBecameTop).OnBecameTop();
				}
				if (mList.Count == 0)
				{
					MonoSingleton<Lobby2>.Instance.Panels.UserInteractivePanel.IsVisible = false;
					MonoSingleton<Lobby2>.Instance.SysMenu2.SetCloseCallback(null);
				}
				if (MonoSingleton<Lobby2>.Instance.WaitingOpenManager.isUIOpenning)
				{
					UIWaitingOpenManager.OnCloseUI();
				}
			}
			// Returning false keeps this manager on the BackClickHandler stack. Returning true,
			// with an empty list, lets BackClickHandler remove it.
			return false;
		}
		return true;
	}

	public static void Register(dfControl control, IPopBackClickHandler close)
	{
		// A control that is already registered is ignored, and its first handler is kept.
		if (!(MonoSingleton<PopManager2>.Instance == null) && !MonoSingleton<PopManager2>.Instance.mList.Exists((Pop p) => p.Control == control))
		{
			Pop item = new Pop
			{
				Control = control,
				Handler = close
			};
			MonoSingleton<PopManager2>.Instance.mList.Add(item);
			if (MonoSingleton<PopManager2>.Instance.mList.Count == 1)
			{
				BackClickHandler.Register(MonoSingleton<PopManager2>.Instance);
			}
		}
	}

	public static void Remove(IPopBackClickHandler handler)
	{
		if (!(MonoSingleton<PopManager2>.Instance == null))
		{
			// A handler that isn't registered finds null, and removing null leaves the list
			// unchanged.
			Pop item = MonoSingleton<PopManager2>.Instance.mList.Find((Pop p) => p.Handler == handler);
			MonoSingleton<PopManager2>.Instance.mList.Remove(item);
			if (MonoSingleton<PopManager2>.Instance.mList.Count == 0)
			{
				BackClickHandler.Remove(MonoSingleton<PopManager2>.Instance);
			}
		}
	}
}
