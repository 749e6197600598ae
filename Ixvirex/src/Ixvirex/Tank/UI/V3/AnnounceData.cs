/*
 * Holds one announcement entry built from a positional list, with one field per list slot.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;

    public class AnnounceData
    {
        public int AnnounceId;

        public int Type;

        public int Order;

        public AchievementLink.Link UrlType;

        public string Title;

        public string Message;

        public string PicInfo;

        public string TabText;

        public string BtnText;

        public string BtnUrl;

        /// <summary>
        /// Slots are read by fixed position: 0 type, 1 order, 2 to 4 title, message and picture, 5
        /// link type cast to AchievementLink.Link, 6 to 8 tab text, button text and URL, and 9 the
        /// id. Text fields fall back to empty strings.
        /// </summary>
        public AnnounceData(List<object> list)
        {
            Type = Utility.GetIntValue(list, 0);
            Order = Utility.GetIntValue(list, 1);
            Title = Utility.GetStringValue(list, 2, string.Empty);
            Message = Utility.GetStringValue(list, 3, string.Empty);
            PicInfo = Utility.GetStringValue(list, 4, string.Empty);
            UrlType = (AchievementLink.Link)Utility.GetIntValue(list, 5);
            TabText = Utility.GetStringValue(list, 6, string.Empty);
            BtnText = Utility.GetStringValue(list, 7, string.Empty);
            BtnUrl = Utility.GetStringValue(list, 8, string.Empty);
            AnnounceId = Utility.GetIntValue(list, 9);
        }
    } // AnnounceData
}
