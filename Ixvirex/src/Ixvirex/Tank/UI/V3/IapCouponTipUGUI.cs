/*
 * Shows a coupon tip panel with localized text, a background image and a countdown while the
 * cached coupon on Job has not expired. The button opens the coupon UI. The countdown ends by
 * calling Close, which stops the timer and hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	[AddComponentMenu("Lobby/Iap/IapCouponTipUGUI")]
	public class IapCouponTipUGUI : MonoBehaviour
	{
		#region Unity Inspector
		[SerializeField]
		private GameObject m_UIPanel;
		[SerializeField]
		private Button m_Button;
		[SerializeField]
		private Text m_ContentText;
		[SerializeField]
		private CountdownText m_CountdownText;
		[SerializeField]
		private Image m_BgIcon;
		#endregion

		private bool HasCoupon { get { return MonoSingleton<Job>.Instance != null && MonoSingleton<Job>.Instance.CachedCouponData != null; } }
		private CouponData CouponInfo { get { return MonoSingleton<Job>.Instance.CachedCouponData; } }

		private void Awake()
		{
			m_Button.onClick.AddListener(OpenCoupon);
		}

		private void OnDestroy()
		{
			m_Button.onClick.RemoveListener(OpenCoupon);
		}

		private void OpenCoupon()
		{
			SoundMgr.ClickSound();
			CouponUGUI.Open(false);
		}

		public void SetVisible(bool visible)
		{
			CouponData couponData = null;
			if(CouponUGUI.HasCoupon)
			{
				couponData = MonoSingleton<Job>.Instance.CachedCouponData;
			}

			// The panel shows only when visible is requested, a coupon is cached and its finish
			// time is later than local DateTime.Now. Otherwise the panel is hidden and the
			// countdown is stopped.
			if(visible && (couponData != null) && (couponData.FinishTime > DateTime.Now))
			{
				SetPanelActive(true);
				SetBgIcon(couponData.BgIcon);
				m_ContentText.text = Localization2.GetLang(couponData.CouponTip);
				// Passing Close as the callback lets the panel hide itself when the coupon runs
				// out.
				m_CountdownText.Countdown(couponData.FinishTime, Close);
			}
			else
			{
				Close();
			}
		}

		private void SetBgIcon(string spriteName)
		{
			// The sprite name gets ".png" appended, so "bg" becomes "bg.png". SetNativeSize then
			// resizes the image to that sprite.
			UGUISpriteTool.ChangerSprite(m_BgIcon, string.Format("{0}.png", spriteName));
			m_BgIcon.SetNativeSize();
		}

		private void Close()
		{
			m_CountdownText.StopCountdown();
			SetPanelActive(false);
		}

		private void SetPanelActive(bool visible)
		{
			m_UIPanel.gameObject.SetActive(visible);
		}
	}
}
