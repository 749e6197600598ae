/*
 * Shows the driver gallery. Open creates it under the lobby's driver control if needed, shows it,
 * fills it, and returns its Close method for the caller to invoke later. The content covers every
 * driver in DriverData, keeping the ID only if it is in the owned list and an empty string
 * otherwise, grouped into rows of five. Opening a driver's detail hides the lobby back panel in
 * the V2 lobby, and the detail's close callback shows it again.
 */
using System;
using System.Collections.Generic;
using Ixvirex.Tank.UI.Driver;
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver
{
	[NullCheckable]
	public class DriverGalleryUI : MonoBehaviour
	{
		public dfControl Container;

		[SerializeField]
		private dfScrollPanel m_ScrollPanel;

		[SerializeField]
		private dfLabel m_TitleLabel;

		private static DriverGalleryUI mInstance = null;
		public static DriverGalleryUI Instance
		{
			get
			{
				return mInstance;
			}
		}
		void Awake()
		{
			mInstance = this;
		}

		void OnDestroy()
		{
			mInstance = null;
		}

		public static Func<bool> Open(List<string> list)
		{
			if (Instance == null)
			{
				CreateGalleryInstance();
			}

			if (Instance != null)
			{
				// UI 보여주기
				Instance.Container.Show();
				// 내용 업데이트하기
				Instance.UpdateContent(list);

				return Instance.Close;
			}
			// A null result means no gallery could be created, so the caller has nothing to close.
			return null;
		}

		public bool Close()
		{
			// While a driver detail is open, a close request closes only the detail and returns
			// false, keeping the gallery visible; the next call hides the gallery and returns
			// true.
			if (MonoSingleton<DriverDetail>.Instance != null && MonoSingleton<DriverDetail>.Instance.ThisPanelIsOpen)
			{
				MonoSingleton<DriverDetail>.Instance.Close();
				return false;
			}
			Container.Hide();
			return true;
		}

		public static void OnShowDriverDetail(string DriverId)
		{
			if (MonoSingleton<Lobby2>.Instance.IsLobbyV2)
			{
				MonoSingleton<Lobby2>.Instance.BackPanelTween.Hide(false);
			}
			DriverDetail.Open_GalleryDetail(DriverId, Instance.CloseDriverDetail);
		}

		public void CloseDriverDetail(string Id)
		{
			if (MonoSingleton<Lobby2>.Instance.IsLobbyV2)
			{
				MonoSingleton<Lobby2>.Instance.BackPanelTween.Show(false);
			}
		}

		private static void CreateGalleryInstance()
		{
			IDFControlHost parent = null;

			if (MonoSingleton<Lobby2>.Instance.Driver.Control != null)
			{
				parent = MonoSingleton<Lobby2>.Instance.Driver.Control;
			}

			if (parent == null)
			{
				return;
			}

			GameObject prefab = Resources.Load("Prefab/UI/DriverGallery/DriverGalleryUI", typeof(GameObject)) as GameObject;

			if (prefab == null)
			{
				return;
			}

			parent.AddPrefab(prefab);
		}			

		private void UpdateContent(List<string> list)
		{
			if (GameDataDownloader.DriverData == null)
			{
				return;
			}

			// Title 숫자를 변경한다.
			SetTitleText(list.Count, GameDataDownloader.DriverData.Count);

			List<string> driverList = new List<string>();

			foreach(KeyValuePair<string, DriverElement> info in GameDataDownloader.DriverData)
			{					
				// An empty string keeps a slot for each unowned driver, so every driver still
				// takes a position in the grid.
				string driverId  = list.Contains(info.Value.Id) ? info.Value.Id : string.Empty;
				driverList.Add (driverId);
			}

			List<List<string>> dataList = new List<List<string>>();
				
			// Splits the list into rows of five; for example, 12 drivers give rows of 5, 5 and 2.
			for (int i = 0; i < driverList.Count; i += 5)
			{
				List<string> tempList = new List<string>();
				if (i + 5 < driverList.Count)
				{
					tempList = driverList.GetRange(i, 5);
				}
				else
				{
					tempList = driverList.GetRange(i, driverList.Count - i);
				}
				dataList.Add(tempList);
			}

			m_ScrollPanel.ResetVirtualScrollingData();
			m_ScrollPanel.Virtualize(dataList);
		}

		private void SetTitleText(int count, int max)
		{
			string containText = dfGuiTools.GetLang("drv067");
			string text = string.Format(containText, count, max);
			m_TitleLabel.Text = text;
		}
	}
}
