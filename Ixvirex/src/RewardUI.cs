/*
 * Lists rewards in the fixed slots of m_GOList and pages through them when there are more rewards
 * than slots. SetType picks the title and reward list from Client by pop-up kind, and Refresh
 * fills the slots from an offset, leaving mDataPoint at the next unseen index. Continue shows the
 * next page, or hides the window and runs vOnClose, which calls OnFinish, clears the matching
 * Client reward and tells PopManager to continue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RewardUI : MonoSingleton<RewardUI> {
	
	public UILocalize2 m_Title;
	public UIButton m_ContinueBtn;
	public Transform m_LabelGrid;
	public List<GameObject> m_GOList;

    public Action OnFinish;

	private PopManager.PopMsg mType;

	private int mDataPoint;
	private int mDataLength;
	private List<RewardVO> mData;

	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		vRegisterListen();
	}

	void vRegisterListen()
	{
		UIEventListener.Get(m_ContinueBtn.gameObject).onClick += vOnContinue;
	}

	void vOnContinue(GameObject go)
	{
		SoundEffectManager.ClickSound();
		// Example with 3 slots and 5 rewards: the first Refresh leaves mDataPoint at 3, so
		// Continue shows rewards 3 and 4; that call leaves it at 6, so the next Continue closes.
		if(mDataPoint < mDataLength)
		{
			Refresh(mData, mDataPoint);
		}
		else
		{
		    NGUITools.SetActive(this.gameObject, false);
			vOnClose();
		}
	}

    void vOnClose()
    {
        if (OnFinish != null)
        {
            OnFinish();
        }

        switch (mType)
        {
            case PopManager.PopMsg.RookieReward:
                Client.Instance.ClearRookieMission();
                break;
            case PopManager.PopMsg.LevelUpReward:
                Client.Instance.ClearLevelUpReward();
                break;
            case PopManager.PopMsg.InviteReward:
                Client.Instance.ClearInviteReward();
                break;


        }

        PopManager.ClosePopUI();
    }

	public void SetType(PopManager.PopMsg type){

		mType = type;

		switch (type) {

		case PopManager.PopMsg.RookieReward:
			SetTitle("dlg0451");
			Refresh(Client.Instance.RookieReward.Rewards);

            // For rookie rewards, OnFinish is also ClearRookieMission, so closing calls it twice:
            // once through OnFinish and once in vOnClose's switch.
            RewardUI.Instance.OnFinish = Client.Instance.ClearRookieMission;
			break;

		case PopManager.PopMsg.InviteReward:
			SetTitle("dlg0453");
			Refresh(Client.Instance.InviteReward.Rewards);
			break;

		case PopManager.PopMsg.Mission:
			RewardUI.Instance.SetTitle("dlg0455");
			Refresh(Client.Instance.MissionReward.Rewards);
			break;
		}
	}
	
	public void Refresh(List<RewardVO> data, int dataOffset = 0)
	{
		mData = data;
		mDataLength = data.Count;

		for (int i = 0; i < m_GOList.Count; ++i)
		{
			// mDataPoint is the data index for slot i, and slots past the end of the data are
			// hidden. With an empty list, every slot is hidden and the next Continue closes.
			mDataPoint = i + dataOffset;
			if (mDataPoint < mDataLength)
			{
				NGUITools.SetActive(m_GOList[i], true);
			
				UILabel labelTitle = m_GOList[i].transform.FindChild("Title").GetComponent<UILabel>();
				UILabel labelAmount = m_GOList[i].transform.FindChild("Amount").GetComponent<UILabel>();
				UILabel labelReward = m_GOList[i].transform.FindChild("Reward").GetComponent<UILabel>();

				bool isShow = false;
				// Only item-like reward types (part, adorn, warehouse, tank) show ItemKind as a
				// title; the others leave it blank.
				switch (data[mDataPoint].RType)
				{
					case RewardBase.RewardType.Part:
					case RewardBase.RewardType.Adorn:
					case RewardBase.RewardType.Warehouse:
					case RewardBase.RewardType.Tank:
						isShow = true;
						break;
					default:
						isShow = false;
						break;
				}

				labelTitle.text = isShow ? data[mDataPoint].ItemKind : string.Empty;
				labelReward.text = vGetShowTxt(data[mDataPoint]);
				labelAmount.text = "x" + data[mDataPoint].Count.ToString();
			}
			else
			{
				NGUITools.SetActive(m_GOList[i], false);
			}
		}
		// After the loop, mDataPoint is the last slot's index plus one, which is the offset the
		// next page starts from.
		++mDataPoint;
	}

	public void SetTitle(string value)
	{
	    m_Title.key = value;
	}

	string vGetShowTxt(RewardVO data)
	{
		switch (data.RType) {
		case RewardBase.RewardType.VIPTime:
			return "VIP Day";
		case RewardBase.RewardType.Garage:
			return Localization2.instance.Get("dlg0054");
		case RewardBase.RewardType.Cash:
			return Localization2.instance.Get("dlg0063");
		case RewardBase.RewardType.GMoney:
			return Localization2.instance.Get("dlg0064");
		default:
			return data.ItemName;
		}
	}
}
