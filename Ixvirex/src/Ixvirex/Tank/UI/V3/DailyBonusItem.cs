/*
 * Fills one day cell of the login calendar. SetRewardInfo stores the reward data, picks the frame
 * sprite for today or another day, loads the reward icon and writes the message text according to
 * the item's time value. SetGetDone then shows or hides the claimed overlay and can play a tween.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// One day cell in the daily login calendar.
    /// </summary>
    public class DailyBonusItem : MonoBehaviour
    {
        private const string NORMAL = "DailyBouns-frame_dailyBonus.png";
        private const string SELECT = "DailyBouns-frame_dailyBonus_selected.png";
        [SerializeField]
        private RawImage m_RewardIcon;
        [SerializeField]
        private RawImage m_SmallIcon;
        [SerializeField]
        private GameObject m_GetDonePanel;
        [SerializeField]
        private RectTransform m_MessagePanel;
        [SerializeField]
        private Text m_Message;
        [SerializeField]
        private Text m_Day;
        [SerializeField]
        private Image m_Background;
        [SerializeField]
        private DaikonForge.Tween.Components.TweenVector2Property m_Tween;
        /// <summary>
        /// Holds the last item passed to SetRewardInfo and stays null until the first call.
        /// </summary>
        public LoginRewardVO.ItemVO rewardData = null;

        public void SetRewardInfo(int day, bool isToday, LoginRewardVO.ItemVO data)
        {
            rewardData = data;
            // data is read straight away, so callers must pass a non-null item.
            RewardItemType type = (RewardItemType)data.ItemType;
            // Gold boxes use a larger icon area: 180x210, against 120x120 for other items.
            Vector2 rewardSize = (type == RewardItemType.GoldBox) ? new Vector2(180, 210) : new Vector2(120, 120);

            UGUISpriteTool.ChangerSprite(m_Background, isToday ? SELECT : NORMAL);
            m_Day.text = day.ToString();
            uGUITools.UGuiLoadingIcon(m_RewardIcon, data.ItemIconID, rewardSize);
            //ItemTime:-1永久,0為消耗品,N為天數
            if (data.ItemTime == -1 || data.ItemTime == 0)
            {
                // Permanent and consumable items use the raised layout, with the message at y 10,
                // against 0.5 for timed items.
                m_MessagePanel.anchoredPosition = new Vector2(0, 10f);

                // Gold boxes show a fixed localized label without the small icon. Other items show
                // a 36x36 copy of their icon and a count, so an ItemNum of 5 gives "X 5".
                if (type == RewardItemType.GoldBox)
                {
                    Utility.SetActive(m_SmallIcon, false);
                    m_Message.text = Localization2.Localize("inf123");
                }
                else
                {
                    Utility.SetActive(m_SmallIcon, true);
                    uGUITools.UGuiLoadingIcon(m_SmallIcon, data.ItemIconID, new Vector2(36, 36));
                    m_Message.text = "X " + data.ItemNum.ToString();
                }
            }
            else if (data.ItemTime > 0)
            {
                Utility.SetActive(m_SmallIcon, false);
                m_MessagePanel.anchoredPosition = new Vector2(0, 0.5f);
                // The localized "inf096" text holds the {0} placeholder that string.Format fills
                // with the day count.
                var key = Localization2.Localize(data.ItemIconID) + System.Environment.NewLine + "<color=#ffee00>(" + Localization2.Localize("inf096") + ")</color>";
                // The item's localized name sits on the first line, with the highlighted duration
                // below it. An ItemTime below -1 matches neither branch and leaves the earlier
                // text and layout in place.
                m_Message.text = string.Format(key, data.ItemTime);
            }
        }

        public void SetGetDone(bool isGetDone, bool playAnimation = false)
        {
            m_GetDonePanel.SetActive(isGetDone);
            // The tween runs only when asked, so plain refreshes of a cell do not animate it.
            if (playAnimation)
            {
                m_Tween.Play();
            }
        }
    }//Class_End
}
