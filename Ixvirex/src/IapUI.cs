/*
 * Builds the IAP shop popup on demand inside the lobby's user-interactive panel and lists the
 * purchasable items in a virtual scroll panel. Open shows it, brings it to the front, loads the
 * list and registers it with PopManager2, returning Close, which hides and unregisters it. The
 * list comes from the downloaded IAP data, keeping only entries whose Show is 1. When nothing has
 * been downloaded, two built-in entries are used instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IapUI : MonoBehaviour, IPopBackClickHandler
{
	[SerializeField] private dfPanel m_SelfPanel;
	[SerializeField] private dfScrollPanel m_ScrollPanel;

	private static IapUI mInstance = null;
	public static IapUI Instance
	{
		get{
			if(mInstance == null)
				InstanceUI();
			return mInstance;
		}
		private set{
			mInstance = value;
		}
	}

	public static List<IapElement> IosDataList = new List<IapElement>();

	private List<IapElement> mIaplist;

	public static Func<bool> Open()
	{
		// Instance is null when the lobby host or the prefab is missing, so the caller then gets
		// null instead of a close function.
		if (IapUI.Instance == null)
		{
			return null;
		}


		IapUI.Instance.Show(true);
		return Close;
	}

	public bool OnBackClick()
	{
		return Close();
	}

	private static bool Close()
	{
		IapUI.Instance.Show(false);
		return true;
	}

	private static void InstanceUI()
	{
		IDFControlHost _DFControlHost = null;
		if(Lobby2.Instance != null)
			_DFControlHost = Lobby2.Instance.Panels.UserInteractivePanel;
		if (_DFControlHost == null)
		{
			return;
		}

		GameObject _LoadGameObject = Resources.Load("Prefab/IapUI/IapUI", typeof(GameObject)) as GameObject;
		if (_LoadGameObject == null)
		{
			return;
		}
		
		_DFControlHost.AddPrefab(_LoadGameObject);
	}

	private bool HasIapData {
		get{ 
			return GameDataDownloader.IapData.Count > 0;
		}
	}

	void Awake()
	{
		IapUI.Instance = this;
	}

	void OnDestroy()
	{
		IapUI.Instance = null;
		// Clear empties the list object itself, which after SetIosDataList is the same list the
		// caller passed in.
		IapUI.IosDataList.Clear();
	}

	private void Show(bool visible)
	{
		this.m_SelfPanel.IsVisible = visible;
		if(visible)
		{
			this.m_SelfPanel.BringToFront();
			this.InitListData();
			PopManager2.Register(this.m_SelfPanel, this);
		}
		else
		{
			PopManager2.Remove(this);
		}
	}

	private void InitListData()
	{
		// Built on the first open and then reused, so IAP data downloaded later appears only after
		// the popup is destroyed and rebuilt.
		if (this.mIaplist == null)
		{
			mIaplist = HasIapData ? GetAndroidList() : GetDefaultListData();
		}
		ContentUpdate(mIaplist);
	}

	private void ContentUpdate(List<IapElement> list)
	{
		// An empty list leaves the scroll panel as it was; this happens, for example, when no
		// downloaded entry has Show set to 1.
		if(list.Count > 0)
		{
			this.m_ScrollPanel.ResetVirtualScrollingData();
			this.m_ScrollPanel.Virtualize(list);
		}
	}

	private static List<IapElement> GetAndroidList()
	{
		List<IapElement> list = new List<IapElement>();
		foreach(IapElement item in GameDataDownloader.IapData.Values)
		{
			if(item.Show == 1){
				list.Add(item);
			}
		}
		return list;
	}

	#region IOS
	private static List<IapElement> GetIosList()
	{
		return IapUI.IosDataList;
	}

	public static void SetIosDataList(List<IapElement> list)
	{
		IapUI.IosDataList = list;
		foreach(IapElement  temp in IapUI.IosDataList)
		{
			LogManager.Log(temp.ToString());
		}
	}
	#endregion
	#region Local
	private static List<IapElement> GetDefaultListData()
	{
		List<IapElement> list = new List<IapElement>();
		IapElement element_1 = new IapElement()
		{
			Id = "4",
			Icon = "gold04",
			Type = 1,
			Title = "inf047",
			Coin = 2400,
			Disacount = string.Empty,
			Show = 1,
			PriceTemp = "btn005",
		};
		
		IapElement element_2 = new IapElement()
		{
			Id = "9",
			Icon = "coin04",
			Title = "inf048",
			Coin  = 1200000,
			Disacount = string.Empty,
			Show = 1,
			PriceTemp = "btn005",
		};
		
		list.Add(element_1);
		list.Add(element_2);
		return list;
	}
	#endregion

}
