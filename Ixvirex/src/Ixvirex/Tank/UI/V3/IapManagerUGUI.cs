/*
 * Runs the shop popup as a lazily created singleton and routes the Android purchase flow. Start
 * asks the server for bill options, and the server's answer arrives at ReceiveStoreListForAndroid.
 * That method sets up MobilePurchase, fills IapDatabase and initialises the selector and menu.
 * Buying sends begin_bill, AnalyticBillDoneForAndroid opens the store or web flow the server
 * names, and GooglePlayIabHandler reports results back. Verification and consumption go through
 * iapp_bill_consume, and success or failure notices are dispatched to Unity's main thread. The
 * popup is shown and hidden by toggling the canvas and raycaster while the object stays alive.
 */
namespace Ixvirex.Tank.UI.V3
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using UnityThreading;
	using Ixvirex.Networking;

	/// <summary>
	/// IAP uGUI管理器
	/// </summary>
	[AddComponentMenu("Lobby/Iap/IapManagerUGUI")]
	public class IapManagerUGUI : MonoBehaviour, IPopPanel
	{
		private const string PREFAB_PATH = "Prefab/UI/Iap/uGui/IapUI_uGui";

		#region Field

		[SerializeField] private Canvas m_UICanvas;
		[SerializeField] private GraphicRaycaster m_GraphicRaycaster;
		[SerializeField] private IapMenuUGUI m_IapMenu;
		[SerializeField] private IapContentUGUI m_IapContent;
		[SerializeField] private IapSelectorUGUI m_IapSelector;

		//for countdown
		[SerializeField] private CountdownUGUI m_ExpUI;
		[SerializeField] private CountdownUGUI m_MagnetUI;
		[SerializeField] private IapCouponTipUGUI m_IapCouponTip;

		private bool mIsInit;

		#endregion

		private static IapManagerUGUI mInstance = null;

		public static IapManagerUGUI Instance
		{
			get
			{
				// mInstance is set only in Awake, so the getter is non-null only after the added
				// prefab's Awake has run. If the prefab fails to load, it returns null.
				if (mInstance == null)
				{
					InstanceUI();
				}

				return mInstance;
			}
			private set => mInstance = value;
		}

		public static bool HasInstance => mInstance != null;

		private static void InstanceUI()
		{
			GameObject go = Resources.Load<GameObject>(PREFAB_PATH);

			if (go == null)
			{
				return;
			}

			uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, go);
		}

		public void OpenCanvas(bool enable)
		{
			// Toggling the canvas instead of the GameObject keeps event subscriptions and
			// coroutines alive while hidden.
			m_UICanvas.enabled = enable;
			m_GraphicRaycaster.enabled = enable;

			if (enable)
			{
				//保留上層(不含內含Camera)
				transform.SetAsLastSibling();
			}
		}

		private int PaymentIndex => m_IapSelector.PaymentIndex;

		#region UIBase

		public UIEnum.UI UID => UIEnum.UI.IAP_MANAGER;

		public static void OpenAfterRemoveAll()
		{
			UIPanelManager.OpenAfterRemoveAll(Instance);
		}

		public static void Open()
		{
			UIPanelManager.Open(Instance, true);
		}

		public void OpenPopUI(bool isPush, params object[] args)
		{
			OpenCanvas(true);
			SetCountdown(true);

			// With no data yet, a waiting screen stays up; ReceiveStoreListForAndroid later closes
			// it and builds the UI.
			if (IapDatabase.DataIsEmpty)
			{
				ProcessUI.OpenUI(Localization2.GetLang("iap110"));
			}
			else
			{
				InitUI();
				
				if (isPush)
				{
					m_IapSelector.ShowPaymentOptions();
				}

				ProcessUI.CloseUI();
			}

			Lobby2Blocker.SetBlocker(true);
		}

		public void ClosePopUI()
		{
			OpenCanvas(false);
			SetCountdown(false);
			ProcessUI.CloseUI();

			Lobby2Blocker.SetBlocker(false);
		}

		#endregion

		#region Unity

		private void Awake()
		{
			// Registers the spawned instance so the Instance getter stops loading prefabs.
			Instance = this;
			OpenCanvas(false);
		}

		private void Start()
		{
			if (IapDatabase.DataIsEmpty)
			{
				// request payment data
				RequestPayItems();
			}
		}

		private void OnDestroy()
		{
			Instance = null;
			// Removing the handler when it was never added is harmless, so this is safe before
			// InitUI has run.
			m_IapSelector.SelectedIndexChanged -= OnIapSelectorChangedHandler;
		}

		#endregion

		#region Business
		#region Network RX and TX

		/// <summary>
		/// 向伺服器進行要求地區付款項目
		/// </summary>
		public static void RequestPayItems()
		{
			// Sends the platform's payment bits as a one-element JSON-style array, e.g.
			// request_bill_options ["bits"].
			NetworkManager.Instance.WriteSocket($"request_bill_options [\"{Platform.getPaymentBits()}\"]");
		}

		/// <summary>
		/// 初始化UI功能
		/// </summary>
		private void InitUI()
		{
			// Guard so the selector handler is subscribed only once per instance.
			if (mIsInit)
			{
				return;
			}

			// The selector gets its items before the menu is told the current PaymentIndex, so the
			// first content shown matches the selection.
			m_IapSelector.UpdateItems();
			SetIapSelected(PaymentIndex);
			m_IapSelector.SelectedIndexChanged += OnIapSelectorChangedHandler;
			mIsInit = true;
		}

		/// <summary>
		/// 接收Android商品資訊
		/// </summary>
		/// <param name="objs"></param>
		public static void ReceiveStoreListForAndroid(object[] objs)
		{
			// A list is ignored while data exists, so a new list only takes effect after
			// IapDatabase.RemoveData.
			if (IapDatabase.HasData)
			{
				return;
			}

			// MobilePurchase is initialised with the Google listener before any purchase can
			// start.
			MobilePurchase.Initialize(new GooglePlayIabHandler());

			IapDatabase.SetData(objs);
			ProcessUI.CloseUI();

			// HasInstance is used instead of Instance so a reply arriving with the popup closed
			// does not create it.
			if (HasInstance)
			{
				Instance.InitUI();
				Instance.m_IapSelector.ShowPaymentOptions();
			}
		}

		/// <summary>
		/// 購買代幣或金幣
		/// </summary>
		/// <param name="iapData"></param>
		public static void BuyGoldOrCoin(IapDatabase.IapData iapData)
		{
			ProcessUI.OpenUI(Localization2.GetLang("iap107"));
			
			Debug.Log($"{iapData.Data.Id}:{iapData.Data.PaymentSchemeId}:{iapData.Data.ProductId}");
			
			// Offers in these three scheme ids send "2.0" as a second argument. For example,
			// PaymentId 3 in scheme 99 sends begin_bill ["3","2.0"], and in scheme 7 it sends
			// begin_bill ["3"].
			switch (iapData.Data.PaymentSchemeId)
			{
				case 89:
				case 99:
				case 104:
					NetworkManager.Instance.WriteSocket($"begin_bill [\"{iapData.PaymentId}\",\"2.0\"]");
					break;
				default:
					NetworkManager.Instance.WriteSocket($"begin_bill [\"{iapData.PaymentId}\"]");
					break;
			}
		}

		/// <summary>
		/// 分析Android Google Iab結果
		/// </summary>
		/// <param name="list"></param>
		public static void AnalyzeGoogleIabResult(List<object> list)
		{
			//結果為資料呈現list
			for (int i = 0; i < list.Count; i++)
			{
				List<object> value;
				// Entries that are not lists are skipped; for each list entry, its first string is
				// the product id to consume.
				if ((value = list.GetListValue(i, (List<object>) null)) != null)
				{
					MobilePurchase.ConsumeProductByProductID(value.GetStringValue(0));
				}
			}
		}

		/// <summary>
		/// 分析Android金流中心請求 - 反轉MobilePurchase.putARS
		/// </summary>
		/// <param name="objs"></param>
		public static void AnalyticBillDoneForAndroid(object[] objs)
		{
			ProcessUI.CloseUI();
			List<object> list = new List<object>(objs);

			// The first element selects the purchase route, and the meaning of the remaining
			// elements depends on it.
			int type = list.GetIntValue(0);
			switch (type)
			{
				case 54: // Google Play
					string googleKey = list.GetStringValue(1);
					string googleId = list.GetStringValue(2);
					MobilePurchase.buyGooglePlayItem(googleKey, googleId);
					break;

				case 999: // web
					string webUri = list.GetStringValue(1);

					// A uri not starting with "http" gets a fixed site root prepended, so relative
					// paths become absolute.
					if (webUri.StartsWith("http") == false)
					{
						webUri = webUri.Insert(0, "http://www.ixvirex.com");
					}

					MobilePurchase.buyWebItem(webUri);
					break;

				case 89: // MEasy
					Dictionary<string, object> jso;
					// The bill details are passed on only when the second element is a dictionary;
					// otherwise nothing happens.
					if ((jso = list.GetDictionaryValue(1)) != null)
					{
						string jsonMeasy = Utility.ToJsonString(jso);
						MobilePurchase.buyMeasyItem(jsonMeasy);
					}
					break;

				default:
					break;
			}
		}

		#endregion

		#region UI Event

		private void OnIapSelectorChangedHandler(int paymentIndex)
		{
			SetIapSelected(paymentIndex);
		}

		private void SetIapSelected(int paymentIndex)
		{
			m_IapMenu.PaymentSelectedChanged(paymentIndex);
		}

		/// <summary>
		/// Proxy for the Java-side Google listener. UI work goes through
		/// UnityThreadHelper.Dispatcher because Java callbacks may arrive off Unity's main thread.
		/// </summary>
		public class GooglePlayIabHandler : AndroidJavaProxy
		{
			public GooglePlayIabHandler()
				: base("com/ixvirex/purchase/v3/GoogleIabHelper$GoogleIabListener")
			{
			}

			public void onInitialized()
			{
			}

			public void onPurchaseFinished(int result, string signeddata, string signature)
			{
				Debug.Log($"[{result}]");

				// Only result 0 sends the purchase to the server for consumption; other results
				// only log.
				if (result == 0)
				{
					UnityThreadHelper.Dispatcher.Dispatch(() => { ProcessUI.OpenUI(Localization2.GetLang("iap107")); });
					NetworkManager.Instance.WriteSocket($"iapp_bill_consume {GeneratePurchaseParam(signeddata, signature)}");
				}
			}

			public void onItemConsumed(string token)
			{
				Debug.Log("onItemConsumed");
				ShowSuccessNotify();
			}

			public void hasPendingPurchase(string data, string signature)
			{
				Debug.Log("hasPendingPurchase");
				UnityThreadHelper.Dispatcher.Dispatch(() =>
				{
					// A pending purchase is sent for consumption only after the player confirms
					// the dialog.
					OpenCheckBoxUI(string.Empty,Localization2.GetLang("iap152"), () =>
					{
						NetworkManager.Instance.WriteSocket($"iapp_bill_consume {GeneratePurchaseParam(data, signature)}");
					});
				});
			}

			private static string GeneratePurchaseParam(string data, string signature)
			{
				StringBuilder builder = new StringBuilder(data);
				// Only double quotes in the data are escaped, since the data is embedded in a
				// quoted string. For example, {"a":1} with signature s becomes
				// [["{\"a\":1}"],["s"]].
				builder.Replace("\"", "\\\"");

				return $"[[\"{builder}\"],[\"{signature}\"]]";
			}
		}

		#endregion
		#region uGUI Function

		private static void OpenCheckBoxUI(string title, string message, Action callback = null)
		{
			CheckBoxUI.OpenUI(title, message, okCallback:callback, align:TextAnchor.MiddleCenter);
		}

		public static void ShowSuccessNotify()
		{
			// Success handling runs on the main thread, whichever thread reports it.
			UnityThreadHelper.Dispatcher.Dispatch(HandlePurchaseSuccessfully);
		}

		public static void ShowFailNotify(string errMsg = "")
		{
			// The message travels to HandlePurchaseFailed in the task's UserData.
			Task task = Task.Create(HandlePurchaseFailed);
			task.UserData = errMsg;
			UnityThreadHelper.Dispatcher.Dispatch(task);
		}

		private static void HandlePurchaseSuccessfully()
		{
			ProcessUI.CloseUI();
			//關閉視窗後多更新貨幣資訊，修正購買後回到地圖時貨幣未更新情況
			NetworkManager.Instance.WriteSocket("current_money");
			// The first-store reward panel takes priority over the newbie gift panel; only when
			// neither is open does the generic success box show and coupon info clear.
			if (FirstStoreRewardUI.IsShow)
			{
				FirstStoreRewardUI.OnBuyComplete();
				U_RewardUI.Open(null, Localization2.GetLang("iap153"));
				BattlePrepare.ResetSocketUpdateFlag();
				if(MonoSingleton<Lobby2>.Instance != null)
					MonoSingleton<Lobby2>.Instance.ResetSocketUpdateFlag();
			}
			else if (NewbiePettyGiftUI.isOpen)
			{
				NewbiePettyGiftUI.OnBuyComplete();
				U_RewardUI.Open(null, Localization2.GetLang("iap153"));
				BattlePrepare.ResetSocketUpdateFlag();
			}
			else
			{
				OpenCheckBoxUI(string.Empty, Localization2.GetLang("iap108"));
				HideCouponInfo();
			}
		}

		private static void HideCouponInfo()
		{
			CouponUGUI.ClearCouponInfo();
			// Uses mInstance rather than Instance so clearing coupons never loads the prefab.
			if (mInstance != null)
			{
				mInstance.SetCouponCountdown(false);
			}
		}

		private static void HandlePurchaseFailed(UnityThreading.Task task)
		{
			string errMsg = task.UserData as string;
			// An empty error message falls back to a localised default, and gift panels use a
			// different key from the normal shop.
			string defaultMsg = FirstStoreRewardUI.IsShow || NewbiePettyGiftUI.isOpen ? "inf008" : "iap109";
			string message = string.IsNullOrEmpty(errMsg) ? Localization2.GetLang(defaultMsg) : errMsg;

			OpenCheckBoxUI(string.Empty, message);

			if(NewbiePettyGiftUI.isOpen)
				NewbiePettyGiftUI.OnBuyFailed();
		}

		#endregion
		#region Extend

		private static List<IapElement> GetIosList()
		{
			return IosDataList;
		}

		#endregion

		public static List<IapElement> IosDataList = new List<IapElement>();

		public static void SetIosDataList(List<IapElement> list)
		{
			IosDataList = list;
		}

		#endregion

		#region Countdown

		private void SetCountdown(bool visible)
		{
			SetExpCountdown(visible);
			SetMagentCountdown(visible);
			SetCouponCountdown(visible);
		}
		private void SetExpCountdown(bool visible)
		{
			// The VIP expiry is converted to local time and compared with DateTime.Now. A
			// countdown is shown only when the popup is visible and the expiry is in the future,
			// and it hides itself when it ends.
			DateTime vipTime = (Client.Instance.SessionInfo.VipExpire).GetDateTime().ToLocalTime();

			if (visible && vipTime > DateTime.Now) m_ExpUI.Countdown(vipTime, () =>
			{
				m_ExpUI.Hide();
			});
			else
			{
				m_ExpUI.Hide();
			}
		}
		private void SetMagentCountdown(bool visible)
		{
			m_MagnetUI.Hide();
		}
		private void SetCouponCountdown(bool visible)
		{
			m_IapCouponTip.SetVisible(visible);
		}

		#endregion
	}
}
