/*
 * Base for a store item's action buttons: Refresh picks which one of the in-use, normal, lock and
 * buy buttons to show from ownership, unlock level and affordability, fills price, discount and
 * countdown labels, and stores the item and in-use flag. Subclasses handle normal and buy clicks.
 * Start subscribes to money updates and OnDestroy unsubscribes; on each update a visible button
 * refreshes itself with the latest session cash, gold money and level.
 */
using UnityEngine;

public abstract class AssignButton : MonoBehaviour
{
	public dfControl Control;
	public dfButton NormalBtn;
	public dfButton InUseBtn;
	public dfButton LockBtn;
	public dfLabel LockLabel;
	public dfSprite LockCostLineThrough;
	public dfLabel LockDiscountCostLabel;
	public CountdownLabel LockDiscountCountdown;
	public dfButton BuyBtn;
	public dfLabel BuyCostLabel;
	public dfSprite BuyCostLineThrough;
	public dfLabel BuyDiscountCostLabel;
	public CountdownLabel BuyDiscountCountdown;
	public dfLabel NotForSellLabel;

	/// <summary>
	/// Item and flag from the last Refresh; stay null and false until Refresh runs, so money
	/// updates are skipped until then.
	/// </summary>
	protected StoreItem mStoreItem;
	protected bool mInUse;

	protected virtual void Start()
	{
		NormalBtn.Click += NormalBtn_Click;
		BuyBtn.Click += BuyBtn_Click;
		LockBtn.Click += LockBtn_Click;

		Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
	}

	protected virtual void OnDestroy()
	{
		Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
	}

	/// <summary>
	/// Reruns the short Refresh overload so the buttons react when the player's cash or gold money
	/// changes.
	/// </summary>
	void Instance_OnUpdateMoney()
	{
		if (Control.IsVisible && mStoreItem != null)
		{
			Refresh(mStoreItem, mInUse);
		}
	}

	protected abstract void NormalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent);

	/// <summary>
	/// Only gives feedback: if the item is unlocked but unaffordable it shows the no-money alert; a
	/// level lock just plays the click sound.
	/// </summary>
	protected virtual void LockBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();

		if (mStoreItem.IsUnlock(Client.Instance.SessionInfo.Level, 1) && !mStoreItem.Affordable(Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney))
		{
			LobbyAlert.NoMoneyMessage();
		}
	}

	protected abstract void BuyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent);

	/// <summary>
	/// Reads level, cash and gold money from the current session and passes 1 as the chart value.
	/// </summary>
	public void Refresh(StoreItem storeItem, bool inUse)
	{
		Refresh(storeItem, inUse,
				Client.Instance.SessionInfo.Level, 1,
				Client.Instance.SessionInfo.Cash, Client.Instance.SessionInfo.GMoney);
	}

	/// <summary>
	/// Example: not owned, unlocked, unaffordable gives isLockButton true and isBuyButton false, so
	/// only LockBtn shows with the price; owned and not in use shows only NormalBtn.
	/// </summary>
	public void Refresh(StoreItem storeItem, bool inUse,
						int level, int chart,
						int cash, int gMoney)
	{
		Control.IsVisible = true;

		mStoreItem = storeItem;
		mInUse = inUse;

		bool isOwned		= storeItem.Owned;
		bool isUnlocked		= storeItem.IsUnlock(level, chart);
		bool isAffordable	= storeItem.Affordable(cash, gMoney);
		// The two flags are exclusive, and both are false for an owned item.
		bool isLockButton	= !isOwned && (!isUnlocked || !isAffordable);
		bool isBuyButton	= !isOwned && isUnlocked && isAffordable;

		InUseBtn.IsVisible	= isOwned && inUse;
		NormalBtn.IsVisible	= isOwned && !inUse;
		LockBtn.IsVisible	= isLockButton;
		BuyBtn.IsVisible	= isBuyButton;

		/* 不可販賣 */
		if (storeItem.Store == 2 && !storeItem.Owned)
		{
			NotForSellLabel.IsVisible = true;
			NotForSellLabel.Text = dfGuiTools.GetLang(storeItem.Id + "i2");
			InUseBtn.IsVisible = false;
			NormalBtn.IsVisible = false;
			LockBtn.IsVisible = false;
			BuyBtn.IsVisible = false;
		}
		else
		{
			NotForSellLabel.IsVisible = false;
			if (isBuyButton || BuyBtn.IsVisible)
			{
				// N0 adds group separators and no decimals, e.g. a price of 12345 becomes "12,345"
				// under an English culture; the sprite tag picks the gold coin for Gold and the T
				// coin for any other money type.
				BuyCostLabel.Text = string.Format("{0} {1:N0}", storeItem.MoneyType == emMoneyType.Gold ? "[sprite lobby_goldcoin]" : "[sprite lobby_Tcoin]", storeItem.Price);
				if (storeItem.DiscountInfo != null)
				{
					// With a discount the original price is struck through and the discounted
					// price and its countdown are shown next to it.
					BuyCostLineThrough.IsVisible = true;
					BuyDiscountCostLabel.Text = storeItem.DiscountInfo.DiscountPrice.ToString("N0");
					BuyDiscountCountdown.Countdown(storeItem.DiscountInfo.FinishTime);
				}
				else
				{
					BuyCostLineThrough.IsVisible = false;
				}
			}
			if (isLockButton)
			{
				if (!isUnlocked)
				{
					// No strike-through here; for a level unlock the label shows the required
					// level through the "btn004" format.
					LockCostLineThrough.IsVisible = false;
					switch (storeItem.UnlockType)
					{
						case emUnlockType.Level:
								LockLabel.Text = string.Format(dfGuiTools.GetLang("btn004"), storeItem.UnlockVariable);
							break;
						case emUnlockType.Chart:
							break;
						default:
							break;
					}
				}
				else if (!isAffordable)
				{

					// Unlocked but unaffordable: the lock button shows the price the same way the
					// buy button would.
					LockLabel.Text = string.Format("{0} {1:N0}", storeItem.MoneyType == emMoneyType.Gold ? "[sprite lobby_goldcoin]" : "[sprite lobby_Tcoin]", storeItem.Price);
					if (storeItem.DiscountInfo != null)
					{
						LockCostLineThrough.IsVisible = true;
						LockDiscountCostLabel.Text = storeItem.DiscountInfo.DiscountPrice.ToString("N0");
						LockDiscountCountdown.Countdown(storeItem.DiscountInfo.FinishTime);
					}
					else
					{
						LockCostLineThrough.IsVisible = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the sprite name without the tag wrapper; any unlisted money type falls back to the T
	/// coin sprite.
	/// </summary>
	public static string GetMoneyTypeSprite(emMoneyType t)
	{
		switch (t)
		{
			case emMoneyType.Gold: return "lobby_goldcoin";
			case emMoneyType.TankCoin: return "lobby_Tcoin";
			default: return "lobby_Tcoin";
		}
	}
}
