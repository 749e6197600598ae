/*
 * Base for purchasable items that holds the price, currency, unlock rule and ownership. It checks
 * whether the player can afford and has unlocked an item. UpdateFromSocket resets ownership and
 * discount from server data, and each subclass reads its own ownership payload through
 * UpdateOwnership.
 */
using System;
using System.Collections.Generic;

public abstract class StoreItem
{
	public string Id { get; protected set; }
	public bool Owned { get; protected set; }
	public Discount DiscountInfo;

	public virtual emUnlockType UnlockType { get; protected set; }
	public int UnlockVariable { get; protected set; }
	public emMoneyType MoneyType { get; protected set; }
	public int Price { get; protected set; }
	public int Store { get; protected set; }
    public DateTime ExpireTime { get; protected set; }
    public abstract bool IsPermanent { get; }
    public bool Affordable(int cash, int gMoney)
	{
        switch (MoneyType)
		{
		case emMoneyType.Gold:
			// A discount replaces the price outright, so Price 500 with DiscountPrice 400 is
			// affordable with 450 cash. Any other money type is never affordable.
			return cash >= (DiscountInfo == null ? Price : DiscountInfo.DiscountPrice);
		case emMoneyType.TankCoin:
			return gMoney >= (DiscountInfo == null ? Price : DiscountInfo.DiscountPrice);
		}

		return false;
	}

	public bool IsUnlock(int level, int chart)
	{
		// Unlock types other than Level and Chart count as locked.
		switch (UnlockType)
		{
		case emUnlockType.Level:
			return UnlockVariable <= level;
		case emUnlockType.Chart:
			return UnlockVariable <= chart;
		}

		return false;
	}

	public void UpdateFromSocket(Dictionary<string, object> owned, Discount discount)
	{
		// Ownership is recomputed on every call, so an item missing from owned becomes unowned. A
		// null discount clears any earlier one.
		Owned = owned.ContainsKey(Id);
		DiscountInfo = discount;

		// UpdateOwnership only runs when Id is a key, so it always receives that key's value.
		if (Owned)
			UpdateOwnership(owned[Id]);

		//기본 아이템은 ID 값이 없지만 기본적으로 보유 상태입니다.
		if (this is Decoration && Id == string.Empty)
		{
			Owned = true;
			((Decoration)this).Day = -1;
		}
	}

	public abstract void UpdateOwnership(object obj);
}
