/*
 * Fills one reward slot of the level-up screen from a RewardData. Driver rewards load a driver
 * figure, and other rewards with a RewardInfo id load a texture by that id. Everything else shows
 * a fixed sprite picked by reward type, with the count. In the loading branches the label is set
 * inside the load callback, so it appears only after the asset arrives.
 */
using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpRewardItem : MonoBehaviour
{
	[SerializeField]
	private RectTransform m_RewardPanel;
	[SerializeField]
	private Image m_RewardImage;
	[SerializeField]
	private RawImage m_RewardTexture;
	[SerializeField]
	private Text m_RewardNum;

	private NewLevelUpUI.LevelUpData.RewardData mRewardData;

	public void SetReward(NewLevelUpUI.LevelUpData.RewardData data)
	{
		mRewardData = data;

		// A Driver reward with a null RewardInfo returns early in SetDriver, so the slot is left
		// unchanged.
		if (mRewardData.Type == RewardItemType.Driver)
		{
			SetDriver(mRewardData.RewardInfo);
		}
		else if (mRewardData.Type != RewardItemType.Driver && mRewardData.RewardInfo != null)
		{
			SetTexture(mRewardData.RewardInfo);
		}
		else
		{
			m_RewardImage.enabled = true;
			UGUISpriteTool.ChangerSprite(m_RewardImage, GetIconName(mRewardData.Type));
			m_RewardNum.text = mRewardData.RewardNum.ToString();
		}

	}

    public void SetMagnetFull()
    {
        m_RewardImage.enabled = true;
        UGUISpriteTool.ChangerSprite(m_RewardImage, "lv_magnet.png");
        m_RewardNum.text = Localization2.Localize("inf062");
    }

	public void SetDriver(string driverId)
	{
		if (driverId == null)
		{
			return;
		}

		m_RewardImage.enabled = true;

		// After the figure loads, the callback zeroes its position and size delta and labels the
		// slot with the localized driver id.
		uGUITools.UGUILoadDriverFigure(m_RewardImage, driverId, uGUILoadDriverFigure.SIZE_150x190, delegate(string s, RectTransform r, Image i)
		{
			m_RewardImage.rectTransform.anchoredPosition = Vector2.zero;
			m_RewardImage.rectTransform.sizeDelta = Vector2.zero;
			m_RewardNum.text = Localization2.Localize(driverId);
		});
	}

	private void SetTexture(string textureId)
	{
		if (textureId == null)
		{
			return;
		}

		m_RewardTexture.enabled = true;

		uGUITools.UGuiLoadingIcon(m_RewardTexture, textureId, new Vector2(120, 120), delegate(string s, RectTransform r, RawImage i)
		{
			m_RewardTexture.rectTransform.anchoredPosition = Vector2.zero;
			m_RewardTexture.rectTransform.sizeDelta = Vector2.zero;
			m_RewardNum.text = Localization2.Localize(textureId);
			// A timed reward appends its duration, e.g. RewardTime 3 adds "(3", the localized
			// unit, and ")".
			if (mRewardData.RewardTime > 0)
			{
				m_RewardNum.text += "(" + mRewardData.RewardTime.ToString() + Localization2.Localize("inf051") + ")";
			}
		});
	}

	public void ShowReward(bool visible)
	{
		uGUITools.SetActive(m_RewardPanel, visible);
	}

	/// <summary>
	/// Reward types not listed return an empty sprite name.
	/// </summary>
	private string GetIconName(RewardItemType type)
	{
		string res = string.Empty;
		switch (type)
		{
			case RewardItemType.Gold:
				res = "SI001.png";
				break;
			case RewardItemType.TCoin:
				res = "SI002.png";
				break;
			case RewardItemType.Engine:
				res = "SI009.png";
				break;
			case RewardItemType.Meritorious:
				res = "icon_driverscoreL.png";
				break;
			case RewardItemType.ECard1:
				res = "icon_ExpCard01.png";
				break;
			case RewardItemType.ECard2:
				res = "icon_ExpCard02.png";
				break;
			case RewardItemType.ECard3:
				res = "icon_ExpCard03.png";
				break;
			case RewardItemType.Recruit:
				res = "icon_recruit.png";
				break;
			case RewardItemType.LootPoint:
				res = "LootGame-icon_crystal.png";
				break;
		}

		return res;
	}

}
