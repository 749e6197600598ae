/*
 * Fills one leaderboard reward row with a rank-range label and the gift's icon, optional name, and
 * amount or duration. SetConditionReward formats the condition and looks up the reward through
 * IGroup. The static FillRewardInfo does the drawing and is also used by Milestone. Start records
 * the texture's starting size and adds a hidden detail icon on the reward texture. Clicking the
 * texture opens item details only for lucky-bag gifts, and mGiftId ties that click to the latest
 * reward.
 */
using UnityEngine;
using System;
using Ixvirex;

namespace Ixvirex.Tank.UI.Leaderboard
{
    public class Group : MonoBehaviour
    {
        [AutoReference("GroupConditionLabel")]
        public dfLabel ConditionLabel;

        [AutoReference("GroupRewardItemLabel")]
        public dfLabel RewardItemLabel;

        [AutoReference("GroupRewardAmountLabel")]
        public dfLabel RewardAmountLabel;

        [AutoReference("GroupRewardTexture")]
        public dfTextureSprite RewardTexture;


        dfSprite mItemDeatilIcon;
        Vector2 mTextureSize;
        /// <summary>
        /// Prefixes of gift texture ids whose localized name is shown. FillRewardInfo matches them
        /// with StartsWith.
        /// </summary>
        public static readonly string[] DECORATION_OR_TANK = new string[] { "5", "6", "7", "9" };

        void Start()
        {
            // Stored once, so every reward icon is drawn at the sprite's starting size.
            mTextureSize = RewardTexture.Size;

            CreateItemDetailObject();
        }
        void CreateItemDetailObject()
        {
            // The detail icon sits at a fixed offset inside the reward texture and stays hidden
            // until a lucky-bag reward is set.
            mItemDeatilIcon = RewardTexture.AddPrefab(Resources.Load("Prefab/ItemDetailIcon") as GameObject) as dfSprite;
            mItemDeatilIcon.RelativePosition = new Vector3(110f, 110f, 0);
            mItemDeatilIcon.Hide();
            RewardTexture.Click += OnItemDeatil;
        }
        void OnItemDeatil(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // mGiftId is null until a reward lookup has run, so clicks before that do nothing.
            if (!string.IsNullOrEmpty(mGiftId) && Information.IsLuckyBag(mGiftId))
            {
                ItemDetail.OpenDeatail(Information.GetGiftInfoMsg(mGiftId),false);
            }
        }
        string mGiftId;
        public void SetConditionReward(IGroup group, string conditionString, int league, int groupIndex)
        {
            // A condition such as "4~10" becomes "#4~#10", and anything else, such as "3", becomes
            // "#3". Only the first two parts of the split are used.
            if (conditionString.Contains("~"))
            {
                string[] rankNumbers = conditionString.Split('~');

                ConditionLabel.Text = string.Format("#{0}~#{1}", rankNumbers[0], rankNumbers[1]);
            }
            else
            {
                ConditionLabel.Text = "#" + conditionString;
            }

            int number, days;
            // The out parameter writes mGiftId even on failure. On failure the widgets keep
            // whatever they showed before.
            if (group.TryGetGroupReward(league, groupIndex, out mGiftId, out number, out days))
            {
                FillRewardInfo(mGiftId, number, days, RewardTexture, mTextureSize, RewardItemLabel, RewardAmountLabel);

                // The icon is created in Start, so it can be null when a row is filled earlier.
                if (mItemDeatilIcon != null)
                {
                    mItemDeatilIcon.IsVisible = Information.IsLuckyBag(mGiftId);
                }
            }
        }

        /// <summary>
        /// 填充獎品資訊
        /// </summary>
        public static void FillRewardInfo(string giftId, int number, int days, dfTextureSprite texture, Vector2 textureSize, dfLabel itemLabel, dfLabel amountLabel)
        {
            string giftTexture = Information.GetGiftTextureId(giftId);
            CommonTools.AddIconTexture(texture, giftTexture, textureSize);

            bool check = Array.Exists(DECORATION_OR_TANK, id => giftTexture.StartsWith(id));
            itemLabel.IsVisible = check;
            if (check)
            {
                itemLabel.Text = Localization2.GetLang(giftTexture);
            }

            // A days value of -1 means a count: number 3 shows "3". Otherwise days 7 shows "7"
            // followed by the localized "inf051" text, and number is not shown.
            if (days == -1)
            {
                amountLabel.Text = number.ToString();
            }
            else
            {
                amountLabel.Text = days.ToString() + Localization2.GetLang("inf051");
            }
        }

    }
}
