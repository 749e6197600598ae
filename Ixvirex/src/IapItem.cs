/*
 * Fills one tile of the IAP scroll list from an IapElement and buys that product when its button
 * is pressed. The scroll panel passes each tile its data through OnScrollPanelItemVirtualize,
 * which stores it and runs the layout chosen in Awake.
 */
using Ixvirex;
using Ixvirex.Networking;

using UnityEngine;

public class IapItem : MonoBehaviour, IDFVirtualScrollingTile {

	[SerializeField] private dfPanel m_Panel;
	[SerializeField] private dfTextureSprite m_Icon;
	[SerializeField] private dfLabel m_TitleLabel;
	[SerializeField] private dfLabel m_SaleOffLabel;
	[SerializeField] private dfButton m_BuyBtn;

	private IapElement mIapData;

	private System.Action DelegateFunc;

	private readonly Vector2 mIconSize = new Vector2(280, 160);

	public int VirtualScrollItemIndex { get; set; }

	private void Awake()
	{
		m_BuyBtn.Click += OnPayClick;
		// The layout delegate is picked once per tile; GetDelegateFunc returns the Android layout.
		DelegateFunc = GetDelegateFunc();
	}

	private void OnDestroy()
	{
		m_BuyBtn.Click -= OnPayClick;
	}

	public dfPanel GetDfPanel()
	{
		return m_Panel;
	}

	public void OnScrollPanelItemVirtualize(object info)
	{
		mIapData = info as IapElement;
		// Exceptions from the layout are caught and dropped, such as when info is null or not an
		// IapElement, leaving the tile partly filled.
		try
		{
			DelegateFunc();
		}
		catch (System.Exception)
		{
		}
	}

	private System.Action GetDelegateFunc()
	{
		return ItemLayoutForAndroid;
	}


	private void ItemLayoutForAndroid()
	{
		CommonTools.AddIconTexture(m_Icon, mIapData.Icon, mIconSize);
		m_TitleLabel.Text = Localization2.instance.Get(mIapData.Title);
		// This layout fixes the title height and font size, and treats both Title and PriceTemp as
		// localization keys.
		m_TitleLabel.Height = 120f;
		m_TitleLabel.SetFontSize(40);
		m_SaleOffLabel.Text = string.Empty;
		m_BuyBtn.Text = Localization2.instance.Get(mIapData.PriceTemp);
	}

	private void ItemLayoutForIOS()
	{
		bool isGcoin = mIapData.Type == 1;
		string itemUIParams = isGcoin ? "inf047" : "inf048";
		CommonTools.AddIconTexture(m_Icon, mIapData.Icon, mIconSize);
		m_TitleLabel.Text = string.Format("{0} {1}", mIapData.Title, Localization2.instance.Get(itemUIParams));
		m_SaleOffLabel.Text = Localization2.instance.Get(mIapData.Disacount);
		m_BuyBtn.Text = mIapData.PriceTemp;
	}

	private void OnPayClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (mIapData != null)
		{
			// Buys by product ID, passing the session key, the network manager's NeedDrt flag and
			// the item Type; with no data bound yet, it only logs.
			MobilePurchase.BuyProductByProductID(mIapData.Id,
			                                     Client.Instance.SessionKey,
			                                     NetworkManager.Instance.NeedDrt,
			                                     mIapData.Type);
		}else{
			LogManager.Log("mIapData null");
		}
	}

}
