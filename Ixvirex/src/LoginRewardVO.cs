/*
 * Holds the login streak counts and the monthly bonus items. Refresh reads both counts from an
 * object array and rebuilds the items. ItemList also rebuilds them whenever the list is empty.
 * Each rebuild copies every entry of GameDataDownloader.MonthlyData into a new ItemVO.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginRewardVO  {

	private int mContinuousDays;
	private int mResetDays;

	private List<ItemVO> mItemList;

	public LoginRewardVO() {

		mResetDays = 0;
		mContinuousDays = 0;

		mItemList= new List<ItemVO>();

	}

	// 連續登錄天數
	public int ContinuousDay
	{
		get{ return mContinuousDays;}
	}
	// 連續登錄中斷天數
	public int ResetDay
	{
		get{ return mResetDays;}
	}
	// 每月獎勵領取記錄
	public List<ItemVO> ItemList
	{
		get{ 
			// If MonthlyData has no entries, the list stays empty, so every read rebuilds it
			// again.
			if(mItemList == null || mItemList.Count == 0)
			{
				GetItemList();
			}
			return mItemList;
		}

	}

	public void Refresh(object obj)
	{
		object[] dataValue = obj as object[];

		// Element 0 is the consecutive-day count and element 1 the reset count, each converted
		// with a default of 0.
		mContinuousDays = Ixvirex.Utility.ConvertToUInt16(dataValue[0],0);
		mResetDays = Ixvirex.Utility.ConvertToUInt16(dataValue[1],0);

		GetItemList();
	}



	private void GetItemList()
	{
		// The list is replaced rather than cleared, so a list returned earlier by ItemList is left
		// unchanged.
		mItemList = new List<ItemVO>();

		foreach (KeyValuePair<string, MonthlyBonusElement> data in GameDataDownloader.MonthlyData) 
		{
			MonthlyBonusElement element = data.Value;
		
			mItemList.Add(new ItemVO()
				{

				ItemType = Ixvirex.Utility.ConvertToInt16(element.Type),
				ItemIconID = Ixvirex.Utility.ConvertToString(element.ItemIcon),
				ItemNum = Ixvirex.Utility.ConvertToString(element.ItemNum),
				ItemTime =Ixvirex.Utility.ConvertToInt16(element.ItemTime)

				});
		}
	


	}



	public class ItemVO 
	{
		public int ItemType;
		public string ItemIconID;
		public string ItemNum;
		public int ItemTime;
	}





}
