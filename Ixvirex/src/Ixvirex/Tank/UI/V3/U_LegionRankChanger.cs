/*
 * Displays yesterday's and today's legion rank, level icon and score side by side. Initial fills
 * both columns, ShowRank enables the object and fires the "RankShow" animator trigger, and
 * ShowComplete runs the OnShowComplete callback before disabling the object again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionRankChanger : UGUIContainer
    {
        const string NOT_LEVEL = "lgn074";
        const string LEGION_LEVEL_TITLE = "lgn064";
        public Animator Animat;

        public Image YesterdayLevel;
        public Image TodayLevel;

        public Text YesterdayRankText;
        public Text YesterdayLevelTitle;
        public Text YesterdayScore;

        public Text TodayRankText;
        public Text TodayLevelTitle;
        public Text TodayScore;

        public Action OnShowComplete;

        public void Initial(string yRank, string yLv, string yScore, string tRank, string tLv, string tScore)
        {
            // An empty or "0" level hides the icon and shows the no-level text. Otherwise the icon
            // sprite is "LegionRank-icon_" plus the level, e.g. "3" gives "LegionRank-icon_3".
            if (string.IsNullOrEmpty(yLv) || yLv == "0")
            {
                YesterdayLevel.enabled = false;
                YesterdayLevelTitle.text = Localization2.Localize(NOT_LEVEL);
            }
            else
            {
                YesterdayLevel.enabled = true;
                YesterdayLevel.ChangerSprite("LegionRank-icon_" + yLv);
                YesterdayLevelTitle.text = Localization2.Localize(LEGION_LEVEL_TITLE);
            }

            // The rank label is hidden when no rank string is given.
            YesterdayRankText.enabled = !string.IsNullOrEmpty(yRank);
            YesterdayRankText.text = yRank;
            YesterdayScore.text = yScore;

            if (string.IsNullOrEmpty(tLv) || tLv == "0")
            {
                TodayLevel.enabled = false;
                TodayLevelTitle.text = Localization2.Localize(NOT_LEVEL);
            }
            else
            {
                TodayLevel.enabled = true;
                TodayLevel.ChangerSprite("LegionRank-icon_" + tLv);
                TodayLevelTitle.text = Localization2.Localize(LEGION_LEVEL_TITLE);
            }

            TodayRankText.enabled = !string.IsNullOrEmpty(tRank);
            TodayRankText.text = tRank;
            TodayScore.text = tScore;
        }

        public void ShowRank()
        {
            ObjectEnable = true;
            Animat.SetTrigger("RankShow");
        }

        public void ShowComplete()
        {
            // The callback runs before the object is disabled, while the panel is still active.
            if (OnShowComplete != null) OnShowComplete();
            ObjectEnable = false;
        }

    }
}
