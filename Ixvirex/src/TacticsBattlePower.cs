/*
 * Shows the player's own battle power and tier icon and highlights the matching tier row. Awake
 * subscribes to the status events for troop/battle-power and session updates, and OnDestroy
 * unsubscribes. Each event re-reads Status.BattlePower and passes it to SetMyBattlePower.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/Pages/BattlePower")]
public class TacticsBattlePower : PanelEx
{
	[SerializeField] private Image m_MyBattlePowerIconImage;
	[SerializeField] private Text m_MyBattlePowerText;
	[SerializeField] private BattlePowerElement[] m_BattlePowerElements;

	private BattlePowerElement mCachedHighlightedElement;

	protected override void Awake()
	{
		base.Awake();
		Tactics.Instance.Status.UpdateTroopAndBattlePower += BattlePowerUpdated;
		Tactics.Instance.Status.UpdateSession += BattlePowerUpdated;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Tactics.Instance.Status.UpdateTroopAndBattlePower -= BattlePowerUpdated;
		Tactics.Instance.Status.UpdateSession -= BattlePowerUpdated;
	}

	private void BattlePowerUpdated()
	{
		SetMyBattlePower(Tactics.Instance.Status.BattlePower);
	}

	private void SetMyBattlePower(int power)
	{
		int order = Tactics.Instance.GetBattlePowerOrderFromValue(power);
		m_MyBattlePowerText.text = power.ToString();
		m_MyBattlePowerIconImage.sprite = Tactics.Instance.BattlePowerSprites[order];
		// Only one row stays lit: the previous row is switched off before the row at order is
		// stored and highlighted. order indexes both BattlePowerSprites and m_BattlePowerElements,
		// so the two must line up.
		if(mCachedHighlightedElement)
		{
			mCachedHighlightedElement.highlightElement = false;
		}
		mCachedHighlightedElement = m_BattlePowerElements[order];
		mCachedHighlightedElement.highlightElement = true;
	}
}
