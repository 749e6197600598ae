/*
 * Pages through a ranking list at 20 entries per page, pages 0 to 9. ShowType 1 selects the
 * current ranking and any other value the previous one. SwitchPage serves a page from the list
 * cached in Status when it already holds enough entries. Otherwise it sends get_weak_rank over the
 * socket and waits for UpdateRankingData, which calls RefreshData. UpdatePageContent reuses a pool
 * of 20 row panels created on demand from the prefab. A 5 second loading timeout or a non-positive
 * result opens the retry window, which either resends the request or returns to page 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/Pages/BattleRanking")]
public class TacticsBattleRanking : PanelEx
{
	private const int ELEMENT_PER_PAGE = 20;
	private const int MAX_RANK_ELEMENT = 200;

	[SerializeField] private BattleRecordRankingPanel m_MyRankingPanel;
	[SerializeField] private ScrollRect m_ScrollPanel;
	[SerializeField] private GameObject m_RankingElementPrefab;
	[SerializeField] private TinyLoadingPanel m_LoadingPanel;
	[SerializeField] private GameObject m_PageSwitchPanel;
	[SerializeField] private Button m_PrevPageButton;
	[SerializeField] private Button m_NextPageButton;
	[SerializeField] private PanelEx m_RetryWindow;
	[SerializeField] private Text m_RetryText;
	[SerializeField] private Button m_RetryConfirmButton;
	[SerializeField] private Button m_RetryCancelButton;

	private BattleRecordRankingPanel[] mRankingPanels;
	private int mShowType;
	private int mCurrentPage;
	
	public int ShowType
	{
		set { mShowType = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		Tactics.Instance.Status.UpdateRankingData += RefreshData;
		// One slot per visible row; each slot stays null until a page first needs it.
		mRankingPanels = new BattleRecordRankingPanel[ELEMENT_PER_PAGE];
		mShowType = 1;
		mCurrentPage = 0;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Tactics.Instance.Status.UpdateRankingData -= RefreshData;
	}

	public override void Show(bool immediate = false)
	{
		m_ScrollPanel.verticalNormalizedPosition = 1.0f;
		// Listeners are cleared before being added so repeated Show calls do not stack duplicate
		// handlers.
		m_RetryConfirmButton.onClick.RemoveAllListeners();
		m_RetryCancelButton.onClick.RemoveAllListeners();
		m_RetryConfirmButton.onClick.AddListener(RetryConfirmButton_OnClick);
		m_RetryCancelButton.onClick.AddListener(RetryCancelButton_OnClick);
		// force makes page 0 load even when mCurrentPage is already 0.
		SwitchPage(0, true);
		base.Show(immediate);
	}

	public override void Hide(bool immediate = false)
	{
		base.Hide(immediate);
		m_LoadingPanel.Hide();
		m_RetryWindow.Hide();
	}

	public void PrevPage()
	{
		SwitchPage(mCurrentPage - 1);
	}
	
	public void NextPage()
	{
		SwitchPage(mCurrentPage + 1);
	}

	private void TimeoutHandler()
	{
		m_RetryText.text = Localization2.instance.Get("war109");
		m_RetryWindow.Show();
	}

	private void RetryConfirmButton_OnClick()
	{
		m_RetryWindow.Hide();
		m_LoadingPanel.ShowWithTimeout(5.0f, TimeoutHandler);
		// Resends the request for mCurrentPage. The offset is page times 20, so page 3 asks for 20
		// entries starting at 60.
		Tactics.Instance.WriteSocket(string.Format("get_weak_rank [\"{0}\",\"{1}\",\"{2}\"]", mShowType, mCurrentPage * ELEMENT_PER_PAGE, ELEMENT_PER_PAGE));
	}

	private void RetryCancelButton_OnClick()
	{
		SwitchPage(0, true);
		m_RetryWindow.Hide();
	}

	/// <summary>
	/// A result of zero or less closes the loading spinner and offers the retry window, as a
	/// timeout does, since the page buttons stay hidden and mCurrentPage already names the page
	/// asked for.
	/// </summary>
	private void RefreshData(int result)
	{
		if(result > 0)
		{
			DataUpdated(mCurrentPage);
		}
		else
		{
			m_LoadingPanel.Hide();
			TimeoutHandler();
		}
	}

	private void UpdatePageContent(int page, List<PlayerRankingData> list)
	{
		int index = 0;

		MyRankingData myData = mShowType == 1 ? Tactics.Instance.Status.MyRankingData : Tactics.Instance.Status.MyPrevRankingData;

		for(; index < list.Count && index < ELEMENT_PER_PAGE; index++)
		{
			// Panels are refreshed in place. The rank number is page*20+index+1, so index 0 on
			// page 2 shows rank 41.
			if(mRankingPanels[index])
			{
				mRankingPanels[index].RefreshByData(page * ELEMENT_PER_PAGE + index + 1, list[index]);
				mRankingPanels[index].gameObject.SetActive(true);
			}
			else
			{
				// New rows are parented under the scroll content with their local transform reset,
				// so the content's layout decides where they sit.
				GameObject newElement = Instantiate(m_RankingElementPrefab) as GameObject;
				RectTransform newRectElement = newElement.GetComponent<RectTransform>();
				BattleRecordRankingPanel panel = newElement.GetComponent<BattleRecordRankingPanel>();
				panel.RefreshByData(page * ELEMENT_PER_PAGE + index + 1, list[index]);
				newRectElement.SetParent(m_ScrollPanel.content);
				newRectElement.localPosition = Vector3.zero;
				newRectElement.localRotation = Quaternion.identity;
				newRectElement.localScale = Vector3.one;
				newRectElement.SetAsLastSibling();
				mRankingPanels[index] = panel;
			}
		}

		// Slots past the list length are hidden, so a last page of 7 entries hides slots 7 to 19.
		for(; index < mRankingPanels.Length; index++)
		{
			if(mRankingPanels[index])
			{
				mRankingPanels[index].gameObject.SetActive(false);
			}
		}

		// The player's own row reads the current or previous MyRankingData, matching mShowType.
		m_MyRankingPanel.RefreshByData(myData.Rank, myData.Data);
		m_ScrollPanel.verticalNormalizedPosition = 1.0f;
		m_PageSwitchPanel.SetActive(true);
		m_LoadingPanel.Hide();
	}

	private void DataUpdated(int page)
	{
		List<PlayerRankingData> list = mShowType == 1 ? Tactics.Instance.Status.RankingData : Tactics.Instance.Status.PrevRankingData;
		int startIndex = page * ELEMENT_PER_PAGE;
		// count is 20 when startIndex+20 is below list.Count, otherwise whatever remains. With 45
		// entries, page 2 gives startIndex 40 and count 5; page 3 gives -15, which is clamped to
		// 0.
		int count = (startIndex + ELEMENT_PER_PAGE < list.Count) ? ELEMENT_PER_PAGE : list.Count - startIndex;
		if(count <= 0)
		{
			count = 0;
		}
		// A start past the end is reset to 0; count is already 0 there, so GetRange returns an
		// empty list instead of throwing.
		if(startIndex > list.Count)
		{
			startIndex = 0;
		}
		UpdatePageContent(page, list.GetRange(startIndex, count));
	}

	private void SwitchPage(int page, bool force = false)
	{
		// The same page is ignored unless forced, and pages outside 0 to 9 are ignored; in both
		// cases mCurrentPage stays unchanged.
		if(!force && page == mCurrentPage)
		{
			return;
		}
		if(page < 0)
		{
			return;
		}
		if(page >= 10)
		{
			return;
		}
		// The page buttons stay hidden until UpdatePageContent shows them again.
		m_PageSwitchPanel.SetActive(false);
		List<PlayerRankingData> list = mShowType == 1 ? Tactics.Instance.Status.RankingData : Tactics.Instance.Status.PrevRankingData;
		int endIndex = (page + 1) * ELEMENT_PER_PAGE;
		// Page 1 needs at least 40 cached entries; with fewer, the page is requested from the
		// server.
		if(list.Count < endIndex)
		{
			m_LoadingPanel.ShowWithTimeout(5.0f, TimeoutHandler);
			Tactics.Instance.WriteSocket(string.Format("get_weak_rank [\"{0}\",\"{1}\",\"{2}\"]", mShowType, page * ELEMENT_PER_PAGE, ELEMENT_PER_PAGE));
		}
		else
		{
			m_LoadingPanel.Show();
			DataUpdated(page);
			m_LoadingPanel.Hide();
		}
		// Set before the reply arrives, so RefreshData and the retry path use the requested page.
		mCurrentPage = page;
	}
}
