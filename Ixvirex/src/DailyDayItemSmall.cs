using UnityEngine;

public class DailyDayItemSmall : DailyDayItem 
{
	public UILabel		m_MsgText;
	public UISprite		m_Claimed;
	// Held by the older DailyDayItem, which the live one no longer has.
	public UISprite		m_FlashSprite;

	void Awake()
	{
		if(m_Claimed != null)
			m_Claimed.enabled = false;
	}

	public new bool Claimed{
		set {
			if(m_Claimed != null)
				m_Claimed.enabled = value;
		}
	}

	public override void SetBonus(string value)
	{
		if(m_MsgText != null)
			m_MsgText.text = value;
	}

	public void OpenFlahSprite()
	{
		m_FlashSprite.enabled = true;
	}

	public override void RunClaim()
	{
		// Unlike Claimed, this dereferences m_Claimed without a null check.
		m_Claimed.enabled = true;
		// New tweens are added on every call; the stamp fades in and shrinks from 500x484 to
		// 128x124 over half a second.
		TweenAlpha m_Alpha = m_Claimed.gameObject.AddComponent<TweenAlpha>();
		m_Alpha.duration = 0.5f;
		m_Alpha.from = 0;
		m_Alpha.to = 1;
		m_Alpha.Play(true);

		TweenScale m_Scale = m_Claimed.gameObject.AddComponent<TweenScale>();
		m_Scale.duration = 0.5f;
		m_Scale.from = new Vector3(500,484,1);
		m_Scale.to = new Vector3(128,124,1);
		m_Scale.Play(true);
		m_FlashSprite.enabled = false;
	}

	/// <summary>
	/// Small items show no double rate.
	/// </summary>
	public void SetDoubleRate(string value)
	{
	}

	/// <summary>
	/// The NGUI tiles keep the background their prefab gives them.
	/// </summary>
	public override void SetBackground()
	{
	}
}
