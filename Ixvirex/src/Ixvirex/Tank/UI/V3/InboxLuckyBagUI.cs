/*
 * Parses claim rewards into LuckyBagInfo records and shows them in a pooled list of
 * InboxLuckyBagItem cells. InboxLogic calls OpenUI with the reward objects from a successful
 * claim, and each object is read as a string-keyed dictionary. ShowLuckyBag hides every cell, then
 * takes a free cell or makes a new one for each reward, fills it, and enables the canvas and
 * raycasting. Tapping the background only disables the canvas and raycasting; the cells stay as
 * they are until the next open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 收件匣的獎勵與物品不只一個時,由此來顯示多個獎勵物品
    /// </summary>
    public class InboxLuckyBagUI : MonoBehaviour
    {
        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycasterEx m_GraphicEx;
        [SerializeField] private GameObject         m_ContentPanel;
        [SerializeField] private GameObject         m_LuckyBagItemPrefab;
        [SerializeField] private Button             m_Background;

        #region privete var
        private List<InboxLuckyBagItem> mBagItemList = new List<InboxLuckyBagItem>();
        #endregion

        #region Unity Func
        private void Awake()
        {
            m_Background.onClick.AddListener(CloseUI);
        }

        private void OnDestroy()
        {
            m_Background.onClick.RemoveListener(CloseUI);
        }

        #endregion

        #region public func
        /// <summary>
        /// One parsed reward. ItemTime is -1 when the data has no item_time.
        /// </summary>
        public class LuckyBagInfo
        {
            public string ItemID;               // item id
            public int ItemTime;                // item time
            public int ItemType;                // item type
            public int ItemNum;                 // item num
        }
        /// <summary>
        /// To open inbox lucky bag UI
        /// </summary>
        public void OpenUI(object[] objs)
        {
            List<LuckyBagInfo> itemList = new List<LuckyBagInfo>();
            for (int i = 0; i < objs.Length; i++)
            {
                LuckyBagInfo info = new LuckyBagInfo();
                var rewardInfo = objs[i] as Dictionary<string, object>;
                info.ItemID = Utility.GetStringValue(rewardInfo, "item_id");
                // The default -1 makes a missing time count as no time, since ShowLuckyBag shows
                // days only for values above 0.
                info.ItemTime = Utility.GetIntValue(rewardInfo, "item_time",-1);
                info.ItemType = Utility.GetIntValue(rewardInfo, "item_type");
                info.ItemNum = Utility.GetIntValue(rewardInfo, "item_num");
                itemList.Add(info);
            }
            
            ShowLuckyBag(itemList);
        }

        /// <summary>
        /// To close inbox lucky bag UI
        /// </summary>
        public void CloseUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
        }
        #endregion

        #region private func
        private void ShowLuckyBag(List<LuckyBagInfo> itemList)
        {
            // 先全部hide,再show出需要的
            for (int i = 0; i < mBagItemList.Count; i++)
            {
                mBagItemList[i].Hide();
            }

            for (int j = 0; j < itemList.Count; j++)
            {
                InboxLuckyBagItem bagItem = GetLuckyBagItem();
                if (bagItem != null)
                {
                    bagItem.Show();

                    // Timed rewards show their day count instead of the quantity. ItemTime 7 with
                    // ItemNum 1 shows 7 in the day format; ItemTime -1 with ItemNum 3 shows "X 3".
                    bool isShowDay =itemList[j].ItemTime>0;
                    bool isDriver = itemList[j].ItemType == 10;		//10 driver
                    int showNum = isShowDay ? itemList[j].ItemTime : itemList[j].ItemNum;

                    bagItem.SetInfo(itemList[j].ItemID, showNum, isShowDay, isDriver);
                }
            }

            ShowUI(true);
        }

        private InboxLuckyBagItem GetLuckyBagItem()
        {
            // Cells hidden at the start of ShowLuckyBag are found again here, so the pool grows
            // only when a bag has more rewards than any earlier one. With 3 pooled cells and 5
            // rewards, 3 are reused and 2 created.
            InboxLuckyBagItem bagItem = mBagItemList.Find(b => b.isActive == false);
            if (bagItem == null)
            {
                bagItem = CreateNewItem();
            }
            return bagItem;
        }

        private InboxLuckyBagItem CreateNewItem()
        {
            InboxLuckyBagItem bagItem = null;
            GameObject obj = uGUITools.AddPrefab(m_ContentPanel, m_LuckyBagItemPrefab);
            if (obj != null)
            {
                // A new cell reports isActive false until Show runs. ShowLuckyBag must therefore
                // call Show on each cell before requesting the next one; otherwise Find would
                // return the same cell again.
                bagItem = obj.GetComponent<InboxLuckyBagItem>();
                mBagItemList.Add(bagItem);
            }
            return bagItem;
        }
        #endregion
    }
}
