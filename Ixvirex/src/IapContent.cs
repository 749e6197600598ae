/*
 * Loads one tab's IAP list into a virtual scroll panel: payIndex selects IapDatabase's array of
 * per-tab lists, and tabIndex picks one of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class IapContent : MonoBehaviour
{

	[SerializeField] private dfScrollPanel m_ScrollPanel;

	public void SetContent(int payIndex, int tabIndex)
	{
		List<IapDatabase.IapData>[] temp_list = IapDatabase.GetPaymentList(payIndex);
		List<IapDatabase.IapData> data_list = temp_list[tabIndex];
		
		m_ScrollPanel.ResetVirtualScrollingData();
		m_ScrollPanel.Virtualize(data_list);
	}

}
