/*
 * Shows one shop offer in a list row and starts its purchase. SetParam fills the title,
 * description, hot badge, price and optional bonus block from the IapData's Iap2Element. The buy
 * button, wired in Awake, passes Gold and TankCoin offers to IapManagerUGUI.BuyGoldOrCoin, which
 * sends the stored PaymentId to the server.
 */
namespace Ixvirex.Tank.UI.V3
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	[AddComponentMenu("Lobby/Iap/IapItemUGUI")]
	public class IapItemUGUI : MonoBehaviour
	{
		[SerializeField] private RawImage m_ProductIcon;
		[SerializeField] private AspectRatioFitter m_AspectRatioIcon;
		[SerializeField] private Image m_HotIcon;
		[SerializeField] private Text m_TitleText;
		[SerializeField] private Text m_DescriptionText;
		[SerializeField] private Button m_BuyBtn;
		[SerializeField] private Text m_BuyText;
		[SerializeField] private Largess m_Largess;

		private IapDatabase.IapData mIapData;
		private Iap2Element IapElement => mIapData.Data;
		private int Index => mIapData.PaymentId;

		public void SetParam(IapDatabase.IapData info)
		{
			// Any exception while filling the row is caught and dropped, so a bad entry leaves the
			// row partly filled instead of breaking the list being built.
			try
			{
				SetItemInfo(info);
			}
			catch (Exception)
			{
			}
 		}

		private void Awake()
		{
			// Added in Awake and removed in OnDestroy, so each instance holds exactly one
			// listener.
			m_BuyBtn.onClick.AddListener(OnBuy);
		}

		private void OnDestroy()
		{
			m_BuyBtn.onClick.RemoveListener(OnBuy);
		}

		private void SetItemInfo(IapDatabase.IapData data)
		{
			mIapData = data;

			m_TitleText.text = Localization2.GetLang(IapElement.Title);
			m_DescriptionText.text = Localization2.GetLang(IapElement.Description);

			m_HotIcon.enabled = IapElement.Hot;

			//商品上方圖片
			if (string.IsNullOrEmpty(IapElement.ProductIcon) == false)
			{
				IconLoad(IapElement.ProductIcon, m_ProductIcon, m_AspectRatioIcon);
			}

			//購買按鈕價格
			m_BuyText.text = Localization2.GetLang(IapElement.PriceBtn);

			bool largess = string.IsNullOrEmpty(IapElement.LargessId) == false;
			// The bonus block is shown only when LargessId is set. Its icon comes from the inbox
			// table's BigIcon and is left unchanged when no inbox entry matches.
			m_Largess.LargessGo.SetActive(largess);

			if (largess)
			{
				m_Largess.TimeText.text = Localization2.GetLang(IapElement.LargessInfo);

				InboxElement iBox = null;
				bool looking = string.IsNullOrEmpty(IapElement.LargessId) == false &&
				               GameDataDownloader.InboxData.TryGetValue(IapElement.LargessId, out iBox);
				if (looking)
				{
					IconLoad(iBox.BigIcon, m_Largess.LargessIcon, m_Largess.IconAspectRatio);
				}
			}
		}

		private void IconLoad(string id, RawImage texIcon, AspectRatioFitter aspect)
		{
			// The coroutine runs on this component, so Unity stops it if the row is deactivated or
			// destroyed before the icon loads.
			StartCoroutine(uGUITools.LoadingIcon(texIcon, id, aspect));
		}
		
		private void OnBuy()
		{
			// Only Gold and TankCoin reach a purchase call.
			var type = (IapDatabase.TabType) IapElement.Type;

			switch (type)
			{
				case IapDatabase.TabType.Gold:
					IapManagerUGUI.BuyGoldOrCoin(mIapData);
					break;
				case IapDatabase.TabType.TankCoin:
					IapManagerUGUI.BuyGoldOrCoin(mIapData);
					break;
				case IapDatabase.TabType.Vip:
					break;
			}
		}

		[Serializable]
		public class Largess
		{
			[SerializeField] private GameObject m_LargessGo;
			[SerializeField] private RawImage m_LargessIcon;
			[SerializeField] private AspectRatioFitter m_IconAspectRatio;
			[SerializeField] private Text m_TimeText;

			public GameObject LargessGo => m_LargessGo;
			public RawImage LargessIcon => m_LargessIcon;
			public AspectRatioFitter IconAspectRatio => m_IconAspectRatio;
			public Text TimeText => m_TimeText;
		}
	}
}
