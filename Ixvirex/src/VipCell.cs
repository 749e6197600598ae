/*
 * Fills one VIP plan row and handles its purchase. Awake finds child widgets by fixed names and
 * wires the buy button, so Initialize must run after Awake. Initialize shows the price, title,
 * tier icon and a discount measured against baseCP, and stores the plan for later clicks. A click
 * asks for confirmation, then opens the purchase screen when cash is short or sends buy_vip with
 * the plan id.
 */
using UnityEngine;
using Ixvirex.Networking;

public class VipCell : MonoBehaviour
{
	private UIButton m_BuyButton;
	private UILabel m_PriceLabel;
	private UISprite m_IconSprite;
	private UILabel m_TitleLabel;
	private UILabel m_DescriptionLabel;
	private VipPlan m_Plan;
	private int m_Id;

	void Awake()
	{
		var root = this.transform;
		// Each named child must exist; otherwise FindChild returns null and the GetComponent call
		// after it throws.
		var buyButtonTransform = root.FindChild("BuyButton");
		m_BuyButton = buyButtonTransform.GetComponent<UIButton>();
		m_PriceLabel = buyButtonTransform.FindChild("Label").GetComponent<UILabel>();
		m_IconSprite = root.FindChild("icon_VIP").GetComponent<UISprite>();
		m_TitleLabel = root.FindChild("txt_title").GetComponent<UILabel>();
		m_DescriptionLabel = root.FindChild("txt_description").GetComponent<UILabel>();

		UIEventListener.Get(m_BuyButton.gameObject).onClick += OnBuyButton_Clicked;
	}

	public void Initialize(VipPlan plan, float baseCP)
	{
		m_Plan = plan;
		m_PriceLabel.text = plan.Price.ToString();
		m_TitleLabel.text = string.Format(Localization2.instance.Get("dlg0071"), plan.DurationInDay);
			// The discount compares the price per day with baseCP. For example, price 60 for 7
			// days with baseCP 10 gives cp of about 8.571 and a discount of about 0.1429, which
			// "P0" rounds to 14 percent.
			float cp = (System.Convert.ToSingle(plan.Price) / System.Convert.ToSingle(plan.DurationInDay));
			float discount = 1.0f - (cp / baseCP);
			// Only the listed durations get an icon. The 1-day and 3-day plans show no discount
			// text, and unknown durations clear both the icon and the text.
			switch (plan.DurationInDay)
			{
				case 1:
					m_IconSprite.spriteName = "VIP_1";
					//以1天做基準
					m_DescriptionLabel.text = string.Empty;
					break;
				case 3:
					m_IconSprite.spriteName = "VIP_2";
					m_DescriptionLabel.text = string.Empty;
					break;
				case 7:
					m_IconSprite.spriteName = "VIP_3";
					m_DescriptionLabel.text = string.Format(Localization2.instance.Get("dlg00718"), discount.ToString("P0"));
					break;
				case 14:
					m_IconSprite.spriteName = "VIP_4";
					m_DescriptionLabel.text = string.Format(Localization2.instance.Get("dlg00718"), discount.ToString("P0"));
					break;
				case 30:
					m_IconSprite.spriteName = "VIP_5";
					m_DescriptionLabel.text = string.Format(Localization2.instance.Get("dlg00718"), discount.ToString("P0"));
					break;
				case 90:
					m_IconSprite.spriteName = "VIP_6";
					m_DescriptionLabel.text = string.Format(Localization2.instance.Get("dlg00718"), discount.ToString("P0"));
					break;
				default:
					m_IconSprite.spriteName = string.Empty;
					m_DescriptionLabel.text = string.Empty;
					break;
			}
		m_Id = plan.Id;
	}


	void OnBuyButton_Clicked(GameObject obj)
	{
		SoundEffectManager.ClickSound();
		
		string title, message, yesMsg, noMsg;
		title = Localization2.instance.Get("dlg0009");
		message = string.Format(Localization2.instance.Get("dlg0071"), m_Plan.DurationInDay);
		yesMsg = Localization2.instance.Get("dlg0003");
		noMsg = Localization2.instance.Get("dlg0002");

		MessageUI.Show(title, message, yesMsg, noMsg);
		MessageUI.Instance.YesClickEvent += vSendBuyVIP;
	}

	void vSendBuyVIP()
	{
		// m_Plan comes from Initialize, so buying before Initialize has run would dereference
		// null.
		if (Client.Instance.SessionInfo.Cash < m_Plan.Price)
		{
			LobbyRoot.Instance.OpenIAP(Localization2.instance.Get("10005"));
		}
		else
		{
			IAP_UI.Instance.VIP_Plan_DurationInDay = m_Plan.DurationInDay;

			// For a plan id of 5, this sends "buy_vip [5]".
			NetworkManager.Instance.WriteSocket("buy_vip [" + m_Id + "]");
		}
	}
}
