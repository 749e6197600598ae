/*
 * Shows the pending ad rewards one page at a time in a fixed set of slot objects, then closes the
 * popup. Start fills the content text with the total count and draws the first page. Each Continue
 * click either draws the next page from the stored list or, once the list runs out, hides the
 * panel. In that case it runs the finish callback, clears the client's reward data and closes the
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AD_RewardUI : MonoBehaviour
{
	public	UILocalize2			m_Title;
	public	UILabel				m_ContentLabel;
	public	UIButton			m_ContinueBtn;
	public	Transform			m_LabelGrid;
	public	System.Action 		OnFinish;
	public	List<GameObject> 	m_GOList;
	private int					mDataPoint;
	private int					mDataLength;
	private List<AD_RewardVO.AD_RewardGroup> mData;

	void Start()
	{
		m_ContentLabel.text = string.Format(Localization2.instance.Get("dlg0015"), Client.Instance.AD_Reward.TotalCount);
		Refresh(Client.Instance.AD_Reward.Rewards);
		vRegisterListen();
	}

	void vRegisterListen()
	{
		UIEventListener.Get(m_ContinueBtn.gameObject).onClick	+= vOnContinue;
	}

	void vOnContinue(GameObject go)
	{
		SoundEffectManager.ClickSound();

		// With 3 slots and 5 rewards, the first page shows items 0–2 and leaves the point at 3.
		// The second page shows items 3–4, hides the third slot and leaves the point at 6, so the
		// third click closes.
		if (mDataPoint < mDataLength)
			Refresh(mData, mDataPoint);
		else
		{
			NGUITools.SetActive(gameObject, false);
			vOnClose();
		}
	}

	void vOnClose()
	{
		if (OnFinish != null)
			OnFinish();
		Client.Instance.ClearAD_Reward();
		PopManager.ClosePopUI();
	}

	public void Refresh(List<AD_RewardVO.AD_RewardGroup> data, int dataOffset = 0)
	{
		mData = data;
		mDataLength	= mData.Count;

		// 一筆一筆譯碼畫出畫面
		for (int i = 0; i < m_GOList.Count; i++)
		{
			mDataPoint = i + dataOffset;
			
			if (mDataPoint < mDataLength)
			{
				NGUITools.SetActive(m_GOList[i], true);

				UILabel titleText = m_GOList[i].transform.FindChild("Title").GetComponent<UILabel>();
				UILabel amountText = m_GOList[i].transform.FindChild("Amount").GetComponent<UILabel>();
				UILabel rewardText = m_GOList[i].transform.FindChild("Reward").GetComponent<UILabel>();

				titleText.text = mData[mDataPoint].eAD_Type.ToString();
				rewardText.text = Localization2.instance.Get("dlg0063"); // Gold
				amountText.text = "x" + mData[mDataPoint].Cash.ToString(); // x100
			}
			else
			{
				NGUITools.SetActive(m_GOList[i], false);
			}
		}
		mDataPoint++;
	}
}
