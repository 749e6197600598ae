/*
 * Applies server ownership and discount data to a whole item list and removes items by their store
 * value.
 */
using System.Collections.Generic;

public static class StoreItemExtension
{
	public static void UpdateFromSocket<T>(this List<T> list, Dictionary<string, object> owned, object[] discounts) where T : StoreItem
	{
		var discountList = Discount.GetDiscountInfo(discounts);

		// Each item gets the first discount whose Id matches its own, or null.
		foreach (T item in list)
			item.UpdateFromSocket(owned, discountList.Find((dis) => dis.Id == item.Id));
	}

	public static void FilterByStore<T>(this List<T> list) where T : StoreItem
	{
		// Removes items with Store 0, and items with Store 3 unless owned, so ownership must be
		// updated first.
		list.RemoveAll((i) => i.Store == 0 || (i.Store == 3 && !i.Owned));
	}
}
