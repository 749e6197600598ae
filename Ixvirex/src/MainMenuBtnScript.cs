/*
 * Switches a menu button between its normal and selected looks by swapping the image sprite and
 * the label colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBtnScript : MonoBehaviour
{
	[SerializeField]
	private Image m_ButtonImage;
	[SerializeField]
	private Text m_ButtonText;
	[SerializeField]
	private Sprite m_ImageSprite;
	[SerializeField]
	private Sprite m_SelectImageSprite;

	private Color32 mTextColor = new Color32(255, 255, 255, 255);
	/// <summary>
	/// Selected text gets a cyan tint; unselected text is opaque white.
	/// </summary>
	private Color32 mSelectTextColor = new Color32(0, 234, 255, 255);

	public void Selected(bool state)
	{
		if (state)
		{
			m_ButtonImage.sprite = m_SelectImageSprite;
			m_ButtonText.color = mSelectTextColor;
		}
		else
		{
			m_ButtonImage.sprite = m_ImageSprite;
			m_ButtonText.color = mTextColor;
		}
	}
}
