/*
 * Keeps the client-side list of storehouse items and updates it from server events: Awake
 * subscribes handlers on Client.Instance and OnDestroy removes them. A full info message replaces
 * the list, get-item messages add or top up entries, and sell and expiry messages lower amounts or
 * clear isAlive instead of removing entries. Callers query usable items through the Get methods,
 * and RefreshAllItem purges entries that are no longer usable. SellItem only writes a command to
 * the socket and does not touch the list itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    public class Storage : MonoSingleton<Storage>
    {
        public Storage()
        {
            // The list is readonly and created here, so it exists before any handler subscribed in
            // Awake can fill it, and it is only ever cleared, never replaced.
            mAllItemData = new List<ItemData>();
        }

        protected override void Awake()
        {
            base.Awake();

            // listener
            Client.Instance.OnStoreHouseInfo += Instance_OnStoreHouseInfo;
            Client.Instance.PreUpdateOnSellItem += Instance_PreUpdateOnSellItem;
            Client.Instance.OnStoreHouseGetItem += Instance_OnStoreHouseGetItem;
            Client.Instance.OnStoreHouseCheckExpire += Instance_OnStoreHouseCheckExpire;
        }

        void Start()
        {

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnStoreHouseInfo -= Instance_OnStoreHouseInfo;
            Client.Instance.PreUpdateOnSellItem -= Instance_PreUpdateOnSellItem;
            Client.Instance.OnStoreHouseGetItem -= Instance_OnStoreHouseGetItem;
            Client.Instance.OnStoreHouseCheckExpire -= Instance_OnStoreHouseCheckExpire;
        }

        /// <summary>
        /// 取的玩家持有道具的資訊
        /// </summary>
        /// <param name="serialId"></param>
        public ItemData GetUsableItem(string serialId)
        {
            // Returns the first matching entry or null; an entry with the right serial that is not
            // usable is skipped.
            return mAllItemData.Find(i => i.SerialId == serialId && i.isUsable);
        }

        /// <summary>
        /// 取得現有所有可用的道具
        /// </summary>
        public List<ItemData> GetUsableItemList()
        {
            // FindAll builds a new list, but its elements are the same ItemData objects held here,
            // so changing one changes the stored entry.
            return mAllItemData.FindAll(i =>
            {
                bool isTrue = true;
                return i.isUsable == isTrue;
            });
        }

        /// <summary>
        /// 依照itemId 取得可用的道具List
        /// </summary>
        /// <param name="itemId"></param>
        public List<ItemData> GetUsableItemListFromItemId(string itemId)
        {
            return mAllItemData.FindAll(i =>
            {
                return i.isUsable && i.ItemId == itemId;
            });
        }

        /// <summary>
        /// 販賣物品
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="sellNum"></param>
        public void SellItem(string serialId, string itemId, int sellNum)
        {
            // Each argument, sellNum included, is written as a double-quoted string inside a
            // bracketed array: serial a1, item b2 and 3 give storehouse_sellItem ["a1", "b2",
            // "3"]; a null string formats as empty.
            NetworkManager.Instance.WriteSocket(string.Format("storehouse_sellItem [\"{0}\", \"{1}\", \"{2}\"]", EscapeArgument(serialId), EscapeArgument(itemId), sellNum));
        }

        private static string EscapeArgument(string value)
        {
            // Backslashes are doubled before quotes are escaped; the other order would also double
            // the backslashes just added in front of quotes. Example: x"y becomes x\"y.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// 使用物品
        /// </summary>
        /// <param name="serialId"></param>
        public void UseItem(string serialId)
        {

        }

        /// <summary>
        /// 更新倉儲內所有道具
        /// </summary>
        public void RefreshAllItem()
        {
            // Matches are gathered first and removed afterwards, so the list is not changed while
            // it is being scanned.
            List<ItemData> removeItems = mAllItemData.FindAll(i =>
                {
                    return !i.isUsable;
                });
            foreach (var item in removeItems)
            {
                mAllItemData.Remove(item);
            }
        }

        private readonly List<ItemData> mAllItemData;

        #region socket_process
        private void Instance_OnStoreHouseInfo(List<object> obj)
        {
            // A full info message replaces every entry, dropping anything added or flagged since
            // the previous one.
            mAllItemData.Clear();
            mAllItemData.AddRange(ItemData.Parse(obj));
        }

        private void Instance_PreUpdateOnSellItem(string serialId, int sellNum, string errMsg)
        {
            ItemData itemData = mAllItemData.Find(i => i.SerialId == serialId);
            if (itemData != null)
            {
                // Amount only drops while more remains than is sold: amount 5, sell 3 leaves 2;
                // selling 5 or more keeps Amount at 5 and clears isAlive.
                if (itemData.Amount > sellNum)
                {
                    itemData.Amount -= sellNum;
                }
                else
                {
                    itemData.isAlive = false;
                }
            }
        }

        private void Instance_OnUseItemUpdate(List<object> objList)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                // Each element is expected to be a two-item list of serial and used amount; any
                // other shape is skipped.
                var list = Utility.GetListValue<object>(objList, i, null);
                if (list != null && list.Count == 2)
                {
                    var serialId = Utility.GetStringValue<object>(list, 0);
                    var usedAmount = Utility.GetIntValue<object>(list, 1);
                    ItemData itemData = mAllItemData.Find(t => t.SerialId == serialId);
                    if (itemData != null)
                    {
                        // Same rule as selling: amount 4 with 1 used leaves 3, while 4 used clears
                        // isAlive.
                        if (itemData.Amount > usedAmount)
                        {
                            itemData.Amount -= usedAmount;
                        }
                        else
                        {
                            itemData.isAlive = false;
                        }
                    }
                }
            }
        }

        private void Instance_OnStoreHouseGetItem(List<object> list)
        {
            // Payload positions: 0 serial, 1 item id, 2 amount, 3 expiry time.
            string sid = Utility.GetStringValue<object>(list, 0);
            string itemId = Utility.GetStringValue<object>(list, 1);
            int amount = Utility.GetIntValue<object>(list, 2);
            int expiredTime = Utility.GetIntValue<object>(list, 3);

            ItemData itemData = mAllItemData.Find(i => i.SerialId == sid);
            // An existing serial is topped up and revived, and the message's item id and expiry
            // are ignored for it; an unknown serial gets a new entry.
            if (itemData != null)
            {
                itemData.Amount += amount;
                itemData.isAlive = true;
            }
            else
            {
                mAllItemData.Add(new ItemData(sid, itemId, amount, expiredTime));
            }
        }

        private void Instance_OnStoreHouseCheckExpire(List<object> objList)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                var serialId = Utility.GetStringValue<object>(objList, i);
                // Blank serials are skipped; matching entries are only flagged here, and
                // RefreshAllItem removes them later if they are then not usable.
                if (!string.IsNullOrEmpty(serialId))
                {
                    ItemData itemData = mAllItemData.Find(t => t.SerialId == serialId);
                    if (itemData != null)
                    {
                        itemData.isAlive = false;
                    }
                }
            }
        }
        #endregion
    }
}
