/*
 * Drives the recruit menu panel opened through UIPanelManager. Each recruit button records its
 * type and opens a confirm dialog whose callback sends driver_lottery with that button's code
 * while a progress UI waits. Lottery and space-purchase replies are handled only between OpenPopUI
 * and ClosePopUI, which add and remove the Client listeners, while the activity-image reply is
 * handled for the panel's whole lifetime. A successful draw hides the lobby and hands the drivers
 * to RecruitFlowMgrUGUI, which later calls CloseRecruitStage to tear the stage down and restore
 * the lobby. When driver storage is full, the player is offered either buying more space or
 * opening the driver list.
 */
using System;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class RecruitMenuUGUI : MonoBehaviour, IPopPanel
	{
		/// <summary>
		/// Currency value in the lottery reply that marks a gold draw and triggers transaction
		/// tracking.
		/// </summary>
		private const int CURRENCY_GOLD = 3;
		/// <summary>
		/// A drawn driver with at least this Rating counts as a lucky result.
		/// </summary>
		private const int LUCKY_STAR_LV = 5;
		/// <summary>
		/// Used both as the recruit points needed per single recruit and as the cash price of one
		/// storage expansion.
		/// </summary>
		private const int EXTEND_DRIVER_COLD = 10;
		private const string DRIVER_FULL_CODE = "10062";
		/// <summary>
		/// Compared with errMsg in OnDriverLottery to decide whether to open the store, and also
		/// used as a localization key by ExtendSpace.
		/// </summary>
		private const string MONEY_NOT_ENOUGH = "10023";
		/// <summary>
		/// Lottery codes sent by SendLotteryCommand, one per button.
		/// </summary>
		private const int CODE_ELITE_X_10 = 5;
		private const int CODE_ELITE_X_1 = 3;
		private const int CODE_RECRUIT_X_1 = 4;
		private const int CODE_NORMAL_X_10 = 2;
		private const int CODE_NORMAL_X_1 = 1;

		private static string PREFAB_PATH = "Prefab/RecruitUI/RecruitMenuUGUI";
		private static RecruitMenuUGUI mInstance;

		[SerializeField]
		private Canvas m_UICanvas;
		[SerializeField]
		private GraphicRaycaster m_GraphicRaycaster;
		[SerializeField]
		private RawImage m_EliteRawImage;
		[SerializeField]
		private RawImage m_NormalRawImage;
		[SerializeField]
		private Image m_RecruitCostBar;
		[SerializeField]
		private Text m_RecruitCostLabel;
		[SerializeField]
		private Button m_EliteBtn_x10;
		[SerializeField]
		private Button m_EliteBtn_x1;
		[SerializeField]
		private Button m_RecruitBtn_x1;
		[SerializeField]
		private Button m_NormalBtn_x10;
		[SerializeField]
		private Button m_NormalBtn_x1;
		[SerializeField]
		private RectTransform m_ElitePanelRTS;
		[SerializeField]
		private RectTransform m_NormalPanelRTS;
		[SerializeField]
		private DragPanel m_DragPanel;

		private bool mIsLuckyUsed;
		private RecruitCheckDialogUGUI.RecruitType mRecruitSel;

		/// <summary>
		/// Adds the prefab under the lobby UI root when no instance is stored. mInstance is set
		/// only by Awake and cleared in OnDestroy.
		/// </summary>
		public static RecruitMenuUGUI Instance
		{
			get
			{
				if (mInstance == null)
				{
					InstanceUI();
				}
				return mInstance;
			}
			private set
			{
				mInstance = value;
			}
		}

		private int RecruitCost
		{
			get { return Client.Instance.SessionInfo.Recruitment; }
		}

		/// <summary>
		/// Integer division already floors the result: 25 points give 2 recruits, and 9 give 0,
		/// which makes HasRecruitNum false.
		/// </summary>
		private int RecruitNum
		{
			get { return Mathf.FloorToInt(RecruitCost / EXTEND_DRIVER_COLD); }
		}

		private bool HasRecruitNum
		{
			get { return RecruitNum > 0; }
		}

		/// <summary>
		/// Depends on mRecruitSel, the type last chosen through OpenRecruitCheckUI.
		/// </summary>
		public bool IsElite
		{
			get { return EnumExtensions.HasFlag(RecruitCheckDialogUGUI.RecruitType.Elite, mRecruitSel); }
		}

		public UIEnum.UI UID
		{
			get { return UIEnum.UI.RECRUIT_MENU; }
		}

		private static void InstanceUI()
		{
			GameObject prefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
			if (prefab == null)
			{
				return;
			}
			uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UIRoot, prefab);
		}

		public static void OpenAfterRemoveAll(params object[] args)
		{
			UIPanelManager.OpenAfterRemoveAll(Instance, args);
		}

		/// <summary>
		/// Opens the preview of the drivers a lottery can give and asks the server for them with
		/// lottery_content ["code"]; the list arrives through Client.OnLotteryContent.
		/// </summary>
		public static void RequestLotteryContent(int lotteryCode, RecruitMenuItem.RecruitMenuItemType type)
		{
			DriverPreviewUI.OpenUI(type);
			NetworkManager.Instance.WriteSocket(string.Format("lottery_content [\"{0}\"]", lotteryCode));
		}

		private void OpenCanvas(bool enable)
		{
			m_UICanvas.enabled = enable;
		}

		/// <summary>
		/// When given, args[0] must be an int page index for the drag panel, and the recruit top
		/// bar shows only on page 0. Listeners are added here so lottery replies reach this panel
		/// only while it is open.
		/// </summary>
		public void OpenPopUI(bool isPush, params object[] args)
		{
			RegisterEventListen();
			if (args.Length > 0)
			{
				m_DragPanel.SetIndex((int)args[0]);
			}
			ShowTopInfo(m_DragPanel.Index == 0);
			OpenCanvas(true);
			TeachManager.StepEndGoNext(602);
		}

		/// <summary>
		/// Undoes OpenPopUI: removes the listeners, clears the top bar and hides the canvas.
		/// </summary>
		public void ClosePopUI()
		{
			RemoveEventListen();
			ShowTopInfo(false);
			OpenCanvas(false);
		}

		private void RegisterEventListen()
		{
			Client.Instance.OnDriverLottery += OnDriverLottery;
			Client.Instance.OnBuyDriverSpace += OnBuyDriverSpace;
		}

		private void RemoveEventListen()
		{
			Client.Instance.OnDriverLottery -= OnDriverLottery;
			Client.Instance.OnBuyDriverSpace -= OnBuyDriverSpace;
		}

		/// <summary>
		/// The activity-image request goes out once per instance. Its listener stays for the
		/// instance's lifetime, unlike the lottery listeners.
		/// </summary>
		private void Awake()
		{
			Instance = this;
			m_DragPanel.OnIndexChanged += OnIndexChanged;
			m_EliteBtn_x10.onClick.AddListener(OnElite_x10);
			m_EliteBtn_x1.onClick.AddListener(OnElite_x1);
			m_RecruitBtn_x1.onClick.AddListener(OnRecruit_x1);
			m_NormalBtn_x10.onClick.AddListener(OnNormal_x10);
			m_NormalBtn_x1.onClick.AddListener(OnNormal_x1);
			Client.Instance.OnLotteryActivityOpen += OnLotteryActivityOpen;
			RequestActivityImage();
		}

		/// <summary>
		/// RemoveEventListen runs here too, because the panel can be destroyed while it is still
		/// open.
		/// </summary>
		private void OnDestroy()
		{
			Instance = null;
			Client.Instance.OnLotteryActivityOpen -= OnLotteryActivityOpen;
			RemoveEventListen();
			m_DragPanel.OnIndexChanged -= OnIndexChanged;
			m_EliteBtn_x10.onClick.RemoveListener(OnElite_x10);
			m_EliteBtn_x1.onClick.RemoveListener(OnElite_x1);
			m_RecruitBtn_x1.onClick.RemoveListener(OnRecruit_x1);
			m_NormalBtn_x10.onClick.RemoveListener(OnNormal_x10);
			m_NormalBtn_x1.onClick.RemoveListener(OnNormal_x1);
		}

		private void RequestActivityImage()
		{
			NetworkManager.Instance.WriteSocket("lottery_activity_open");
		}

		/// <summary>
		/// On success, objs[0] and objs[1] hold string arrays whose first entries are the elite and
		/// normal image URLs; an empty URL leaves that image unchanged. On failure the message goes
		/// through CommonTools.GetErrorLang and is shown as a socket error.
		/// </summary>
		private void OnLotteryActivityOpen(int success, object[] objs, string errMsg)
		{
			if (success == 1)
			{
				string[] eliteUrls = objs[0] as string[];
				string eliteUrl = Utility.ConvertToString(eliteUrls[0], null);
				string[] normalUrls = objs[1] as string[];
				string normalUrl = Utility.ConvertToString(normalUrls[0], null);

				if (!string.IsNullOrEmpty(eliteUrl))
				{
					uGUITools.UGUILoadTextureUseURL(m_EliteRawImage, eliteUrl, m_EliteRawImage.GetComponent<AspectRatioFitter>());
				}
				if (!string.IsNullOrEmpty(normalUrl))
				{
					uGUITools.UGUILoadTextureUseURL(m_NormalRawImage, normalUrl, m_NormalRawImage.GetComponent<AspectRatioFitter>());
				}
			}
			else
			{
				LobbyAlert.AddSocketError(CommonTools.GetErrorLang(errMsg, "10054"));
			}
		}

		private void OnIndexChanged(int index)
		{
			ShowTopInfo(index == 0);
		}

		/// <summary>
		/// Calls ShowTopInfo only when the type changes, so repeated calls with the same state do
		/// nothing.
		/// </summary>
		private void ShowTopInfo(bool show)
		{
			TopInfoManager topInfo = MonoSingleton<Lobby>.Instance.Info.TopInfo;
			TopInfoManager.TopInfoType infoType = show ? TopInfoManager.TopInfoType.Recruit : TopInfoManager.TopInfoType.None;
			if (topInfo.InfoType != infoType)
			{
				topInfo.ShowTopInfo(infoType);
			}
		}

		private void OnElite_x10()
		{
			OpenRecruitCheckUI(RecruitCheckDialogUGUI.RecruitType.Elite_x10, () => SendLotteryCommand(CODE_ELITE_X_10));
		}

		private void OnElite_x1()
		{
			OpenRecruitCheckUI(RecruitCheckDialogUGUI.RecruitType.Elite_x1, () => SendLotteryCommand(CODE_ELITE_X_1));
		}

		/// <summary>
		/// Only this button checks recruit points before the dialog opens; the other buttons open
		/// it unconditionally. The tutorial step is ended either way.
		/// </summary>
		private void OnRecruit_x1()
		{
			if (HasRecruitNum)
			{
				OpenRecruitCheckUI(RecruitCheckDialogUGUI.RecruitType.Recruit_x1, () => SendLotteryCommand(CODE_RECRUIT_X_1));
			}
			else
			{
				ShowRecruitNotEnoughMsg();
			}
			TeachManager.StepEndGoNext(603);
		}

		private void OnNormal_x10()
		{
			OpenRecruitCheckUI(RecruitCheckDialogUGUI.RecruitType.Normal_x10, () => SendLotteryCommand(CODE_NORMAL_X_10));
		}

		private void OnNormal_x1()
		{
			OpenRecruitCheckUI(RecruitCheckDialogUGUI.RecruitType.Normal_x1, () => SendLotteryCommand(CODE_NORMAL_X_1));
		}

		/// <summary>
		/// Stores the chosen type before the dialog opens, so IsElite already reflects it while the
		/// dialog is shown.
		/// </summary>
		private void OpenRecruitCheckUI(RecruitCheckDialogUGUI.RecruitType recruitType, UnityAction callback)
		{
			SoundMgr.ClickSound();
			mRecruitSel = recruitType;
			RecruitCheckDialogUGUI.Open(recruitType, callback);
		}

		/// <summary>
		/// The progress UI opened here is closed by OnDriverLottery when the reply arrives.
		/// </summary>
		private void SendLotteryCommand(int code)
		{
			TeachManager.StepEndGoNext(604);
			ProcessUI.OpenUI(Localization2.GetLang("drv054"));
			NetworkManager.Instance.WriteSocket(string.Format("driver_lottery [\"{0}\"]", code));
		}

		/// <summary>
		/// A returnCode of 0 is an error and opens the store when errMsg is the money error. A code
		/// of 1 is success, 2 means storage is full, and anything else shows a generic message. For
		/// a gold draw the tracked amount is 99 per driver, so ten drivers record 990.
		/// </summary>
		private void OnDriverLottery(int returnCode, DriverData[] drivers, int currency, string errMsg)
		{
			ProcessUI.CloseUI();
			switch (returnCode)
			{
				case 0:
					ShowFadeMsg(CommonTools.GetErrorLang(errMsg, "10054"));
					if (errMsg == MONEY_NOT_ENOUGH)
					{
						OpenIap();
					}
					break;
				case 1:
					if (currency == CURRENCY_GOLD)
					{
						string transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[菁英駕駛員]", Utility.GetUnixTime(DateTime.UtcNow));
						GoogleTracker.TransactionAction(transactionId, "轉蛋機", Convert.ToDouble(99) * drivers.Length, "Gold", 0d, 0d);
						GoogleTracker.TransactionItem(transactionId, "[菁英駕駛員]", "轉蛋機抽菁英駕駛員", "駕駛員", Convert.ToDouble(99), drivers.Length, "Gold");
					}
					OpenRecruitStage(drivers);
					break;
				case 2:
					ShowFadeMsg(CommonTools.GetErrorLang(errMsg, "10054"));
					WarnSpaceFull();
					break;
				default:
					ShowFadeMsg(Localization2.GetLang("10054"));
					break;
			}
		}

		private void ShowRecruitNotEnoughMsg()
		{
			CheckBoxUI.OpenUI(string.Empty, Localization2.GetLang("inf144"), null, Localization2.GetLang("btn001"), TextAnchor.MiddleCenter);
		}

		/// <summary>
		/// Offers ExtendSpace and MarshalDriver as the dialog's two actions.
		/// </summary>
		private void WarnSpaceFull()
		{
			SoundMgr.ClickSound();
			Localization2 localization = Localization2.instance;
			CheckBoxUI.OpenUI(localization.Get(DRIVER_FULL_CODE), localization.Get("drv014"), ExtendSpace, MarshalDriver, localization.Get("drv015"), localization.Get("drv055"), TextAnchor.MiddleCenter);
		}

		/// <summary>
		/// Checks cash locally before asking the server: with 9 cash the store opens instead, and
		/// with 10 or more the request is sent. The progress UI is closed by OnBuyDriverSpace.
		/// </summary>
		private void ExtendSpace()
		{
			SessionInfo sessionInfo = Client.Instance.SessionInfo;
			if (sessionInfo.Cash < EXTEND_DRIVER_COLD)
			{
				ShowFadeMsg(Localization2.GetLang(MONEY_NOT_ENOUGH));
				OpenIap();
			}
			else
			{
				ProcessUI.OpenUI(Localization2.GetLang("iap107"));
				NetworkManager.Instance.WriteSocket("buy_driver_space");
			}
		}

		/// <summary>
		/// Tracks the purchase only on success, but closes the progress UI on every reply.
		/// </summary>
		private void OnBuyDriverSpace(int returnCode, int driverSpace, string errMsg)
		{
			if (returnCode == 1)
			{
				string transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[駕駛員倉庫]", Utility.GetUnixTime(DateTime.UtcNow));
				GoogleTracker.TransactionAction(transactionId, "轉蛋機", Convert.ToDouble(EXTEND_DRIVER_COLD), "Gold", 0d, 0d);
				GoogleTracker.TransactionItem(transactionId, "[駕駛員倉庫]", "擴充駕駛員格子", "駕駛員倉庫", Convert.ToDouble(EXTEND_DRIVER_COLD), 1L, "Gold");
			}
			ProcessUI.CloseUI();
		}

		public static void MarshalDriver()
		{
			AchievementLink.OpenLink(AchievementLink.Link.DriverList);
		}

		private static void ShowFadeMsg(string errMsg)
		{
			LobbyAlertUI.AddMessage(errMsg);
		}

		private void OpenIap()
		{
			IapManagerUGUI.Open();
		}

		/// <summary>
		/// The lucky flag is computed before the flow starts and consumed in CloseRecruitStage.
		/// </summary>
		private void OpenRecruitStage(DriverData[] drivers)
		{
			ShowLobbyUI(false);
			CheckLuckyUsed(drivers);
			RecruitFlowMgrUGUI.Open(drivers);
		}

		/// <summary>
		/// Called by RecruitFlowMgrUGUI from its end step and after the single-driver view. Tears
		/// down the flow, the results and the stage, requests fresh lucky info, and brings the
		/// lobby back.
		/// </summary>
		public void CloseRecruitStage()
		{
			RecruitFlowMgrUGUI.Close();
			RecruitResultUGUI.Close();
			RecruitStageMgrUGUI.Remove();
			RecruitInfo.RequestRecruitLuckyInfo();
			ShowLobbyUI(true);
			ShowLuckUsedMessage();
		}

		private void CheckLuckyUsed(DriverData[] drivers)
		{
			mIsLuckyUsed = GetLuckyUsed(drivers);
		}

		/// <summary>
		/// Returns true as soon as any driver reaches LUCKY_STAR_LV: ratings 3 and 5 give true, and
		/// ratings 3 and 4 give false. An empty array gives false.
		/// </summary>
		private static bool GetLuckyUsed(DriverData[] drivers)
		{
			for (int i = 0; i < drivers.Length; i++)
			{
				if (drivers[i].Rating >= LUCKY_STAR_LV)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears the flag before showing the dialog, so the message appears once per draw.
		/// </summary>
		private void ShowLuckUsedMessage()
		{
			if (!mIsLuckyUsed)
			{
				return;
			}
			mIsLuckyUsed = false;
			string message = Localization2.GetLang("drv080");
			string buttonText = Localization2.GetLang("btn001");
			CheckBoxUI.OpenUI(string.Empty, message, null, buttonText, TextAnchor.MiddleCenter);
		}

		private static void ShowLobbyUI(bool visible)
		{
			MonoSingleton<Lobby>.Instance.LobbyCanvas(visible);
		}
	}
}
