/*
 * Builds the rank reward list once in Awake. Downloaded reward entries are split by WinLose into
 * win and lose lists keyed by RankMin. Each rank band that has both a win and a lose entry gets
 * one row from the prefab. Rows report clicks on tip rewards to BattleRewardElement_OnTipClicked,
 * which shows the localized message in the tip panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/Pages/BattleReward")]
public class TacticsBattleReward : PanelEx
{
	[SerializeField] private ScrollRect m_ScrollRect;
	[SerializeField] private PanelEx m_TipPanel;
	[SerializeField] private Text m_TipText;
	[SerializeField] private GameObject m_RewardComponentPrefab;

	protected override void Awake()
	{
		base.Awake();

		List<TacticsWarRankRewardElement[]> refinedRewards = new List<TacticsWarRankRewardElement[]>();
		var win = new SortedList<int, TacticsWarRankRewardElement>();
		var lose = new SortedList<int, TacticsWarRankRewardElement>();
		var src = GameDataDownloader.TacticsWarRankRewardData;

		foreach(var src2 in src)
		{
			switch(src2.Value.WinLose)
			{
				// SortedList.Add throws on a duplicate key, so two entries with the same WinLose
				// and RankMin raise an exception here; other WinLose values are skipped.
				case 1: win.Add(src2.Value.RankMin, src2.Value); break;
				case 2: lose.Add(src2.Value.RankMin, src2.Value); break;
			}
		}
		// Win bands are visited in ascending RankMin order; a band with no lose entry at the same
		// RankMin gets no row.
		foreach(var src2 in win.Values)
		{
			TacticsWarRankRewardElement lose2 = null;
			if(lose.TryGetValue(src2.RankMin, out lose2))
			{
				refinedRewards.Add(new TacticsWarRankRewardElement[] { src2, lose2 });
			}
		}
		
		RectTransform rewardListContent = m_ScrollRect.content;
		for(int index = 0; index < refinedRewards.Count; index++)
		{
			GameObject newRewardComponent = Instantiate(m_RewardComponentPrefab) as GameObject;
			RectTransform rewardComponentTransform = newRewardComponent.GetComponent<RectTransform>();
			BattleRecordRewardPanel newPanel = newRewardComponent.GetComponent<BattleRecordRewardPanel>();
			newPanel.RefreshByData(refinedRewards[index][0], refinedRewards[index][1], BattleRewardElement_OnTipClicked);
			rewardComponentTransform.SetParent(rewardListContent);
			rewardComponentTransform.SetAsLastSibling();
			rewardComponentTransform.localPosition = Vector3.zero;
			rewardComponentTransform.localScale = Vector3.one;
		}
	}

	public override void Show(bool immediate = false)
	{
		m_ScrollRect.verticalNormalizedPosition = 1.0f;
		base.Show(immediate);
	}

	public override void Hide(bool immediate = false)
	{
		m_TipPanel.Hide();
		base.Hide(immediate);
	}

	private void BattleRewardElement_OnTipClicked(InboxElement element)
	{
		// The tip key is the element's Msg with "i" appended, so Msg "abc" looks up "abci".
		m_TipText.text = Localization2.instance.Get(string.Format("{0}i", element.Msg));
		m_TipPanel.Show();
	}
}
