/*
 * Hosts the battle record window, with a toggle for each tab. Each toggle handler sets the target
 * page's ShowType where one applies and calls SwitchPage. Tab ids 4 and 5 reuse pages 0 and 1 with
 * ShowType 2, so the previous-war views share the result and ranking pages. Showing the window
 * turns one toggle on and ShowStarted disables world dragging. Hide turns all toggles off,
 * restores dragging and the main menu panel, and HideCompleted resets the tab to -1.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/BattleRecord")]
public class TacticsBattleRecord : PanelEx
{
	[SerializeField] private ToggleGroup m_ToggleGroup;
	[SerializeField] private Toggle[] m_Toggles;
	[SerializeField] private PanelEx[] m_TogglePages;

	/// <summary>
	/// -1 means no page is shown, so the first SwitchPage to any tab goes ahead.
	/// </summary>
	private int mCurrentPage = -1;

	protected override void Awake()
	{
		base.Awake();
		m_EventRaycaster.EscapeKeyPressed += EscapeKey_Pressed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed;
	}

	protected override void ShowStarted()
	{
		TacticsUI.Instance.WorldDragger.AllowDrag = false;
	}

	protected override void HideCompleted()
	{
		SwitchPage(-1);
	}

	private void EscapeKey_Pressed()
	{
		CloseButton_OnClicked();
	}

	private void SwitchPage(int page, bool immediate = false)
	{
		if(page == mCurrentPage)
		{
			return;
		}
		// The tab id (0 to 5) is stored before mapping, so switching between tabs 0 and 4 still
		// re-shows page 0 with its new ShowType.
		mCurrentPage = page;
		switch(page)
		{
			case 4: page = 0; break;
			case 5: page = 1; break;
		}
		// Every page is hidden at once first; with page -1, nothing is shown afterwards.
		for(int index = 0; index < m_TogglePages.Length; index++)
		{
			m_TogglePages[index].Hide(true);
		}
		if(mCurrentPage >= 0)
		{
			TacticsUI.PlayClickSound();
			m_TogglePages[page].Show(immediate);
		}
	}

	public void CloseButton_OnClicked()
	{
		TacticsUI.PlayCancelSound();
		Hide();
	}

	public void WorldStatusToggle_OnStateChanged(bool check)
	{
		if(check)
		{
			((TacticsBattleResult)m_TogglePages[0]).ShowType = 1;
			SwitchPage(0);
		}
	}
	
	public void TeamRankingToggle_OnStateChanged(bool check)
	{
		if(check)
		{
			((TacticsBattleRanking)m_TogglePages[1]).ShowType = 1;
			SwitchPage(1);
		}
	}
	
	public void RewardToggle_OnStateChanged(bool check)
	{
		if(check)
		{
			SwitchPage(2);
		}
	}
	
	public void PowerToggle_OnStateChanged(bool check)
	{
		if(check)
		{
			SwitchPage(3);
		}
	}
	
	public void PrevBattleResultToggle_OnStateChanged(bool check)
	{
		if(check)
		{
			((TacticsBattleResult)m_TogglePages[0]).ShowType = 2;
			SwitchPage(4);
		}
	}
	
	public void PrevBattleRankingToggle_OnStateChanged(bool check)
	{
		if(check)
		{
			((TacticsBattleRanking)m_TogglePages[1]).ShowType = 2;
			SwitchPage(5);
		}
	}

	public override void Show(bool immediate = false)
	{
		// Clearing all toggles first makes turning on the first one a real state change.
		m_ToggleGroup.SetAllTogglesOff();
		m_Toggles[0].isOn = true;
		base.Show(immediate);
	}

	public override void Hide(bool immediate = false)
	{
		base.Hide(immediate);
		m_ToggleGroup.SetAllTogglesOff();
		TacticsUI.Instance.WorldDragger.AllowDrag = true;
		TacticsUI.Instance.MainMenu.MenuFunctionPanel.Show();
	}

	public void ShowWithPage(int page = 0, bool immediate = false)
	{
		m_ToggleGroup.SetAllTogglesOff();
		// An out-of-range page falls back to the first toggle.
		if(page < 0 || page >= m_Toggles.Length)
		{
			page = 0;
		}
		m_Toggles[page].isOn = true;
		base.Show(immediate);
	}
}
