/*
 * Draws one reward tier on the loot-game leaderboard. The shared LootGameLeaderboard.NowPageType
 * decides whether the tier is shown as a rank, rarity or win-chance reward. It also decides which
 * title container is visible and how data.Title becomes a sprite name. The tile then rebuilds its
 * gift list, cloning one LootGameGiftItem per gift id under m_RewardContent. The page type is read
 * only when Refresh runs, so tiles drawn before a page switch keep the old layout until refreshed.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGameRewardItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField]
        private RectTransform m_RankTitleContainer;
        [SerializeField]
        private Text m_RankText;
        [SerializeField]
        private Image m_RankIcon;

        [SerializeField]
        private RectTransform m_RareTitleContainer;
        [SerializeField]
        private Text m_RareText;
        [SerializeField]
        private Image m_RareIcon;

        [SerializeField]
        private RectTransform m_PrecentTitleContainer;
        [SerializeField]
        private Text m_PrecentText;
        [SerializeField]
        private Image m_PrecentIcon;


        [SerializeField]
        private Text m_ScoreText;

        [SerializeField]
        private RectTransform m_RewardContent;
        [SerializeField]
        private GameObject m_RewardItemPrefab;

        private string[] PERCENT_IMG = { "LootGame-icon_percentage_5", "LootGame-icon_percentage_10",
            "LootGame-icon_percentage_15", "LootGame-icon_percentage_20", "LootGame-icon_percentage_25",
            "LootGame-icon_percentage_50", "LootGame-icon_percentage_80" };
        public static string[] RARE_IMG = { "LootGame-icon_range_SSS", "LootGame-icon_range_SS", "LootGame-icon_range_S", "LootGame-icon_range_A",
            "LootGame-icon_range_B", "LootGame-icon_range_C", "LootGame-icon_range_D", "LootGame-icon_range_E", "LootGame-icon_range_F" };

        /// <summary>
        /// Localization keys whose texts serve as format strings for the tier title on each page
        /// type.
        /// </summary>
        public const string RANK_REWARD_TITLE = "loot087";
        public const string RANGE_REWARD_TITLE = "loot088";
        public const string PERCENT_REWARD_TITLE = "loot089";
        public const string RANK_IMG = "LootGame-icon_rank_{0:D2}";

        public int VirtualScrollItemIndex { get; set; }

        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // Items that are not LootGameGiftData arrive as null, and Refresh then only logs an
            // error.
            Refresh(backingListItem as LootGameGiftData);
        }


        public void Refresh(LootGameGiftData data)
        {
            if (data == null)
            {
                Debug.LogError("LootGameGiftItem Data is Null ");
                return;
            }

            // For each of the three page types, exactly one title container is active. For any
            // other page type all three stay hidden and the switch draws nothing.
            Utility.SetActive(m_RankTitleContainer, LootGameLeaderboard.NowPageType == LootGameLeaderboard.PageType.RankReward);
            Utility.SetActive(m_RareTitleContainer, LootGameLeaderboard.NowPageType == LootGameLeaderboard.PageType.RangeReward);
            Utility.SetActive(m_PrecentTitleContainer, LootGameLeaderboard.NowPageType == LootGameLeaderboard.PageType.PercentReward);
            string title = data.Title;

            switch (LootGameLeaderboard.NowPageType)
            {
                case LootGameLeaderboard.PageType.RankReward:
                    m_RankText.text = string.Format(Localization2.GetLang(RANK_REWARD_TITLE), title);
                    // The title must be an integer string: "3" becomes "LootGame-icon_rank_03",
                    // and a non-numeric title makes int.Parse throw.
                    UGUISpriteTool.ChangerSprite(m_RankIcon, string.Format(RANK_IMG, int.Parse(title)));
                    m_RankIcon.SetNativeSize();
                    break;
                case LootGameLeaderboard.PageType.RangeReward:
                    // Rarity rows show the glory point in the text and append the title unchanged,
                    // so "S" loads "LootGame-icon_range_S".
                    m_RareText.text = string.Format(Localization2.GetLang(RANGE_REWARD_TITLE), data.GloryPoint);
                    UGUISpriteTool.ChangerSprite(m_RareIcon, "LootGame-icon_range_" + title);
                    m_RareIcon.SetNativeSize();
                    break;
                case LootGameLeaderboard.PageType.PercentReward:
                    m_PrecentText.text = string.Format(Localization2.GetLang(PERCENT_REWARD_TITLE), title);
                    // Parsing removes leading zeros, so "05" loads "LootGame-icon_percentage_5".
                    UGUISpriteTool.ChangerSprite(m_PrecentIcon, "LootGame-icon_percentage_" + int.Parse(title));
                    m_PrecentIcon.SetNativeSize();
                    break;
            }

            // The score shows only on rarity pages with a positive glory point, but its text is
            // set even when hidden.
            Utility.SetActive(m_ScoreText, data.GloryPoint > 0 && LootGameLeaderboard.NowPageType == LootGameLeaderboard.PageType.RangeReward);

            m_ScoreText.text = data.GloryPoint.ToString();

            // Removes the gift tiles of the previous tier, then adds one gift tile per gift id
            // on every refresh.
            for (int i = m_RewardContent.childCount - 1; i >= 0; i--)
            {
                Transform child = m_RewardContent.GetChild(i);
                // The template is skipped because it can be a child of the content container and
                // must survive as the source for clones.
                if (child.gameObject != m_RewardItemPrefab)
                {
                    Destroy(child.gameObject);
                }
            }
            for (int i = 0; i < data.GiftBoxIds.Count; i++)
            {
                // Each clone is activated here; LootGameGiftItem.Refresh then hides it again if
                // its gift id is empty.
                LootGameGiftItem itemView = uGUITools.AddPrefab(m_RewardContent, m_RewardItemPrefab).GetComponent<LootGameGiftItem>();
                Utility.SetActive(itemView, true);

                itemView.Refresh(data.GiftBoxIds[i]);
            }

        }

    }
}
