/*
 * Fills one row of the loot-game leaderboard. The virtual scroller passes each backing item
 * through OnScrollPanelItemVirtualize, which casts it to LootGameRankItemData and redraws the
 * flag, level, name, rank, top-ten icon, rarity, win chance and score. Rows are reused, so any
 * image an entry skips keeps what the previous entry drew.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 排行榜Item
    /// </summary>
    public class LootGameRankItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {

        [SerializeField]
        private Text m_RankText;
        [SerializeField]
        private Image m_Flag;
        [SerializeField]
        private Image m_Level;
        [SerializeField]
        private Text m_NickName;
        [SerializeField]
        private Image m_RankIcon;
        [SerializeField]
        private Image m_RangeIcon;
        [SerializeField]
        private Image m_PercentIcon;
        [SerializeField]
        private Text m_ScoreText;
        [SerializeField]
        private Image m_Arrow;
        [SerializeField]
        private Image m_Highlight;

        private LootGameRankItemData mData;

        public int VirtualScrollItemIndex { get; set; }

        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // A backing item of any other type casts to null, and Refresh then only logs an error.
            Refresh(backingListItem as LootGameRankItemData);
        }

        private void Refresh(LootGameRankItemData data)
        {
            if (data != null)
            {
                mData = data;
                // Highlights the row whose name equals the logged-in player's nickname.
                m_Highlight.enabled = data.Name == Client.Instance.SessionInfo.Nickname;
                UGUISpriteTool.ChangerSprite(m_Flag, data.Flag);
                // Only levels 1 to 40 get a sprite; level 7, for example, loads "lv_07". Other
                // values leave the level image unchanged.
                if (data.Lv > 0 && data.Lv <= 40)//0 is null
                {
                    UGUISpriteTool.ChangerSprite(m_Level, string.Format("lv_{0:D2}", data.Lv));
                }
                m_NickName.text = data.NameWithTag;

                // Entries with rank 0 or below show the localized "rak021" text instead of "#"
                // plus the rank.
                m_RankText.text = data.Rank > 0 ? "#" + data.Rank : Localization2.GetLang("rak021");

                // The top-ten icon shows only for FRank 1 to 10. FRank 3 loads
                // "LootGame-icon_rank_03", and SetNativeSize then fits the image to the sprite.
                bool isFRAnkVisible = data.FRank > 0 && data.FRank <= 10;
                Utility.SetActive(m_RankIcon, isFRAnkVisible);
                if (isFRAnkVisible)
                {
                    UGUISpriteTool.ChangerSprite(m_RankIcon, string.Format("LootGame-icon_rank_{0:D2}", data.FRank));
                    m_RankIcon.SetNativeSize();
                }
                // 稀有度
                LootGame.LoadRangeImg(m_RangeIcon, data.Range);
                //中獎機率
                LootGame.LoadPercentImg(m_PercentIcon, data.Percent);

                m_ScoreText.text = data.Score.ToString();
            }
            else
            {
                Debug.LogError("LootGameRankItem is Null");
            }
        }


    }
}
