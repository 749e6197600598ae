/*
 * Drives the tank upgrade panel for one tank's four components: gun, turret, hull and tracks.
 * Initial creates the singleton panel if needed and calls Open, which stores the tank and the
 * selected component and then calls Refresh to choose the buttons, costs and in-progress countdown
 * to show. Button clicks send do_strengthen or finish_strengthen_by_cash over the socket, and the
 * replies arrive as Client events whose handlers call Refresh and UpdateComponentLevel again. Most
 * handlers do nothing unless RootCanvasGroup.alpha is 1, which OpenPopUI sets and ClosePopUI
 * clears. Sprite names that Refresh puts on the buttons also act as state that the click handlers
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DigitalRuby.Tween;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class Upgrade : MonoSingleton<Upgrade>, IPopPanel
	{
		private const string PREFAB = "Prefab/Lobby3/Upgrade";
		private const string COMPONENT_BTN_DEFAULT = "btn1";
		private const string COMPONENT_BTN_SELECTED = "btn2";

		/// <summary>
		/// Levels are stored from zero. A stored 9 is shown as Lv.10, and 10 is the cap, shown as
		/// MAX, for which no cost is looked up.
		/// </summary>
		private const int MAX_LEVEL = 10;

		public const string UPGRADING = "inf057";

		public Button UpgradeByCoinBtn;
		public Text UpgradeCostCoinLabel;
		public Button UpgradeByCashBtn;
		public Text UpgradeCostCashLabel;

		public GameObject UpgradingPanel;
		public Text UpgradingToLevel;
		public CountdownText UpgradingCountdown;
		public Button UpgradingFinishBtn;
		public Text UpgradingFinishCostLabel;

		public CanvasGroup RootCanvasGroup;

		public Button GunBtn;
		public Text GunLevel;
		public CanvasGroup GunCanUpgradeHint;

		public Button TurretBtn;
		public Text TurretLevel;
		public CanvasGroup TurretCanUpgradeHint;

		public Button HullBtn;
		public Text HullLevel;
		public CanvasGroup HullCanUpgradeHint;

		public Button TracksBtn;
		public Text TracksLevel;
		public CanvasGroup TracksCanUpgradeHint;

		public List<TweenRectTransformAnchoredPosition> Tweens;

		public static void Initial(RectTransform parent, ClientTankInfo tankInfo, TankComponent defaultComponent)
		{
			// The prefab is instantiated only while no instance exists. The next lines read
			// Instance right away, so the instantiated prefab has to register itself as the
			// singleton.
			if (MonoSingleton<Upgrade>.Instance == null)
			{
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
			}

			MonoSingleton<Upgrade>.Instance.transform.SetAsLastSibling();
			// Tank info is placed using the sibling index this panel has after it has been moved
			// last.
			TankInfoUI.Initial(parent, MonoSingleton<Upgrade>.Instance.transform.GetSiblingIndex());
			MonoSingleton<Upgrade>.Instance.Open(tankInfo, defaultComponent);
		}

		protected override void Awake()
		{
			base.Awake();

			// The hints stay hidden until UpdateComponentLevel computes them for a tank.
			GunCanUpgradeHint.alpha = 0f;
			TurretCanUpgradeHint.alpha = 0f;
			HullCanUpgradeHint.alpha = 0f;
			TracksCanUpgradeHint.alpha = 0f;
		}

		private void Start()
		{
			// Each component button gets the shared select logic from TankComponentClick, plus its
			// own log call and camera move, which run first.
			GunBtn.onClick.AddListener(TankComponentClick(TankComponent.Gun, () => {
				UIPushNumber.Log("B5");
				CameraMgr.LookAtGun();

			}));
			TurretBtn.onClick.AddListener(TankComponentClick(TankComponent.Turret, () => {
				UIPushNumber.Log("B6");
				CameraMgr.LookAtTurret();
			}));
			HullBtn.onClick.AddListener(TankComponentClick(TankComponent.Hull, () => {
				UIPushNumber.Log("B7");
				CameraMgr.LookAtHull();
			}));
			TracksBtn.onClick.AddListener(TankComponentClick(TankComponent.Track, () => {
				UIPushNumber.Log("B8");
				CameraMgr.LookAtTracks();
			}));

			UpgradeByCoinBtn.onClick.AddListener(UpgradeClick(UpgradeByCoinBtn, emMoneyType.TankCoin));
			UpgradeByCashBtn.onClick.AddListener(UpgradeClick(UpgradeByCashBtn, emMoneyType.Gold));
			UpgradingFinishBtn.onClick.AddListener(UpgradingFinishBtn_Click);

			// Every handler added here is removed in OnDestroy. UpdateUpgradeHint is added to two
			// events, so both removals are needed.
			Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
			Client.Instance.OnCountStrengthenCashSoon += Instance_OnCountStrengthenCashSoon;
			Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
			Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
			Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
			Client.Instance.OnNextStrengthenPrompt += UpdateUpgradeHint;
			Client.Instance.OnUpdateMoney += UpdateUpgradeHint;

			// Seeds the cash baseline that Instance_OnUpdateMoney subtracts from.
			PrevMoney = Client.Instance.SessionInfo.Cash;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
			Client.Instance.OnCountStrengthenCashSoon -= Instance_OnCountStrengthenCashSoon;
			Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
			Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
			Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
			Client.Instance.OnNextStrengthenPrompt -= UpdateUpgradeHint;
			Client.Instance.OnUpdateMoney -= UpdateUpgradeHint;
		}

		private UnityEngine.Events.UnityAction TankComponentClick(TankComponent component, Action action)
		{
			return () =>
			{
				SoundMgr.ClickSound();
				action();
				// Refresh receives the clicked component as an argument, so it is correct even
				// though mComponent is updated only afterwards. Later upgrade clicks and event
				// handlers read mComponent.
				SetButtonBackground(component);
				TankInfoUI.Instance.ShowUpgradeComponent(component);
				Refresh(component);

				mComponent = component;
			};
		}

		private UnityEngine.Events.UnityAction UpgradeClick(Button button, emMoneyType moneyType)
		{
			return () =>
			{
				SoundMgr.ClickSound();
				// The sprite chosen by Refresh encodes state: the disabled sprite means an upgrade
				// is already running, and the warning sprite means there is not enough money.
				if (button.image.sprite.name == "Common-btn_disabled.png")
				{
					FinishUpgradeDialog.AskTankComponent();
					return;
				}

				if (button.image.sprite.name == "Common-btn_warning.png")
				{
					LobbyAlertUI.NoMoneyMessage();
					return;
				}

				// Snapshots cash before the request so Instance_OnUpdateMoney can derive how much
				// was spent. For example, 500 before and 470 after gives 30.
				PrevMoney = Client.Instance.SessionInfo.Cash;
				// Sends the tank id, component and money type, the last two as integers, as
				// strings in a bracketed array.
				NetworkManager.Instance.WriteSocket(string.Format("do_strengthen [\"{0}\",\"{1}\",\"{2}\"]", mTankInfo.Id, (int)mComponent, (int)moneyType));
			};
		}

		private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg)
		{
			// Events are ignored while the panel is closed.
			if (RootCanvasGroup.alpha != 1) return;

			if (tankOrSubWeaponId == mTankInfo.Id && success)
			{
				LobbyAlertUI.AddMessage(dfGuiTools.GetLang(UPGRADING));
				UpgradeHelper.LogTankUpgrade();
				Refresh(mComponent);
				UpdateComponentLevel();
				// Money type 1 reports a transaction to the tracker, with UpdateNeedGold from the
				// last money update as the amount.
				if (moneyType == 1)
				{
					string transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[強化坦克]" + tankOrSubWeaponId + "_" + tankComponent.ToString(), Utility.GetUnixTime(DateTime.UtcNow).ToString());
					GoogleTracker.TransactionAction(transactionId, "車庫", Convert.ToDouble(UpdateNeedGold), "Gold");
					GoogleTracker.TransactionItem(transactionId, "[強化坦克]坦克編號_" + tankOrSubWeaponId + " 零件部位" + tankComponent.ToString(), "SKU", "強化坦克", Convert.ToDouble(UpdateNeedGold), 1, "Gold");
				}
			}
		}

		private void Instance_OnCountStrengthenCashSoon(bool success, int gold, string errMsg, string itemId)
		{
			if (RootCanvasGroup.alpha != 1) return;

			// This is the reply to the count_strengthen_cash_soon request sent by Refresh. The
			// sprite chosen here is what UpgradingFinishBtn_Click checks before sending.
			if (itemId == mTankInfo.Id && success)
			{
				UGUISpriteTool.ChangerSprite(UpgradingFinishBtn.image, Client.Instance.SessionInfo.Cash >= gold ? "Common-btn_use.png" : "Common-btn_warning.png");
				UpgradingFinishCostLabel.text = gold.ToString();
				Utility.SetActive(UpgradingFinishBtn, true);
			}
		}

		private void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
		{
			// A normal completion reuses the cash path as a success with no error and zero cost.
			Instance_OnFinishStrengthenByCash(true, tankOrSubId, part, level, null, 0);
		}

		private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost)
		{
			// Only component values 1 to 4 are handled here.
			if (tankComponent < 1 || tankComponent > 4) return;
			if (RootCanvasGroup.alpha != 1) return;

			if (success)
			{
				// Skips the completion dialog if one is already open.
				if (!FinishUpgradeDialog.isOpen) FinishUpgradeDialog.TankUpgradeComplete(tankOrSubId, tankComponent, level);

				string transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[加速強化坦克]" + tankOrSubId + "_" + tankComponent.ToString(), Utility.GetUnixTime(DateTime.UtcNow).ToString());
				GoogleTracker.TransactionAction(transactionId, "車庫", cost, "Gold");
				GoogleTracker.TransactionItem(transactionId, "[加速強化坦克]坦克編號_" + tankOrSubId + " 零件部位" + tankComponent.ToString(), "SKU", "加速強化坦克", cost, 1, "Gold");

				TankInfoUI.Instance.ShowUpgradeComponent(mComponent);
				Refresh(mComponent);
				UpdateComponentLevel();
			}
		}

		private void Instance_OnUpdateMoney()
		{
			if (RootCanvasGroup.alpha == 1)
			{
				Refresh(mComponent);
			}

			// Updated even while the panel is hidden, so the spend amount always follows the
			// latest PrevMoney snapshot.
			UpdateNeedGold = PrevMoney - Client.Instance.SessionInfo.Cash;
		}

		private void UpdateUpgradeHint()
		{
			// Ignores money or prompt events that arrive before Open has set a tank.
			if (mTankInfo != null) UpdateComponentLevel();
		}

		private void UpgradingFinishBtn_Click()
		{
			SoundMgr.ClickSound();
			// Only the use sprite sends the request. The warning sprite shows the no-money
			// message, and any other sprite does nothing.
			if (UpgradingFinishBtn.image.sprite.name == "Common-btn_use.png")
			{
				PrevMoney = Client.Instance.SessionInfo.Cash;
				NetworkManager.Instance.WriteSocket(string.Format("finish_strengthen_by_cash [\"{0}\",\"{1}\"]", mTankInfo.Id, (int)mComponent));
			}
			else if (UpgradingFinishBtn.image.sprite.name == "Common-btn_warning.png")
			{
				LobbyAlertUI.NoMoneyMessage();
			}
		}

		/// <summary>
		/// Decides the button layout for one component. With no upgrade in progress, the coin
		/// button shows the coin cost. If coins fall short, it switches to the warning sprite, and
		/// the cash button appears only if cash covers ceil(cost / StrengthenRate). With an upgrade
		/// in progress, the upgrading panel and countdown show only for the component being
		/// upgraded, and other components below the cap get a disabled coin button.
		/// </summary>
		private void Refresh(TankComponent tankComponent)
		{
			// A zero component means none is selected, and without a tank nothing can be computed.
			if (mTankInfo == null || tankComponent == 0) return;

			mComponentLevel = mTankInfo.GetComponentLevel(tankComponent);
			// At the cap, the cost lookup is skipped and mCost keeps its previous value, which
			// this call then does not use.
			bool useRegularUpgradeButtons = mComponentLevel < MAX_LEVEL && GameDataDownloader.TryGetGrowCost(mTankInfo.GrowCost, mComponentLevel, out mCost);
			
			if (useRegularUpgradeButtons)
			{
				UpgradeCostCoinLabel.text = mCost.ToString();
			}

			var info = Client.Instance.SessionInfo.TankStrengthInfo;
			if (info == null)
			{
				if (useRegularUpgradeButtons)
				{
					Utility.SetActive(UpgradeByCoinBtn, true);
					var session = Client.Instance.SessionInfo;
					if (mCost <= session.GMoney)
					{
						UGUISpriteTool.ChangerSprite(UpgradeByCoinBtn.image, "Common-btn_default.png");
						Utility.SetActive(UpgradeByCashBtn, false);
					}
					else
					{
						UGUISpriteTool.ChangerSprite(UpgradeByCoinBtn.image, "Common-btn_warning.png");
						// For example, a cost of 1000 coins at a rate of 30 gives 1000 / 30 =
						// 33.3, which rounds up to 34 cash.
						int costCash = Mathf.CeilToInt((float)mCost / session.StrengthenRate);
						Utility.SetActive(UpgradeByCashBtn, costCash <= session.Cash);
						UpgradeCostCashLabel.text = costCash.ToString();
					}
				}
				else
				{
					Utility.SetActive(UpgradeByCoinBtn, false);
					Utility.SetActive(UpgradeByCashBtn, false);
				}

				UpgradingPanel.SetActive(false);
				Utility.SetActive(UpgradingCountdown, false);
			}
			else
			{
				// Only the tank and component that match the running upgrade get the upgrading
				// panel.
				bool responsibleComponent = info.Id == mTankInfo.Id && info.Type == (int)tankComponent;
				Utility.SetActive(UpgradeByCoinBtn, !responsibleComponent && mComponentLevel < MAX_LEVEL);
				UGUISpriteTool.ChangerSprite(UpgradeByCoinBtn.image, "Common-btn_disabled.png");
				Utility.SetActive(UpgradeByCashBtn, false);
				UpgradingPanel.SetActive(responsibleComponent);
				// Shows the target level, one above the stored level.
				UpgradingToLevel.text = string.Format(dfGuiTools.GetLang("btn037"), info.Level + 1);

				if (responsibleComponent)
				{
					Utility.SetActive(UpgradingCountdown, true); UpgradingCountdown.Countdown(info.FinishTime);
				}
				if (responsibleComponent)
				{
					// The finish button stays hidden until the server replies with the cash price
					// in Instance_OnCountStrengthenCashSoon.
					Utility.SetActive(UpgradingFinishBtn, false);
					NetworkManager.Instance.WriteSocket("count_strengthen_cash_soon [\"" + mTankInfo.Id + "\"]");
				}
			}
		}

		/// <summary>
		/// The tank being shown, set by Open. Refresh and UpdateUpgradeHint return early while it
		/// is null.
		/// </summary>
		private ClientTankInfo mTankInfo;
		/// <summary>
		/// The selected component, used by upgrade requests and by the refreshes in the event
		/// handlers.
		/// </summary>
		private TankComponent mComponent;
		private int mComponentLevel;
		/// <summary>
		/// The coin cost, written by Refresh through TryGetGrowCost.
		/// </summary>
		private int mCost;
		/// <summary>
		/// Cash spent, computed on each money update as PrevMoney minus current cash.
		/// </summary>
		private int UpdateNeedGold;
		private int PrevMoney;

		public void Open(ClientTankInfo tankInfo, TankComponent defaultComponent)
		{
			UIPanelManager.Open(this);
			Tweens.ForEach(t =>
			{
				t.Show(false);
			});
			mTankInfo = tankInfo;
			mComponent = defaultComponent;
			UpdateComponentLevel();
			SetButtonBackground(defaultComponent);
			// Buttons and the panel start hidden, so nothing stale shows if Refresh returns early.
			Utility.SetActive(UpgradeByCoinBtn, false);
			Utility.SetActive(UpgradeByCashBtn, false);
			UpgradingPanel.SetActive(false);
			Refresh(defaultComponent);
		}

		private void UpdateComponentLevel()
		{
			// Each label reads the matching level: gun from PowerLv, turret from ReloadLv, hull
			// from ArmorLv and tracks from SpeedLv.
			GunLevel.text = GetLevelString(mTankInfo.PowerLv);
			TurretLevel.text = GetLevelString(mTankInfo.ReloadLv);
			HullLevel.text = GetLevelString(mTankInfo.ArmorLv);
			TracksLevel.text = GetLevelString(mTankInfo.SpeedLv);

			GunCanUpgradeHint.alpha = CanAndHaveCoinToUpgrade(TankComponent.Gun) ? 1 : 0;
			TurretCanUpgradeHint.alpha = CanAndHaveCoinToUpgrade(TankComponent.Turret) ? 1 : 0;
			HullCanUpgradeHint.alpha = CanAndHaveCoinToUpgrade(TankComponent.Hull) ? 1 : 0;
			TracksCanUpgradeHint.alpha = CanAndHaveCoinToUpgrade(TankComponent.Track) ? 1 : 0;
		}

		private bool CanAndHaveCoinToUpgrade(TankComponent tankComponent)
		{
			// No hint shows while any upgrade is running. Otherwise the component must be below
			// the cap, have a known cost and cost no more than GMoney.
			if (Client.Instance.SessionInfo.TankStrengthInfo != null) return false;

			int level = mTankInfo.GetComponentLevel(tankComponent);
			int cost;
			return level < MAX_LEVEL && GameDataDownloader.TryGetGrowCost(mTankInfo.GrowCost, level, out cost)
				&& !(cost > Client.Instance.SessionInfo.GMoney);
		}

		private string GetLevelString(int lv)
		{
			// For example, 0 gives Lv.1, 9 gives Lv.10 and 10 gives MAX.
			return lv < MAX_LEVEL ? "Lv." + (lv + 1) : "MAX";
		}

		private void SetButtonBackground(TankComponent selected)
		{
			UGUISpriteTool.ChangerSprite(GunBtn.image, selected == TankComponent.Gun ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT);
			UGUISpriteTool.ChangerSprite(TurretBtn.image, selected == TankComponent.Turret ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT);
			UGUISpriteTool.ChangerSprite(HullBtn.image, selected == TankComponent.Hull ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT);
			UGUISpriteTool.ChangerSprite(TracksBtn.image, selected == TankComponent.Track ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT);
		}

		#region IPopPanel
		public UIEnum.UI UID { get { return UIEnum.UI.TANK_UPGRADE; } }
		public void OpenPopUI(bool isPush, params object[] args)
		{
			// An alpha of 1 is the open flag that the event handlers test.
			RootCanvasGroup.alpha = 1;
			RootCanvasGroup.blocksRaycasts = true;
			// If the orbit camera is not ready yet, camera setup waits one frame in the coroutine.
			if(UGuiCamOrbit.Instance.IsInitialized)
			{
				CameraMgr.SetOrbitModeUGui();
			}
			else
			{
				StartCoroutine(DelayInitialCameraMgr());
			}
		}
		private IEnumerator DelayInitialCameraMgr()
		{
			yield return null;
			CameraMgr.Initialize();
			CameraMgr.SetOrbitModeUGui();
		}
		public void ClosePopUI()
		{
			RootCanvasGroup.alpha = 0;
			RootCanvasGroup.blocksRaycasts = false;
			// Alpha 0 makes most Client event handlers ignore replies until the panel is reopened.
			CameraMgr.SetNull();
		}
		#endregion
	}
}
