/*
 * Runs the buy, upgrade and finish-now buttons of one sub-weapon card. Refresh chooses which
 * buttons are visible and sets each button's BackgroundSprite. The click handlers then branch on
 * that sprite name, so the sprite string acts as the button's state and Refresh must run before
 * any click. Clicks send socket commands. The server's replies arrive as Client events, and the
 * handlers react by calling Refresh again. Most handlers ignore events while Control is hidden.
 */
using UnityEngine;
using System;

public class SubWeaponActionButton : MonoBehaviour
{
	/// <summary>
	/// Upgrade is offered only while Level is below this value. It is also sent as the second
	/// argument of the do_strengthen and finish_strengthen_by_cash commands.
	/// </summary>
	private const int MAX_LEVEL = 5;

	/// <summary>
	/// Language key whose text is formatted with the cd value returned by PassUpgradeInterval.
	/// </summary>
	private const string LV_TO_UPGRADE = "wpn005";

	/// <summary>
	/// Language key whose text is formatted with UnlockVariable when the weapon is still locked.
	/// </summary>
	private const string LV_TO_UNLOCK = "btn004";

	/// <summary>
	/// Sent as its int value in do_strengthen. Refresh compares the upgrade cost against GMoney.
	/// </summary>
	private const emMoneyType UPGRADE_MONEY_TYPE = emMoneyType.TankCoin;

	private const emMoneyType FINISH_MONEY_TYPE = emMoneyType.Gold;

	public dfControl Control;

	public dfButton BuyBtn;
	public dfLabel BuyCostLabel;
	public dfSprite BuyCostLineThrough;
	public dfLabel BuyDiscountCostLabel;
	public CountdownLabel BuyDiscountCountdown;
	public dfSprite DiscountSprite;
	public dfLabel DiscountLabel;

	public dfButton UpgradeBtn;
	public dfLabel UpgradeCostLabel;

	public dfButton FinishBtn;
	public dfLabel FinishCostLabel;

	public dfControl LockPanel;
	public dfLabel LockLevelLabel;

	private ClientSubWeapon mSubWeapon;

	private void Start()
	{
		BuyBtn.Click += BuyBtn_Click;
		UpgradeBtn.Click += UpgradeBtn_Click;
		FinishBtn.Click += FinishBtn_Click;

		Client.Instance.OnOpenLockGun2 += Instance_OnOpenLockGun2;
		Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
		Client.Instance.OnCountStrengthenCashSoon += Instance_OnCountStrengthenCashSoon;
		Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
		Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
		Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
	}

	private void OnDestroy()
	{
		Client.Instance.OnOpenLockGun2 -= Instance_OnOpenLockGun2;
		Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
		Client.Instance.OnCountStrengthenCashSoon -= Instance_OnCountStrengthenCashSoon;
		Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
		Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
		Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
	}

