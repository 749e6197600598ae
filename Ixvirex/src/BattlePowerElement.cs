/*
 * Shows one tier of the battle-power table. On enable it reads the sprite and value at m_Index
 * from Tactics.Instance's lists, and its background image serves as the highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattlePowerElement : MonoBehaviour
{
	[SerializeField] private int m_Index;
	[SerializeField] private Image m_BackgroundImage;
	[SerializeField] private Image m_BattlePowerIconImage;
	[SerializeField] private Text m_BattlePowerValueText;

	/// <summary>
	/// The highlight only toggles the background image; the icon and value text are left as they
	/// are.
	/// </summary>
	public bool highlightElement
	{
		set { m_BackgroundImage.enabled = value; }
	}

	private void OnEnable()
	{
		m_BattlePowerIconImage.sprite = Tactics.Instance.BattlePowerSprites[m_Index];
		m_BattlePowerValueText.text = Tactics.Instance.BattlePowerValues[m_Index].ToString();
	}
}
