/*
 * Shows the war score and a per-day battle log for the current war (ShowType 1) or the previous
 * one (ShowType 2). Show sends get_world_status with the show type and opens a loading spinner
 * with a 5 second timeout. The UpdateBattleLogData event calls DataUpdated, which refreshes only
 * when the returned value matches the shown type. Refresh writes the score line coloured by team
 * and the logs' date range, then fills log panels from a child pool under the scroll content that
 * only grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/Pages/BattleResult")]
public class TacticsBattleResult : PanelEx
{
	/// <summary>
	/// Arguments: 0 is the localized title, 1 and 2 are my score and the rival score, 3 and 4 are
	/// their hex colours.
	/// </summary>
	private const string TEAM_SCORE_TEXT_FORMAT = "{0}\n<size=28><color=#{3}>{1}</color> : <color=#{4}>{2}</color></size>";
	private const string BATTLE_TIME_TEXT_FORMAT = "<color=#a6a6a6>{0}</color> {1} (UTC+8)";

	[SerializeField] private GameObject m_BattleLogPrefab;
	[SerializeField] private Text m_TeamScoreText;
	[SerializeField] private Text m_BattleTimeText;
	[SerializeField] private ScrollRect m_BattleLogScrollRect;
	[SerializeField] private TinyLoadingPanel m_LoadingPanel;
	[SerializeField] private PanelEx m_RetryWindow;
	[SerializeField] private Text m_RetryText;
	[SerializeField] private Button m_RetryConfirmButton;
	[SerializeField] private Button m_RetryCancelButton;

	private int mShowType;
	
	public int ShowType
	{
		set { mShowType = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		// A positive reply can never match 0, so nothing refreshes until ShowType is set, as
		// TacticsBattleRecord does.
		mShowType = 0;
		Tactics.Instance.Status.UpdateBattleLogData += DataUpdated;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Tactics.Instance.Status.UpdateBattleLogData -= DataUpdated;
	}

	private void DataUpdated(int ret, string msg)
	{
		if(ret > 0)
		{
			// A reply for the other type, such as ret 2 while showing 1, is ignored, but the
			// spinner still closes.
			if(ret == mShowType)
			{
				switch(mShowType)
				{
					case 1: Refresh(Tactics.Instance.Status.WorldBattleLog); break;
					case 2: Refresh(Tactics.Instance.Status.PrevBattleLog); break;
				}
			}
		}
		m_LoadingPanel.Hide();
	}

	private void TimeoutHandler()
	{
		m_LoadingPanel.Hide();
		m_RetryText.text = Localization2.instance.Get("war115");
		m_RetryWindow.Show();
	}

	private void RetryConfirmButton_OnClick()
	{
		m_RetryWindow.Hide();
		RequestData();
	}

	private void RetryCancelButton_OnClick()
	{
		m_RetryWindow.Hide();
	}

	private void RequestData()
	{
		m_LoadingPanel.ShowWithTimeout(5.0f, TimeoutHandler);
		Tactics.Instance.WriteSocket(string.Format("get_world_status [\"{0}\"]", mShowType));
	}
	
	private void Refresh(TacticsBattleLog log)
	{
		int myScore = 0;
		int rivalScore = 0;
		string myColorHex = "";
		string rivalColorHex = "";
		// Team 1 takes the East score in 00d2ff against West in f42d2d; any other team value swaps
		// both the scores and the colours.
		if(Tactics.Instance.Status.Team == 1)
		{
			myScore = log.EastWin;
			rivalScore = log.WestWin;
			myColorHex = "00d2ff";
			rivalColorHex = "f42d2d";
		}
		else
		{
			myScore = log.WestWin;
			rivalScore = log.EastWin;
			myColorHex = "f42d2d";
			rivalColorHex = "00d2ff";
		}
		m_TeamScoreText.text = string.Format(TEAM_SCORE_TEXT_FORMAT, Localization2.instance.Get("war065"), myScore, rivalScore, myColorHex, rivalColorHex);

		RectTransform scrollRectTransform = m_BattleLogScrollRect.content;
		SortedList<int, List<LogElement>> logs = log.Logs;
		int count = scrollRectTransform.childCount;
		if(logs.Count > 0)
		{
			// Log keys are sorted, so the first and last keys give the date range. Eight hours are
			// added to match the UTC+8 label.
			string startTime = Ixvirex.Utility.GetDateTime(logs.Keys[0]).AddHours(8).ToString("yyyy-MM-dd");
			string endTime = Ixvirex.Utility.GetDateTime(logs.Keys[logs.Count - 1]).AddHours(8).ToString("yyyy-MM-dd");
			m_BattleTimeText.text = string.Format(Localization2.instance.Get("war069"), startTime, endTime);
		}
		else
		{
			m_BattleTimeText.text = Localization2.instance.Get("war102");
		}
		// All existing rows are hidden first so a shorter log leaves no stale rows visible.
		for(int index = 0; index < count; index++)
		{
			scrollRectTransform.GetChild(index).gameObject.SetActive(false);
		}
		
		// Only missing rows are created, so 3 children and 5 logs adds 2, each starting inactive.
		for(int index = count; index < logs.Count; index++)
		{
			GameObject newObj = Instantiate(m_BattleLogPrefab) as GameObject;
			RectTransform newRect = newObj.GetComponent<RectTransform>();
			newRect.SetParent(scrollRectTransform);
			newRect.SetAsLastSibling();
			newRect.localPosition = Vector3.zero;
			newRect.localScale = Vector3.one;
			newObj.SetActive(false);
		}

		// Logs are walked in ascending key order while the child index counts down from the last
		// child. With 5 children and 3 logs, children 4, 3 and 2 show oldest to newest.
		count = scrollRectTransform.childCount - 1;
		foreach(var time in logs)
		{
			BattleRecordLogPanel panel = scrollRectTransform.GetChild(count).GetComponent<BattleRecordLogPanel>();
			panel.gameObject.SetActive(true);
			panel.Refresh(time.Key, time.Value);
			count--;
		}
	}

	public override void Show(bool immediate = false)
	{
		m_BattleLogScrollRect.verticalNormalizedPosition = 1.0f;
		base.Show(immediate);
		
		// Listeners are reset so repeated Show calls do not add duplicate handlers.
		m_RetryConfirmButton.onClick.RemoveAllListeners();
		m_RetryCancelButton.onClick.RemoveAllListeners();
		m_RetryConfirmButton.onClick.AddListener(RetryConfirmButton_OnClick);
		m_RetryCancelButton.onClick.AddListener(RetryCancelButton_OnClick);
		// Every Show requests fresh data rather than reusing the last log.
		RequestData();
	}

	public override void Hide(bool immediate = false)
	{
		base.Hide(immediate);
		m_LoadingPanel.Hide();
	}
}