	/// <summary>
	/// "btn_buy" (set by Refresh when affordable) sends the purchase. "btn_warning" shows the
	/// no-money alert only if the weapon is unlocked at the player's level and still unaffordable.
	/// Any other sprite does nothing.
	/// </summary>
	private void BuyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
		if (BuyBtn.BackgroundSprite == "btn_buy")
		{
			Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("open_lock_gun2 [\"{0}\"]", mSubWeapon.Id));
		}
		else if (BuyBtn.BackgroundSprite == "btn_warning")
		{
			if (mSubWeapon.IsUnlock(Client.Instance.SessionInfo.Level, 1))
			{
				if (!mSubWeapon.Affordable(Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney))
				{
					LobbyAlert.NoMoneyMessage();
				}
			}
		}
	}

	/// <summary>
	/// "btn_default" starts the upgrade. "btn_disabled" means some upgrade is already running
	/// (Refresh sets it when Gun2StrengthInfo is non-null), so the finish dialog is asked instead.
	/// "btn_warning" has two causes: if the level interval has passed, the warning came from cost
	/// and the no-money alert is shown; otherwise the click does nothing.
	/// </summary>
	private void UpgradeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
		if (UpgradeBtn.BackgroundSprite == "btn_default")
		{
			Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("do_strengthen [\"{0}\",\"{1}\",\"{2}\"]", mSubWeapon.Id, MAX_LEVEL, (int)UPGRADE_MONEY_TYPE));
		}
		else if (UpgradeBtn.BackgroundSprite == "btn_disabled")
		{
			MonoSingleton<FinishUpgradeDialog>.Instance.AskSubWeapon();
		}
		else if (UpgradeBtn.BackgroundSprite == "btn_warning")
		{
			int cd;
			if (mSubWeapon.PassUpgradeInterval(Client.Instance.SessionInfo.Level, out cd))
			{
				LobbyAlert.NoMoneyMessage();
			}
		}
	}

	/// <summary>
	/// "btn_use" and "btn_warning" are set by Instance_OnCountStrengthenCashSoon depending on
	/// whether Cash covers the quoted gold.
	/// </summary>
	private void FinishBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
		if (FinishBtn.BackgroundSprite == "btn_use")
		{
			Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("finish_strengthen_by_cash [\"{0}\",\"{1}\"]", mSubWeapon.Id, MAX_LEVEL));
		}
		else if (FinishBtn.BackgroundSprite == "btn_warning")
		{
			LobbyAlert.NoMoneyMessage();
		}
	}

	private void Instance_OnOpenLockGun2(bool success, string subWeaponId, string errMsg)
	{
		if (!Control.IsVisible)
		{
			return;
		}
		// Every card receives this event, so only the card whose weapon was bought refreshes.
		if (subWeaponId == mSubWeapon.Id)
		{
			if (success)
			{
				Refresh(mSubWeapon);
			}
			if (success && mSubWeapon.MoneyType == emMoneyType.Gold)
			{
				// The transaction id joins account, weapon id and Unix time. For example, account
				// "a", id "40006" and time t give "a_40006_t".
				string transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_" + subWeaponId, Ixvirex.Utility.GetUnixTime(DateTime.UtcNow));
				GoogleTracker.TransactionAction(transactionId, "車庫", mSubWeapon.Price, "Gold");
				GoogleTracker.TransactionItem(transactionId, "[副武器]編號_" + subWeaponId + " " + Localization2.Localize(subWeaponId), "SKU", "副武器", mSubWeapon.Price, 1, "Gold");
			}
		}
		// The guide step advances only on the card showing weapon 40006, and only when that same
		// weapon was bought.
		if (Ixvirex.Tank.UI.V3.TeachManager.Guideing && success)
		{
			if (mSubWeapon.Id == "40006" && subWeaponId == "40006")
			{
				Ixvirex.Tank.UI.V3.TeachManager.StepEndGoNext((int)GuideStep.GarageBuySubWeapon);
			}
		}
	}

	/// <summary>
	/// A successful sub-weapon upgrade refreshes every visible card, not just the upgraded one.
	/// Other cards must switch their upgrade button to "btn_disabled" while an upgrade is running.
	/// Only the matching card shows the message and logs the upgrade.
	/// </summary>
	private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg)
	{
		if (!Control.IsVisible)
		{
			return;
		}
		if ((emTankComponent)tankComponent == emTankComponent.SubWeapon)
		{
			if (success)
			{
				if (tankOrSubWeaponId == mSubWeapon.Id)
				{
					LobbyAlert.AddMessage(dfGuiTools.GetLang("inf057"));
					UpgradeHelper.LogSubWeaponUpgrade();
				}
				Refresh(mSubWeapon);
			}
		}
	}

	/// <summary>
	/// Reply to the count_strengthen_cash_soon request sent from Refresh, carrying the gold price
	/// of finishing now. The finish button is hidden until this reply arrives.
	/// </summary>
	private void Instance_OnCountStrengthenCashSoon(bool success, int gold, string errMsg, string itemId)
	{
		if (!Control.IsVisible)
		{
			return;
		}
		if (itemId == mSubWeapon.Id)
		{
			if (success)
			{
				// Cash is compared here, while the upgrade cost in Refresh is compared against
				// GMoney.
				if (Client.Instance.SessionInfo.Cash >= gold)
				{
					FinishBtn.BackgroundSprite = "btn_use";
					FinishCostLabel.Color = Color.white;
				}
				else
				{
					FinishBtn.BackgroundSprite = "btn_warning";
					FinishCostLabel.Color = Color.red;
				}
				FinishCostLabel.Text = string.Format(dfGuiTools.GetLang("btn009"), "[sprite lobby_goldcoin] " + gold);
				FinishBtn.IsVisible = true;
			}
		}
	}

	/// <summary>
	/// A finish from the timer is forwarded as a successful finish with a null message and a cost
	/// of 0, so both finish paths share one handler.
	/// </summary>
	private void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
	{
		Instance_OnFinishStrengthenByCash(true, tankOrSubId, part, level, null, 0);
	}

	private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost)
	{
		if ((emTankComponent)tankComponent != emTankComponent.SubWeapon)
		{
			return;
		}
        // When the card is hidden, the only effect of a finish is to show the lobby menu's weapon
        // hint.
        if (!Control.IsVisible)
        {
			MonoSingleton<Lobby2>.Instance.Menu.WeaponHint.IsVisible = true;
			return;
		}
		if (success && (emTankComponent)tankComponent == emTankComponent.SubWeapon && tankOrSubId == mSubWeapon.Id)
		{
			string transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[加速強化副武器]" + tankOrSubId, Ixvirex.Utility.GetUnixTime(DateTime.UtcNow));
			GoogleTracker.TransactionAction(transactionId, "車庫", cost, "Gold");
			GoogleTracker.TransactionItem(transactionId, "[加速強化副武器]副武器編號_" + tankOrSubId + " " + Localization2.Localize(tankOrSubId), "SKU", "加速強化副武器", cost, 1, "Gold");
		}
		if (success)
		{
			// The completion dialog opens only if it is not already visible, so several cards
			// handling the same event do not reopen it.
			FinishUpgradeDialog dialog = MonoSingleton<FinishUpgradeDialog>.Instance;
			if (!dialog.Control.IsVisible)
			{
				dialog.SubWeaponUpgradeComplete(tankOrSubId, level);
			}
			// Refreshes every visible card, so the others can leave the "btn_disabled" state once
			// the running upgrade is gone.
			Refresh(mSubWeapon);
		}
	}

	/// <summary>
	/// A money change recomputes affordability, which swaps sprites and label colors between the
	/// normal and warning states.
	/// </summary>
	private void Instance_OnUpdateMoney()
	{
		if (Control.IsVisible && mSubWeapon != null)
		{
			Refresh(mSubWeapon);
		}
	}

	/// <summary>
	/// Three layouts are possible. An unowned VIP-store weapon shows only the lock panel. Any other
	/// unowned weapon shows the buy button or the level lock, plus any discount. An owned weapon
	/// shows the upgrade button, or it asks the server for a finish price when its own upgrade is
	/// the one running.
	/// </summary>
	public void Refresh(ClientSubWeapon subWeapon)
	{
		mSubWeapon = subWeapon;
		if (!mSubWeapon.Owned)
		{
			UpgradeBtn.IsVisible = false;
			FinishBtn.IsVisible = false;
			if (subWeapon.Store == (int)emGunStore.VIP)
			{
				LockPanel.IsVisible = true;
				// For VIP weapons the lock text comes from the key formed by the weapon id plus
				// "i2".
				LockLevelLabel.Text = dfGuiTools.GetLang(subWeapon.Id + "i2");
				BuyBtn.IsVisible = false;
				BuyCostLineThrough.IsVisible = false;
				DiscountSprite.IsVisible = false;
				DiscountLabel.IsVisible = false;
				return;
			}

			if (mSubWeapon.IsUnlock(Client.Instance.SessionInfo.Level, 1))
			{
				BuyBtn.IsVisible = true;
				LockPanel.IsVisible = false;
				if (mSubWeapon.Affordable(Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney))
				{
					BuyBtn.BackgroundSprite = "btn_buy";
					BuyCostLabel.Color = Color.white;
					if (Ixvirex.Tank.UI.V3.TeachManager.Guideing && mSubWeapon.Id == "40006")
					{
						BuyBtn.tag = "BuySubWeapon40006";
						Ixvirex.Tank.UI.V3.TeachManager.StepEndGoNext((int)GuideStep.GarageBuySubWeaponButton);
					}
				}
				else
				{
					BuyBtn.BackgroundSprite = "btn_warning";
					BuyCostLabel.Color = Color.red;
				}
				// N0 groups thousands; in an en-US culture, 12000 shows as "12,000".
				BuyCostLabel.Text = string.Format("{0} {1} {2:N0}", dfGuiTools.GetLang("btn005"), mSubWeapon.MoneyType == emMoneyType.Gold ? "[sprite lobby_goldcoin]" : "[sprite lobby_Tcoin]", mSubWeapon.Price);
			}
			else
			{
				BuyBtn.IsVisible = false;
				LockPanel.IsVisible = true;
				LockLevelLabel.Text = string.Format(dfGuiTools.GetLang(LV_TO_UNLOCK), mSubWeapon.UnlockVariable);
			}
			if (mSubWeapon.DiscountInfo != null)
			{
				BuyCostLineThrough.IsVisible = true;
				BuyDiscountCostLabel.Text = mSubWeapon.DiscountInfo.DiscountPrice.ToString("N0");
				BuyDiscountCountdown.Countdown(mSubWeapon.DiscountInfo.FinishTime);
				DiscountSprite.IsVisible = true;
				DiscountLabel.IsVisible = true;
				DiscountLabel.Text = mSubWeapon.DiscountInfo.DiscountOffText;
			}
			else
			{
				BuyCostLineThrough.IsVisible = false;
				DiscountSprite.IsVisible = false;
				DiscountLabel.IsVisible = false;
			}
		}
		else
		{
			BuyBtn.IsVisible = false;
			DiscountSprite.IsVisible = false;
			DiscountLabel.IsVisible = false;
			LockPanel.IsVisible = false;

			StrengthInfo info = Client.Instance.SessionInfo.Gun2StrengthInfo;
			// The finish button is hidden here and shown later by the count_strengthen_cash_soon
			// reply.
			if (info != null && info.Id == mSubWeapon.Id)
			{
				UpgradeBtn.IsVisible = false;
				FinishBtn.IsVisible = false;
				Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("count_strengthen_cash_soon [\"{0}\"]", mSubWeapon.Id));
			}
			else
			{
				int cost;
				// For example, a level 4 weapon can still upgrade if a grow cost exists for level
				// 4. At level 5, or with no cost found, both buttons are hidden.
				if (subWeapon.Level < MAX_LEVEL && GameDataDownloader.TryGetGrowCost(mSubWeapon.GrowCost, mSubWeapon.Level, out cost))
				{
					UpgradeBtn.IsVisible = true;
					// Any running upgrade, even one on another weapon, disables this button
					// regardless of money.
					if (info != null)
					{
						UpgradeBtn.BackgroundSprite = "btn_disabled";
						UpgradeCostLabel.Color = Color.white;
					}
					else if (cost <= Client.Instance.SessionInfo.GMoney)
					{
						UpgradeBtn.BackgroundSprite = "btn_default";
						UpgradeCostLabel.Color = Color.white;
					}
					else
					{
						UpgradeBtn.BackgroundSprite = "btn_warning";
						UpgradeCostLabel.Color = Color.red;
					}
					UpgradeCostLabel.Text = string.Format("{0} {1} {2}", dfGuiTools.GetLang("btn033"), "[sprite lobby_Tcoin]", cost);
					int cd;
					// This check runs last, so a level-interval block overrides both the disabled
					// and the affordable states with a warning sprite and the cd text.
					if (!mSubWeapon.PassUpgradeInterval(Client.Instance.SessionInfo.Level, out cd))
					{
						UpgradeBtn.BackgroundSprite = "btn_warning";
						UpgradeCostLabel.Color = Color.red;
						UpgradeCostLabel.Text = string.Format(dfGuiTools.GetLang(LV_TO_UPGRADE), cd);
					}
					FinishBtn.IsVisible = false;
				}
				else
				{
					UpgradeBtn.IsVisible = false;
					FinishBtn.IsVisible = false;
				}
			}
		}
	}
}
