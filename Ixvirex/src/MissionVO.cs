using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class MissionVO {
	public MissionType MissionType;
	/// <summary>
	/// 0：未完成，1：已完成。2：已领取
	/// </summary>
	public int Flag;
	public string Id;
	public int Num;

	public int Condition;
	public int Money;
	public string RewardID_1;
	public string RewardID_2;
	/// <summary>
	/// An absolute local time, fixed at parse time from the seconds the server sends.
	/// </summary>
	public System.DateTime Time;
	public int Difficult;
	public bool IsResetFlag;
	public int LinkPage;
	public List<object> Items;

	/// <summary>
	/// Does not depend on this mission. It reads session-wide notification flags and is false when
	/// there is no session.
	/// </summary>
	public bool IsMissionHint
	{
		get
		{
			if(Client.Instance.SessionInfo != null)
				return Client.Instance.SessionInfo.ActivityNotification || Client.Instance.SessionInfo.RandomMissionNotification || Client.Instance.SessionInfo.AchievementNotification;
			return false;
		}
	}

	public static List<MissionVO> Parse(MissionType type, object[] data)
	{
		List<MissionVO> tReturn = new List<MissionVO>();
		// Null input yields an empty list, not null.
		if(data == null)
		{
			return tReturn;
		}
		List<object> Datas = new List<object>(data);
		for(int i = 0; i < Datas.Count; i++)
		{
			Dictionary<string, object> tItem = Datas[i] as Dictionary<string, object>;

            // The newer keys giftbox_id1 and m_id win. The older keys giftbox_id and mid are used
            // only when the newer ones are empty. If both are missing, the result is an empty
            // string.
            string tGiftBoxID = string.IsNullOrEmpty(tItem.GetStringValue("giftbox_id1", string.Empty)) ? tItem.GetStringValue("giftbox_id", string.Empty) : tItem.GetStringValue("giftbox_id1", string.Empty);
            string tmID = string.IsNullOrEmpty(tItem.GetStringValue("m_id", string.Empty)) ? tItem.GetStringValue("mid", string.Empty) : tItem.GetStringValue("m_id", string.Empty);

            MissionVO tVO = new MissionVO()
			{
				MissionType = type,
				Flag = tItem.GetIntValue("flag"),
				Difficult = tItem.GetIntValue("difficult"),
                Id = tmID,
                Num = tItem.GetIntValue("num"),
				Condition = tItem.GetIntValue("condition"),
				Money = tItem.GetIntValue("money"),
				Time = System.DateTime.Now.AddSeconds( tItem.GetIntValue("time"))
                , RewardID_1 = tGiftBoxID
                , RewardID_2 = tItem.GetStringValue("giftbox_id2", string.Empty)
                , IsResetFlag = tItem.GetIntValue("reset_flag") == 1
				, LinkPage = tItem.GetIntValue("link_page")
			};
            // Flag 3 is outside the documented values 0 to 2, so readers of Flag must handle it
            // for activity and legion missions.
            if (tVO.MissionType == MissionType.Activity || tVO.MissionType == MissionType.Legion)
            {
                if (tVO.Flag == 2)
                {
                    //This is to prevent player open mission panel and haven't announce the mission finish on result panel.
                    tVO.Flag = 3;
                }
            }
			tReturn.Add(tVO);
		}

		return tReturn;
	}

	/// <summary>
	/// Fills only Items, Num (from "finish"), Condition and Time. Every other field keeps its
	/// default, with Flag 0 and Id null.
	/// </summary>
	public static MissionVO Parse(object data)
	{
		Dictionary<string, object> tData = data as Dictionary<string, object>;
		MissionVO tVO = new MissionVO()
		{
			Items = (List<object>)tData.GetListValue("reward"),
			Num = tData.GetIntValue("finish"),
			Condition = tData.GetIntValue("condition"),
			Time = System.DateTime.Now.AddSeconds(tData.GetIntValue("time"))
		};
		return tVO;
	}

	/// <summary>One achievement row: Stats 0 in progress (Num of Condition), 1 reward to claim, 3 done.</summary>
	public class AchievementData
	{
		public string ID;
		public int Stats;
		public int Star;
		public int Num;
		public int Condition;
		public string RewardID;
	}

	/// <summary>The one-day mission: progress Num of MaxNum, its reward items, and the seconds until it resets.</summary>
	public class DayMissionData
	{
		public int Num;
		public int MaxNum;
		public List<object> Items;
		public float Timer;
	}
}
