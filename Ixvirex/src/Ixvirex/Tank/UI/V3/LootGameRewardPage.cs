/*
 * Fills the loot game leaderboard's reward page, which holds one panel for each of the rank, range
 * and percent reward tabs. Refresh picks the panel for LootGameLeaderboard.NowPageType, shows only
 * that panel and points the shared ScrollRect at it. Reward rows are created from the prefab only
 * the first time a tab gets rows. mDic remembers the rows for each tab, and later calls for that
 * tab just reshow the panel and ignore the passed list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGameRewardPage : UGUIContainer
    {
        [SerializeField]
        private RectTransform m_RankPanel;

        [SerializeField]
        private RectTransform m_RangePanel;

        [SerializeField]
        private RectTransform m_PercentPanel;

        [SerializeField]
        private ScrollRect m_DragScroll;

        [SerializeField]
        private GameObject m_ItemPrefab;

        /// <summary>
        /// Rows created for each tab. A tab's key is added only when its first row is made, so an
        /// empty first list leaves the tab to be filled on a later call.
        /// </summary>
        private Dictionary<LootGameLeaderboard.PageType, List<LootGameRewardItem>> mDic = new Dictionary<LootGameLeaderboard.PageType, List<LootGameRewardItem>>();

        public void Refresh(List<LootGameGiftData> list)
        {
            // Read before any rows are added, so a tab counts as new until it has at least one
            // row.
            bool firstRefresh = !mDic.ContainsKey(LootGameLeaderboard.NowPageType);
            RectTransform nowContent = null;
            switch (LootGameLeaderboard.NowPageType)
            {
                case LootGameLeaderboard.PageType.RankReward:
                    nowContent = m_RankPanel;
                    break;
                case LootGameLeaderboard.PageType.RangeReward:
                    nowContent = m_RangePanel;
                    break;
                case LootGameLeaderboard.PageType.PercentReward:
                    nowContent = m_PercentPanel;
                    break;
            }

            // All three panels are hidden first so only the current tab stays visible.
            Utility.SetActive(m_RankPanel, false);
            Utility.SetActive(m_RangePanel, false);
            Utility.SetActive(m_PercentPanel, false);

            Utility.SetActive(nowContent, true);
            m_DragScroll.enabled = true;

            m_DragScroll.vertical = true;

            // The ScrollRect is shared, so its content must follow the visible panel or dragging
            // would move a hidden one.
            m_DragScroll.content = nowContent;
            if (firstRefresh)
            {
                
                for (int i = 0; i < list.Count; i++)
                {
                    // Each row is a new prefab instance under the tab's panel, shown and then
                    // filled with its LootGameGiftData.
                    LootGameRewardItem itemCache = uGUITools.AddPrefab(nowContent, m_ItemPrefab).GetComponent<LootGameRewardItem>();
                    Utility.SetActive(itemCache, true);
                    itemCache.Refresh(list[i]);
                    if (!mDic.ContainsKey(LootGameLeaderboard.NowPageType))
                    {
                        mDic.Add(LootGameLeaderboard.NowPageType, new List<LootGameRewardItem>());
                    }

                    mDic[LootGameLeaderboard.NowPageType].Add(itemCache);
                }
            }    
        }
    }
}
