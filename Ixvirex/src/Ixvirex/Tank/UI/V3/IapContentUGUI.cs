/*
 * Fills a scroll list with one item per IAP entry for a chosen payment and tab. SetContent takes
 * that list from IapDatabase, destroys the items created last time, scrolls back to the top and
 * then instantiates a new item for each entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex.Tank.UI.V3
{
	[AddComponentMenu("Lobby/Iap/IapContentUGUI")]
	public class IapContentUGUI : MonoBehaviour
	{
		#region Unity Inspector
		[SerializeField]
		private GameObject m_ItemPrefab;

		[SerializeField]
		private ScrollRect m_ScrollRect;
		#endregion

		private RectTransform mContent { get { return m_ScrollRect.content; } }

		/// <summary>
		/// Holds every item made by the last SetDataList, so the next ShowContent can destroy them
		/// before adding new ones.
		/// </summary>
		private Queue<GameObject> mQueue = new Queue<GameObject>();


		public void SetContent(int payIndex, int tabIndex)
		{
			List<IapDatabase.IapData>[] listArray = IapDatabase.GetPaymentList(payIndex);
			// tabIndex must be a valid index into the array returned for this payIndex.
			List<IapDatabase.IapData> dataList = listArray[tabIndex];
			
			ShowContent(dataList);
		}

		private void ShowContent(List<IapDatabase.IapData> dataList)
		{
			ResetContent();
			ResetVerticalPosition();
			SetDataList(dataList);
		}

		private void ResetContent()
		{
			while(mQueue.Count > 0)
			{
				Destroy(mQueue.Dequeue());
			}
		}

		private void ResetVerticalPosition()
		{
			// A normalized vertical position of 1 is the top of the scroll view.
			m_ScrollRect.verticalNormalizedPosition = 1f;
		}

		private void SetDataList(List<IapDatabase.IapData> dataList)
		{
			for(int i = 0; i < dataList.Count; i++)
			{
				GameObject itemGo = uGUITools.AddPrefab(((Component)mContent).gameObject, m_ItemPrefab);
				IapItemUGUI iapItem = itemGo.GetComponent<IapItemUGUI>();
				iapItem.SetParam(dataList[i]);
				mQueue.Enqueue(itemGo);
			}
		}
	}
}
