/*
 * Holds one owned item: its serial, item id, amount and expiry, built either from explicit values
 * or from a row of columns. Parse turns a list of rows into items and keeps only usable ones,
 * meaning not expired, still alive and with a positive amount. Element looks the item's element up
 * in GameDataDownloader.ItemData and caches it, and UseType is read from that element.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemData
{
    public string SerialId;
    public string ItemId;
    public int Amount;
    public int ExpiredTime;
    public bool isAlive = true;

    /// <summary>
    /// Cache for Element; it holds a value only after a successful lookup.
    /// </summary>
    private ItemElement mElement = null;

    public ItemData(string serialId, string Id, int amount, int expiredTime)
    {
        this.SerialId = serialId;
        this.ItemId = Id;
        this.Amount = amount;
        this.ExpiredTime = expiredTime;
    }

    public ItemData(List<object> list)
    {
        this.SerialId = Ixvirex.Utility.GetStringValue<object>(list, 0, string.Empty);
        this.ItemId = Ixvirex.Utility.GetStringValue<object>(list, 1, string.Empty);
        this.Amount = Ixvirex.Utility.GetIntValue<object>(list, 2, 0);

        // The fourth column is an offset in seconds from now. -1, which is also the default passed
        // here, means no expiry and is stored unchanged; any other value is added to the current
        // Unix time, so an offset of 3600 read at time 1000 gives 4600.
        int time = Ixvirex.Utility.GetIntValue(list, 3, -1);
        this.ExpiredTime = time == -1 ? time : Ixvirex.Utility.GetUnixTime(DateTime.Now) + time;
    }

    public UsingType UseType
    {
        // Looks the element up if needed, so UseType is None only when the ItemId has no
        // element.
        get { return this.Element != null ? (UsingType)this.Element.UseType : UsingType.None; }
    }

    public bool isUsable
    {
        get { return (isExpired == false && isAlive == true && Amount > 0); }
    }

    public bool isExpired
    {
        // Only a positive ExpiredTime can expire, so -1 or 0 never does.
        get { return ExpiredTime > 0 ? (Ixvirex.Utility.GetUnixTime(DateTime.Now) > ExpiredTime) : false; }
    }

    public ItemElement Element
    {
        get
        {
            // A failed lookup leaves mElement null, so the next read tries the lookup again
            // instead of caching the miss.
            if (mElement == null && GameDataDownloader.ItemData.TryGetValue(ItemId, out mElement) == false)
            {
            }
            return mElement;
        }
    }

    public static List<ItemData> Parse(List<object> objsList)
    {
        List<ItemData> result = new List<ItemData>();

        if (objsList != null)
        {
            foreach (object obj in objsList)
            {
                // Each entry is read as a string array holding serial, id, amount and expiry
                // offset, in that order.
                ItemData item = new ItemData(new List<object>(obj as string[]));
                if (item != null && item.isUsable == true)
                    result.Add(item);
            }
        }

        return result;
    }

    public enum UsingType
    {
        None,
        Open,
    }

}
