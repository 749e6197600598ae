/*
 * Connects the payment selector and the tab strip to the content view. It remembers the last
 * payment index and tab index and reloads content when either changes. On the Vip and Magnet tabs,
 * a payment change keeps the current content.
 */
namespace Ixvirex.Tank.UI.V3
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// 付費管理Item選項，舊版IapMenuItem
	/// 安卓版 加入 VIP分頁成為m_Tabstrip.Items[2]，item的Toggle檢查狀況細節不變化
	/// 加入成為Vip項目
	/// </summary>
	[AddComponentMenu("Lobby/Iap/IapMenuUGUI")]
	public class IapMenuUGUI : MonoBehaviour
	{
		[SerializeField] private Tabstrip m_Tabstrip;
		[SerializeField] private IapContentUGUI m_Content;

		private int mPaymentIndex;
		private int mTabIndex;

		private void Start()
		{
			m_Tabstrip.OnValueChanged += OnTabSelectedChanged;
		}

		private void OnToggleValueChanged(Toggle toggle, bool enable)
		{
		}

		private void OnDestroy()
		{
			m_Tabstrip.OnValueChanged -= OnTabSelectedChanged;
		}

		public void PaymentSelectedChanged(int paymentIndex)
		{
			// ContentUpdate runs before mPaymentIndex is updated, so RetainContent compares the
			// new index with the previous one.
			ContentUpdate(paymentIndex, mTabIndex);
			mPaymentIndex = paymentIndex;
		}

		private void OnTabSelectedChanged(int tabIndex)
		{
			ContentUpdate(mPaymentIndex, tabIndex);
			mTabIndex = tabIndex;
		}

		private void ContentUpdate(int payIndex, int tabIndex)
		{
			if (RetainContent(payIndex, tabIndex))
			{
				return;
			}

			m_Content.SetContent(payIndex, tabIndex);
		}

		private bool RetainContent(int paymentIndex, int tabIndex)
		{
			// True only when the payment changed while a Vip or Magnet tab is selected. For
			// example, on Vip, a change from payment 0 to 1 keeps the content; on Gold, it reloads
			// with SetContent(1, 0). Tab changes pass the stored payment index, so they always
			// reload.
			return mPaymentIndex != paymentIndex &&
				   (tabIndex == (int) Tabstrip.TabType.Vip || tabIndex == (int) Tabstrip.TabType.Magent);
		}
	}
}
