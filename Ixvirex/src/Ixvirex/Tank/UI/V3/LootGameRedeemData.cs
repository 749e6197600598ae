/*
 * Turns server dictionaries for redeem-area entries into read-only objects. Price, discount window
 * and expiry are stored as absolute times, computed from second offsets when the object is
 * constructed. Parse groups a flat list into rows of two entries. It also reports the earliest
 * expiry among non-permanent entries, so the caller knows when the list must be reloaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 兌換
    /// 證明此類為該兌換區用
    /// </summary>
    public class LootGameRedeemData
    {
        public LootGameRedeemData(Dictionary<string, object> dic)
        {
            Id = Utility.GetStringValue(dic, "id", string.Empty);
            GiftId = Utility.GetStringValue(dic, "gift_id", string.Empty);
            BGImage = Utility.GetIntValue(dic, "bg_image", 4);

            // Any money_type value not matched below falls back to Ticket after an error is
            // logged.
            switch (Utility.GetIntValue(dic, "money_type", 0))
            {
                case (int)emMoneyType.Gold:
                    MoneyType = emMoneyType.Gold;
                    break;
                case (int)emMoneyType.TankCoin:
                    MoneyType = emMoneyType.TankCoin;
                    break;
                case (int)emMoneyType.Ticket:
                    MoneyType = emMoneyType.Ticket;
                    break;
                default:
                    MoneyType = emMoneyType.Ticket;
                    DebugHelper.LogError("unhandled LootGameRedeemItem money type:" + Utility.GetIntValue(dic, "money_type", 0));
                    break;
            }
            
            Price = Utility.GetIntValue(dic, "price", 0);
            // Without a discount key the discount equals the price, so PriceNow returns the same
            // value inside or outside the window.
            Discount = Utility.GetIntValue(dic, "discount", Price);
            // begin and end are offsets in seconds from now. Their -1 default puts both times one
            // second in the past, so InDiscount is false when the keys are missing.
            DiscountBegin = DateTime.Now.AddSeconds(Utility.GetIntValue(dic, "begin", -1));
            DiscountEnd = DateTime.Now.AddSeconds(Utility.GetIntValue(dic, "end", -1));

            var endtime = Utility.GetIntValue(dic, "end_time", -1);
            // An end_time of -1 marks the entry as permanent. EndTime is still set, to one second
            // ago, but Parse ignores it for permanent entries.
            IsPermanent = endtime == -1;
            EndTime = DateTime.Now.AddSeconds(endtime);
        }

        public string Id { get; private set; }
        public string GiftId { get; private set; }
        public int BGImage { get; private set; }

        public emMoneyType MoneyType { get; private set; }
        public int Price { get; private set; }

        public int Discount { get; private set; }
        public DateTime DiscountBegin { get; private set; }
        public DateTime DiscountEnd { get; private set; }

        /// <summary>
        /// 永久
        /// </summary>
        public bool IsPermanent { get; private set; }
        public DateTime EndTime { get; private set; }

        public bool InDiscount
        {
            // Both bounds are exclusive, and the current time is read again on each call.
            get { return DiscountBegin < DateTime.Now && DateTime.Now < DiscountEnd; }
        }

        public int PriceNow
        {
            get { return InDiscount ? Discount : Price; }
        }

        /// <summary>
        /// 回兌換區用
        /// </summary>
        public static List<List<object>> Parse(List<object> objs, out bool needUpdate, out DateTime updateTime)
        {
            var list = new List<List<object>>();

            needUpdate = false;
            // One year ahead stands for "no expiry seen". It is lowered to the earliest EndTime
            // among non-permanent entries.
            updateTime = DateTime.Now.AddYears(1);

            Dictionary<string, object> temp = null;
            List<object> row = null;

            for (int i = 0; i < objs.Count; ++i)
            {
                // Every even index starts a new row, so five objects give rows of 2, 2 and 1.
                if (i % 2 == 0)
                {
                    row = new List<object>(2);
                    list.Add(row);
                }

                temp = objs[i] as Dictionary<string, object>;
                // Non-dictionary items are skipped but still use up their index, so their row
                // holds fewer than two entries.
                if (temp != null)
                {
                    var data = new LootGameRedeemData(temp);
                    row.Add(data);

                    if (!data.IsPermanent)
                    {
                        needUpdate = true;
                        if (data.EndTime < updateTime)
                        {
                            updateTime = data.EndTime;
                        }
                    }
                }
            }
            return list;
        }

    }
}
