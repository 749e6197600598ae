/*
 * Holds the shop catalogue built from the server's list of offer ids, which are looked up in the
 * downloaded Iap2Element table. SetData first turns the ids into strings. It then keeps the shown
 * Gold and TankCoin entries, sorts them by Order and groups them by payment scheme. From those
 * groups it builds one icon key and one four-slot tab array per scheme, and separately picks the
 * beginner gift entries. Each IapData records its id's position in the server list as PaymentId,
 * which purchase requests send. A null IapItems is the no-data state that RemoveData restores.
 */
namespace Ixvirex.Tank.UI.V3
{
	using System.Linq;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Iap database.
	/// </summary>
	[AddComponentMenu("Lobby/Iap/IapDatabase")]
	public static class IapDatabase
	{
		public class IapData
		{
			/// <summary>
			/// Position of the offer id in the server's list, or -1 for Vip and Magnet entries
			/// taken straight from the full table.
			/// </summary>
			public int PaymentId;
			public Iap2Element Data;
		}

		public enum TabType
		{
			None,
			Gold,
			TankCoin,
			Vip,
			Magnet
		}

		private static Dictionary<string, Iap2Element> IapDataDict
		{
			get { return GameDataDownloader.Iap2Data; }
		}

		#region Data

		public static bool DataIsEmpty
		{
			// Only null counts as empty: a SetData call that matches nothing still stores an empty
			// list, so HasData becomes true.
			get { return IapItems == null; }
		}

		public static bool HasData
		{
			get { return DataIsEmpty == false; }
		}

		/// <summary>
		/// One entry per payment scheme, each an array of four lists indexed Gold, TankCoin, Vip,
		/// Magnet.
		/// </summary>
		public static List<List<IapData>[]> IapItems { get; private set; }
		public static string[] PaymentIconItems { get; private set; }


		/// <summary>
		/// Puts the App Store's price texts (store product id to price) on the offers that carry
		/// those product ids.
		/// </summary>
		public static void UpdateAppleProduct(Dictionary<string, string> dict)
		{
			if (dict == null) return;
			foreach (Iap2Element element in IapDataDict.Values)
			{
				string price;
				// Entries with an empty ProductId or no matching key keep their previous PriceBtn.
				// The change is made on the shared Iap2Element, so IapData wrappers already built
				// see the new price.
				if (!string.IsNullOrEmpty(element.ProductId) && dict.TryGetValue(element.ProductId, out price))
				{
					element.PriceBtn = price;
				}
			}
		}

		public static void RemoveData()
		{
			if (IapItems != null)
			{
				// Clearing before dropping the reference also empties any list a caller still
				// holds from IapItems or GiftItems.
				IapItems.Clear();
				IapItems = null;
			}

			if (GiftItems != null)
			{
				GiftItems.Clear();
				GiftItems = null;
			}

			PaymentIconItems = null;
		}

		public static void SetData(object[] objs)
		{
			// Order matters: grouping feeds both PaymentIconItems and IapItems, so they are built
			// from the same dictionary.
			string[] ids = AnalyticIDs(objs);
			List<IapData> elements = FilterById(ids);
			Dictionary<int, List<IapData>> dict = GetGroupBySchemeId(elements);
			PaymentIconItems = GetIconKey(dict);
			IapItems = GetIapItems(dict);

			InitGiftBoxInfo(ids);
		}

		private static string[] AnalyticIDs(object[] objs)
		{
			List<string> ids = new List<string>();

			for (int i = 0; i < objs.Length; i++)
			{
				// Each element is converted with string.Empty as the fallback, and its index stays
				// aligned with the server's list.
				ids.Add(objs[i].ConvertToString(string.Empty));
			}

			return ids.ToArray();
		}

		private static List<IapData> FilterById(string[] ids)
		{
			List<IapData> elements = new List<IapData>();

			for (int i = 0; i < ids.Length; i++)
			{
				string id = ids[i];

				// Ids missing from the downloaded table are dropped silently, but the loop index
				// still advances, so PaymentId keeps the original server position.
				if (IapDataDict.TryGetValue(id, out Iap2Element el))
				{
					TabType tab = (TabType) el.Type;
					// Vip and Magnet entries are not taken from the server list here; GetIapItems
					// adds them from the whole table instead.
					bool filter = (tab == TabType.Gold || tab == TabType.TankCoin) && el.Show;

					if (filter)
					{
						IapData data = new IapData()
						{
							PaymentId = i,
							Data = el,
						};

						elements.Add(data);
					}
				}
			}

			return elements;
		}

		private static Dictionary<int, List<IapData>> GetGroupBySchemeId(List<IapData> elements)
		{
			// OrderBy is stable and GroupBy keeps first-seen order, so each group is sorted by
			// Order. Schemes appear in the order of their lowest-Order offer. For example, orders
			// A(scheme 5, Order 2), B(scheme 3, Order 1) and C(scheme 5, Order 0) give {5: [C, A],
			// 3: [B]}.
			IOrderedEnumerable<IapData> orders = elements.OrderBy(e => e.Data.Order);

			Dictionary<int, List<IapData>> dict =
				orders.GroupBy(e => e.Data.PaymentSchemeId)
					.ToDictionary(g => g.Key, g => g.ToList());

			return dict;
		}

