/*
 * Shows a large daily-login reward tile whose contents depend on the client's login reward item
 * mode. Awake hides the flash, gift texture and gift icon. RunClaim marks the tile claimed,
 * reveals the texture or icon matching the mode and turns the flash off.
 */
using UnityEngine;

public class DailyDayItemBig : DailyDayItem 
{
	public UISprite		m_BoxSprite;
	public UITexture	m_GiftTexture;
	public UISprite		m_GiftIcon;
	public GameObject	m_DoubleGroup;
	public UILabel		m_GiftName;
	public UILabel		m_DoubleRate;

	void Awake()
	{
		m_FlashSprite.enabled = false;
		m_GiftTexture.enabled = false;
		m_GiftIcon.enabled    = false;
	}

	/// <summary>
	/// Write-only and hides the base member: a claimed tile loses the box, double group and rate,
	/// and shows the gift name instead.
	/// </summary>
	public new bool Claimed {
		set {
			m_BoxSprite.enabled = !value;
			m_DoubleGroup.SetActive(!value);
			m_DoubleRate.enabled = !value;
			m_GiftName.enabled = value;
		}
	}

	public override void OpenFlahSprite()
	{
		m_FlashSprite.enabled = true;
	}

	public override void SetBonus(string value)
	{
		switch(Client.Instance.LoginReward.ItemMode)
		{
			case 3:
				m_GiftName.text = Localization2.instance.Get("dlg0063") + " X " + value;
				break;
			case 4:
				m_GiftName.text = Localization2.instance.Get("dlg0064") + " X " + value;
				break;
			case 5:
				m_GiftName.text = "VIP Day X " + value;
				break;
			default:
				m_GiftName.text = value;
				break;
		}
	}

	public override void RunClaim()
	{
		Claimed = true;
		LoginRewardVO data = Client.Instance.LoginReward;

		switch(data.ItemMode)
		{
			// Modes 1 and 2 load a texture for the item ID, and 3 to 5 use fixed sprites; other
			// modes show no gift graphic.
			case 1:
			case 2:
				m_GiftTexture.enabled = true;
				Ixvirex.CommonTools.AddIconTexture(m_GiftTexture, data.ItemID);
				break;
			case 3:
				m_GiftIcon.enabled = true;
				m_GiftIcon.spriteName = "IAP_gold_1";
				break;
			case 4:
				m_GiftIcon.enabled = true;
				m_GiftIcon.spriteName = "IAP_TC_1";
				break;
			case 5:
				m_GiftIcon.enabled = true;
				m_GiftIcon.spriteName = "VIP_1";
				break;	
			default:
				break;
		}

		m_FlashSprite.enabled = false;
	}

	public override void SetDoubleRate(string value)
	{
		m_DoubleRate.text = value + "X";
	}
}
