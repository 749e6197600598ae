/*
 * Fills a buff pop-up with the buff's name, store text and icon.
 */
using UnityEngine;

public class ShopPopBuff : MonoBehaviour {

	[SerializeField] public UILabel m_NameLabel;
	[SerializeField] public UILabel m_InfoLabel;
	[SerializeField] public UITexture m_Icon;

	public void Refresh(BuffData data)
	{
		m_NameLabel.text = Ixvirex.Utility.ConvertToString(data.Name, string.Empty);
		m_InfoLabel.text = Ixvirex.Utility.ConvertToString(data.StoreInfo, string.Empty);
		// The icon texture is looked up by the buff's Id.
		Ixvirex.CommonTools.AddIconTexture(m_Icon, data.Id);
	}
}
