/*
 * Popup that displays the coupon cached on the Job singleton: its formatted content, description,
 * countdown to expiry and the gift's large icon, plus an optional button that opens the IAP shop.
 * The Instance getter instantiates the prefab under the lobby's top UI on first use, and Awake
 * records the new component. Open hands the button flag through UIPanelManager to OpenPopUI, which
 * fills the fields and shows the canvas. ClosePopUI hides the canvas, clears the fields and
 * notifies WaitingProcessManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	/// <summary>
	/// Note: 舊的CouponUI已移除,GameDataDownloadShow中未清空的CachedCouponData為舊商城行為
	/// </summary>
	[AddComponentMenu("Lobby/Iap/CouponUGUI")]
	public class CouponUGUI : MonoBehaviour, IPopPanel
	{
		const string PREFAB_PATH = @"Prefab/UI/CouponUGUI";

		[SerializeField]
		private Canvas m_UICanvas;
		[SerializeField]
		private Text m_ContextText;
		[SerializeField]
		private Text m_DescriptionText;
		[SerializeField]
		private CountdownText m_CountdownText;
		[SerializeField]
		private AspectRatioFitter m_AspectRatioIcon;
		[SerializeField]
		private RawImage m_LargessIcon;
		[SerializeField]
		private Button m_RightBtn;
		[SerializeField]
		private Text m_RightBtnText;


		static CouponUGUI mInstance = null;
		public static CouponUGUI Instance 
		{
			get 
			{
				// Reading Instance creates the panel when none exists; it stays null if the prefab
				// fails to load or no CouponUGUI in it runs Awake.
				if(mInstance == null)
					InstanceUI();
				return mInstance; 
			}
			private set { mInstance = value; }
		}

		private static void InstanceUI()
		{
			GameObject prefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
			if (prefab == null)
				return;
			uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, prefab);
		}

		private void CanvasShow(bool enable)
		{
			m_UICanvas.enabled = enable;
		}


		/// <summary>
		/// True only when the Job singleton exists and holds cached coupon data; SetInfo checks it
		/// before using CouponInfo, which has no null checks of its own.
		/// </summary>
		public static bool HasCoupon
		{
			//舊的資料是放在GameDataShow.CachedCouponData
			//相同的資料放在Job
			get { return MonoSingleton<Job>.Instance != null && MonoSingleton<Job>.Instance.CachedCouponData != null; }
		}

		/// <summary>
		/// HasCoupon is tested first, so AutoShow is read only when data exists.
		/// </summary>
		public static bool ShowCoupon
		{
			//舊的資料是放在GameDataShow.CachedCouponData.AutoShow
			//相同的資料放在Job
			get { return HasCoupon && MonoSingleton<Job>.Instance.CachedCouponData.AutoShow; }
		}

		//舊的資料是放在GameDataShow.CachedCouponData
		//相同的資料放在Job
		private CouponData CouponInfo { get { return MonoSingleton<Job>.Instance.CachedCouponData; } }		


		private void Awake()
		{
			Instance = this;
			// The listener added here is removed in OnDestroy.
			m_RightBtn.onClick.AddListener(OnIap);
		}

		private void OnDestroy()
		{
			Instance = null;	
			m_RightBtn.onClick.RemoveListener(OnIap);
		}


		public UIEnum.UI UID { get { return UIEnum.UI.IAP_COUPON; } }

		public static void Open(Boolean showIapBtn)
		{
			UIPanelManager.Open(Instance, true, showIapBtn);
		}

		private static void Close()
		{
			UIPanelManager.Close(Instance);
		}

		public void OpenPopUI(bool isPush, params object[] args)
		{
			// With no args the button keeps whatever visibility it last had; args[0] must be a
			// bool or the cast throws.
			if (args.Length > 0)
			{
				SetButtonLayout((bool) args[0]);
			}

			SetInfo();
			CanvasShow(true);
		}

		public void ClosePopUI()
		{
			CanvasShow(false);
			ClearInfo();
			MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.Coupon);
		}

		/// <summary>
		/// 開啟禮包購買主介面
		/// </summary>
		private void OnIap()
		{
			SoundMgr.ClickSound();
			IapManagerUGUI.OpenAfterRemoveAll();
		}


		private void SetInfo()
		{
			if (HasCoupon)
			{	
				try
				{
					// Content is a localization key whose text takes Gold as {0} and Coin as {1};
					// any exception while formatting shows "---" instead.
					m_ContextText.text = string.Format(Localization2.GetLang(CouponInfo.Content), CouponInfo.Gold, CouponInfo.Coin);
				}
				catch (Exception)
				{
					m_ContextText.text = "---";
				}

				m_DescriptionText.text = Localization2.GetLang(CouponInfo.Description);
				m_CountdownText.Countdown(CouponInfo.FinishTime, null);
				//icon 載入
				if (!string.IsNullOrEmpty(CouponInfo.GiftID))
				{ 
					InboxElement element = null;
					// The icon comes from the inbox table entry with the same gift id; when there
					// is no match the icon is left unchanged.
					if (GameDataDownloader.InboxData.TryGetValue(CouponInfo.GiftID, out element))
					{
						IconLoad(m_LargessIcon, element.BigIcon);
					}
				}
			}
		}

		private void ClearInfo()
		{
			m_ContextText.text = string.Empty;
			m_DescriptionText.text = string.Empty;
			// Stopping the countdown on close keeps it from updating the hidden text.
			m_CountdownText.StopCountdown();
			m_LargessIcon.texture = null;
		}


		private void IconLoad(RawImage texIcon, string id)
		{
			StartCoroutine(uGUITools.LoadingIcon(texIcon, id, m_AspectRatioIcon));
		}

		private void SetButtonLayout(bool showIapBtn)
		{
			m_RightBtn.gameObject.SetActive(showIapBtn);
		}

		/// <summary>
		/// 清除優惠券資訊
		/// </summary>
		public static void ClearCouponInfo()
		{
			MonoSingleton<Job>.Instance.ClearCouponInfo();
		}
	}
}