		private static string[] GetIconKey(Dictionary<int, List<IapData>> dict)
		{
			List<string> icons = new List<string>();

			foreach (List<IapData> list in dict.Values)
			{
				var t = list.FirstOrDefault();
				if (t != null)
				{
					// Takes the second '_'-separated part of the group's first ProductId, so
					// "x_y_z" yields "y".
					string icon = t.Data.ProductId.Split('_')[1];

					// Duplicate icons are skipped, so positions here match IapItems only while
					// every scheme has a distinct icon.
					if (!icons.Contains(icon))
					{
						icons.Add(icon);
					}
				}
			}

			return icons.ToArray();
		}

		/// <summary>
		/// 取得每個支付項目
		/// 內容包含：
		/// <para> [0] 鑽石(付費貨幣)</para>
		/// <para> [1] 金幣(遊戲貨幣)</para>
		/// <para> [2] Vip項目</para>
		/// <para> [3] 磁鐵項目</para>
		/// </summary>
		private static List<List<IapData>[]> GetIapItems(Dictionary<int, List<IapData>> schemeDict)
		{
			// Both lists are built once from the whole table and the same instances go into every
			// scheme's array, so Vip and Magnet content is identical across payments.
			List<IapData> vipItems = GetAssignTabType(GetPack(IapDataDict.Values), TabType.Vip);
			List<IapData> magnetItems = GetAssignTabType(GetPack(IapDataDict.Values), TabType.Magnet);

			List<List<IapData>[]> totalItems = new List<List<IapData>[]>();

			foreach (var pair in schemeDict)
			{
				List<IapData>[] items = GetIapData(pair.Value, vipItems, magnetItems);

				totalItems.Add(items);
			}

			return totalItems;
		}

		private static List<IapData> GetPack(IEnumerable<Iap2Element> items)
		{
			List<IapData> data = new List<IapData>();

			foreach (Iap2Element item in items)
			{
				data.Add(new IapData() {PaymentId = -1, Data = item});
			}

			return data;
		}
		
		private static List<IapData>[] GetIapData(List<IapData> items, List<IapData> vipItems, List<IapData> magnetItems)
		{
			List<IapData>[] tabTypes = new List<IapData>[4];

			tabTypes[0] = GetAssignTabType(items, TabType.Gold);
			tabTypes[1] = GetAssignTabType(items, TabType.TankCoin);
			tabTypes[2] = vipItems;
			tabTypes[3] = magnetItems;

			return tabTypes;
		}

		private static List<IapData> GetAssignTabType(List<IapData> items, TabType tabType)
		{
			List<IapData> tabItems = new List<IapData>();

			foreach (IapData item in items)
			{
				if (item.Data.Type == (int) tabType)
				{
					tabItems.Add(item);
				}
			}

			return tabItems;
		}

		public static List<IapData> [] GetPaymentList(int payIndex)
		{
			// payIndex indexes the scheme groups in the order GetIapItems added them.
			return IapItems[payIndex];
		}

		public static string GetPaymentIcon(int index)
		{
			if (index < PaymentIconItems.Length)
			{
				return PaymentIconItems[index];
			}

			// Indexes past the end give an empty string instead of throwing.
			return string.Empty;
		}

		private static void ShowIapDataDict()
		{
			foreach (KeyValuePair<string, Iap2Element> pair in IapDataDict)
			{
				Iap2Element e = pair.Value;
			}
		}

		#endregion

		#region Gift
		
		public static Dictionary<string, IapData> GiftItems { get; set; }
		
		private static readonly string[] BEGINNER_GIFT = { "197", "198", "199", "200" };
		
		private static void InitGiftBoxInfo(string[] ids)
		{
			GiftItems = FilterGiftBox(ids);
		}
		
		private static Dictionary<string, IapData> FilterGiftBox(string[] ids)
		{
			Dictionary<string, IapData> dic = new Dictionary<string, IapData>();
			List<string> tempList = ids.ToList();
			
			for (int i = 0; i < BEGINNER_GIFT.Length; i++)
			{
				string id = BEGINNER_GIFT[i];
				// IndexOf finds the first occurrence, so that position becomes the PaymentId; gift
				// ids the server did not send are left out.
				int index = tempList.IndexOf(id);
				
				if (index > -1)
				{
					if (IapDataDict.TryGetValue(id, out Iap2Element el))
					{
						IapData data = new IapData()
						{
							PaymentId = index,
							Data = el,
						};

						dic[id] = data;
					}
				}
			}

			return dic;
		}
		
		public static IapData GetGiftbox(int index)
		{
			if (GiftItems == null)
			{
				Debug.LogError("GiftItems == null");
				return null;
			}
			
			if (index >= GiftItems.Count)
			{
				Debug.LogError($"{index} >= {GiftItems.Count}");
				return null;
			}
			
			// The index selects a gift id from BEGINNER_GIFT, which is then looked up in
			// GiftItems.
			string id = BEGINNER_GIFT[index];
			IapData data = GiftItems[id];
			return data;
		}

		#endregion
	}
}
