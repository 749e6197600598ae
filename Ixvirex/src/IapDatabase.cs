/*
 * Builds the in-app purchase catalog from the server's list of product IDs and the downloaded Iap2
 * table. Initial runs a fixed pipeline. It converts the objects to IDs and keeps visible Gold and
 * TankCoin entries, tagged with their position in the server list. It then groups them by
 * PaymentSchemeId and derives icon keys and a four-tab array per scheme from the same groups. The
 * Vip and Magnet tabs come from the whole table, not the server list. RemoveData clears the
 * results so HasData is false until Initial runs again.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvirex;

public static class IapDatabase
{
    public enum TabType
    {
        None,
        Gold,
        TankCoin,
        Vip,
        Magnet,
    }

    public class IapData
    {
        public int PaymentId;
        public Iap2Element Data;
    }

    private static Dictionary<string, Iap2Element> IapDataDict {
        get {
            return GameDataDownloader.Iap2Data;
        }
    }

    public static bool HasData {
        // True once Initial has run, even if the catalog it built is empty.
        get { return IapItems != null; }
    }

    /// <summary>
    /// The outer index is the payment scheme; the array index is the tab: 0 Gold, 1 TankCoin, 2
    /// Vip, 3 Magnet.
    /// </summary>
    public static List<List<IapData>[]> IapItems {
        get; private set;
    }

    public static string[] PaymentIconItems {
        get; private set;
    }

    public static void RemoveData()
    {
        if (IapItems != null)
        {
            // The list is emptied before the reference is dropped, so any caller still holding it
            // sees it empty.
            IapItems.Clear();
            IapItems = null;
        }
        PaymentIconItems = null;

    }

    #region IAP processing
    public static void Initial(object[] objs)
    {
        var ids = AnalyticIDs(objs);
        var elements = FilterById(ids);
        var schemeItems = GetGroupBySchemeId(elements);
        PaymentIconItems = GetIconKey(schemeItems);
        IapItems = GetIapItems(schemeItems);
    }

    private static string[] AnalyticIDs(object[] objs)
    {
        var ids = new List<string>();
        for (int i = 0; i < objs.Length; i++)
        {
            // Each entry becomes a string, with string.Empty passed as the fallback, and keeps its
            // position in the list.
            ids.Add(Utility.ConvertToString(objs[i], string.Empty));
        }

        return ids.ToArray();
    }

    private static List<IapData> FilterById(string[] ids)
    {
        var elements = new List<IapData>();
        for (int i = 0; i < ids.Length; i++)
        {
            var id = ids[i];
            Iap2Element element;
            // IDs not in the table are skipped, but later entries keep their original index.
            if (IapDataDict.TryGetValue(id, out element))
            {
                var type = (TabType)element.Type;
                // Only Gold and TankCoin entries whose Show flag is set enter the per-scheme
                // lists.
                var show = (type == TabType.Gold || type == TabType.TankCoin) && element.Show;
                if (show)
                {
                    // PaymentId is the position in the server list, not in the filtered list; e.g.
                    // IDs [a, b, c] with b hidden give 0 and 2. IapItem2 sends this value with
                    // begin_bill.
                    var data = new IapData()
                    {
                        PaymentId = i,
                        Data = element
                    };
                    elements.Add(data);
                }
            }
        }
        return elements;
    }
    
    private static Dictionary<int, List<IapData>> GetGroupBySchemeId(List<IapData> elements)
    {
        // One group per scheme ID; items in a group keep the server-list order.
        return elements.GroupBy(e => e.Data.PaymentSchemeId).ToDictionary(g => g.Key, g => g.ToList());
    }

    private static string[] GetIconKey(Dictionary<int, List<IapData>> dict)
    {
        var icons = new List<string>();
        foreach (var value in dict.Values)
        {
            var element = value.FirstOrDefault();
            if (element != null)
            {
                // The key is the second underscore-separated part of the scheme's first ProductId,
                // e.g. "x_card_100" gives "card"; an ID with no underscore throws
                // IndexOutOfRangeException.
                var icon = element.Data.ProductId.Split('_')[1];
                // Duplicate keys are skipped, so this array can be shorter than the number of
                // schemes in IapItems.
                if (!icons.Contains(icon))
                {
                    icons.Add(icon);
                }
            }
        }

        return icons.ToArray();
    }

    private static List<List<IapData>[]> GetIapItems(Dictionary<int, List<IapData>> schemeItems)
    {
        // Built from every table entry with PaymentId -1, whatever the server sent.
        var vipItems = GetAssignTabType(GetPack(IapDataDict.Values), TabType.Vip);
        var magnetItems = GetAssignTabType(GetPack(IapDataDict.Values), TabType.Magnet);
        
        var items = new List<List<IapData>[]>();
        foreach (var scheme in schemeItems.Values)
        {
            // Each scheme gets its own Gold and TankCoin lists, but every scheme shares the same
            // Vip and Magnet list objects.
            var tabs = GetIapData(scheme.ToList(), vipItems, magnetItems);
            items.Add(tabs);
        }
        return items;
    }

    private static List<IapData> GetPack(IEnumerable<Iap2Element> items)
    {
        var iapData = new List<IapData>();
        foreach (var item in items)
        {
            iapData.Add(new IapData()
            {
                PaymentId = -1,   // pack doesn't access payment id
                Data = item
            });
        }
        return iapData;
    }

    private static List<IapData>[] GetIapData(List<IapData> items, List<IapData> vipItems, List<IapData> magnetItems)
    {
        var tabs = new List<IapData>[4];
        tabs[0] = GetAssignTabType(items, TabType.Gold);
        tabs[1] = GetAssignTabType(items, TabType.TankCoin);
        tabs[2] = vipItems;
        tabs[3] = magnetItems;

        return tabs;
    }

    private static List<IapData> GetAssignTabType(List<IapData> items, TabType tabType)
    {
        var assignTabItems = new List<IapData>();
        foreach (var item in items)
        {
            if (item.Data.Type == (int)tabType)
            {
                assignTabItems.Add(item);
            }
        }
        return assignTabItems;
    }

    #endregion

    public static List<IapData>[] GetPaymentList(int payIndex)
    {
        // payIndex must be below IapItems.Count; there is no range check.
        return IapItems[payIndex];
    }
}
