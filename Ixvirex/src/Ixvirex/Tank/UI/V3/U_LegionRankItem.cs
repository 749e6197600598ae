/*
 * A virtual-scroll tile that shows one legion's rank, name, score and level icon from a
 * LegionData. The scroller hands over row data as an object, and Refresh skips anything that isn't
 * a LegionData, which leaves the old text in place.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionRankItem : UGUIContainer, IUGUIVirtualScrollingTile
    {
        public Text RankText;
        public Text LegionName;
        public Image Level;
        public Text Score;

        public int VirtualScrollItemIndex { get; set; }
        public void OnScrollPanelItemVirtualize(object data)
        {
            Refresh(data as LegionData);
        }

        public void Refresh( LegionData info )
        {
            if (null != info)
            {
                // Rank 0 shows localized text instead of a "#n" number.
                RankText.text = (0 == info.Rank) ? Localization2.Localize("rak021") : string.Format("#{0}", info.Rank);
                LegionName.text = info.Name;
                Score.text = info.Score.ToString();
                // A missing or "0" level hides the icon; otherwise the sprite name embeds the
                // level, so "3" loads "LegionRank-icon_3s".
                if (string.IsNullOrEmpty(info.Level) ||
                    info.Level == "0")
                {
                    Level.enabled = false;
                }
                else
                {
                    Level.enabled = true;
                    UGUISpriteTool.ChangerSprite(Level, string.Format("LegionRank-icon_{0}s", info.Level));
                }
            }
        }
    }
}
