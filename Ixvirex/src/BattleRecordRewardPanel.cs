/*
 * Fills one reward row of the rank reward list: a rank label, then a win column and a lose column
 * of reward slots. RefreshByData resolves each reward's GiftId through the downloaded inbox data,
 * writes the localized tip text and starts LoadGiftIcon to fetch that slot's icon texture from an
 * asset bundle in the background. Slots past the reward count are hidden. For inbox elements with
 * Type 11 the icon also becomes a click target that passes the InboxElement back through the
 * caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/RewardElementPanel")]
public class BattleRecordRewardPanel : MonoBehaviour
{
	[Serializable]
	public class WinLoseRewardPanel
	{
		public RewardElement[] Elements;
	}

	[Serializable]
	public class RewardElement
	{
		public RawImage RewardIconImage;
		public Text RewardText;
		public Image RewardTipImage;
	}

	[SerializeField] private Text m_RankingText;
	[SerializeField] private WinLoseRewardPanel m_WinRewardPanel;
	[SerializeField] private WinLoseRewardPanel m_LoseRewardPanel;

	public void RefreshByData(TacticsWarRankRewardElement win, TacticsWarRankRewardElement lose, UnityEngine.Events.UnityAction<InboxElement> a)
	{
		Dictionary<string, InboxElement> inbox = GameDataDownloader.InboxData;
		// A single-rank band shows as "#3", while a band with RankMin 4 and RankMax 10 shows as
		// "#4 - #10".
		m_RankingText.text = (win.RankMin == win.RankMax) ? string.Format("#{0}", win.RankMin) : string.Format("#{0} - #{1}", win.RankMin, win.RankMax);
		
		int i = 0;
		for(; i < win.Rewards.Length; i++)
		{
			InboxElement element;
			// A GiftId missing from the inbox leaves its slot untouched but still visible, because
			// i still advances and only indices from win.Rewards.Length onward are hidden.
			if(inbox.TryGetValue(win.Rewards[i].GiftId, out element))
			{
				m_WinRewardPanel.Elements[i].RewardText.text = string.Format("<color=#fff100>{0}</color>", Localization2.instance.Get(element.RewardTip));
				StartCoroutine(LoadGiftIcon(m_WinRewardPanel.Elements[i].RewardIconImage, element.BigIcon));
				if (element.Type == 11)
				{
					m_WinRewardPanel.Elements[i].RewardTipImage.enabled = true;
					GameObject go = m_WinRewardPanel.Elements[i].RewardIconImage.gameObject;
					var button = go.AddComponent<Button>();
					var pass = element;
					// With no transition the button gives no visual feedback and only carries the
					// click.
					button.transition = Selectable.Transition.None;
					button.onClick.AddListener(() => { a.Invoke(pass); });
				}
			}
		}
		// i keeps its value from the loop above, so 2 rewards in 4 slots hides slots 2 and 3.
		for(; i < m_WinRewardPanel.Elements.Length; i++)
		{
			m_WinRewardPanel.Elements[i].RewardIconImage.gameObject.SetActive(false);
		}
		
		// The lose column repeats the same steps against its own slots.
		i = 0;
		for(; i < lose.Rewards.Length; i++)
		{
			InboxElement element;
			if(inbox.TryGetValue(lose.Rewards[i].GiftId, out element))
			{
				m_LoseRewardPanel.Elements[i].RewardText.text = string.Format("<color=#fff100>{0}</color>", Localization2.instance.Get(element.RewardTip));
				StartCoroutine(LoadGiftIcon(m_LoseRewardPanel.Elements[i].RewardIconImage, element.BigIcon));
				if (element.Type == 11)
				{
					m_LoseRewardPanel.Elements[i].RewardTipImage.enabled = true;
					GameObject go = m_LoseRewardPanel.Elements[i].RewardIconImage.gameObject;
					var button = go.AddComponent<Button>();
					var pass = element;
					button.transition = Selectable.Transition.None;
					button.onClick.AddListener(() => { a.Invoke(pass); });
				}
			}
		}
		for(; i < m_LoseRewardPanel.Elements.Length; i++)
		{
			m_LoseRewardPanel.Elements[i].RewardIconImage.gameObject.SetActive(false);
		}
	}

	private IEnumerator LoadGiftIcon(RawImage target, string icon)
	{
		// The bundle is named "Icon_" plus the icon string; a null unit ends the coroutine and
		// leaves the RawImage unchanged.
		var unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, string.Format("Icon_{0}", icon));
        if(unit != null)
        {
			if(!unit.IsDone)
			{
				// Waits in a nested coroutine until the bundle has loaded, then reads its Target.
				yield return StartCoroutine(unit.WaitForLoading());
			}
			AssetBundle bundle = unit.Target;
			if(bundle)
			{
				// Looks up the asset by the unit's Name as a Texture2D and polls it once per
				// frame; if the asset is not a Texture2D, the cast sets the texture to null.
				var req = bundle.LoadAsync(unit.Name, typeof(Texture2D));
				while(!req.isDone)
				{
					yield return null;
				}
				target.texture = req.asset as Texture2D;
			}
        }
        yield break;
	}
}
