/*
 * Holds one coupon offer: its expiry time, gift id, localization keys for content and description,
 * shop tip, background icon name, gold and coin amounts, and whether it pops up by itself. It is
 * built either from explicit values or from a string list of ten entries.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    public class CouponData
    {
        /// <summary>顯示自動彈出到介面上</summary>
        public bool AutoShow = false;
        /// <summary>優惠到期時間</summary>
        public DateTime FinishTime = DateTime.Now;
        public string GiftID = string.Empty;
        public string Content = string.Empty;
        public string Description = string.Empty;
        /// <summary>顯示在商城上的提示(不需行為)</summary>
        public string CouponTip = string.Empty;
        /// <summary>背景圖的檔名(檔放在.../Resources/Texture/c_gift_banner/default/JPG/)</summary>
        public string BgIcon = string.Empty;
        /// <summary>
        /// Both start at -1 until a constructor assigns them; the list constructor passes 0 as its
        /// parse default instead.
        /// </summary>
        public int Gold = -1;
        public int Coin = -1;
        /// <summary>(Not Use)</summary>
        public string Banner = string.Empty;


        public CouponData(DateTime finishTime, string giftID, string content, string description,
            string couponTip, string bgIcon, int gold, int coin, bool autoShow, string banner)
        {
            FinishTime = finishTime;
            GiftID = giftID;
            Content = content;
            Description = description;
            CouponTip = couponTip;
            BgIcon = bgIcon;
            Gold = gold;
            Coin = coin;
            AutoShow = autoShow;
            Banner = banner;
        }

        public CouponData(List<string> list)
        {
            // list[0] is a number of seconds from now, so "3600" expires one hour after this
            // object is built; the list needs entries at indexes 0 to 9.
            FinishTime = DateTime.Now.AddSeconds(Utility.ConvertToInt32(list[0], 0));
            GiftID = Utility.ConvertToString(list[1], string.Empty);
            Content = Utility.ConvertToString(list[2], string.Empty);
            Description = Utility.ConvertToString(list[3], string.Empty);
            CouponTip = Utility.ConvertToString(list[4], string.Empty);
            BgIcon = Utility.ConvertToString(list[5], string.Empty);
            // In the list, coin comes before gold, the reverse of the other constructor's
            // parameter order.
            Coin = Utility.ConvertToInt32(list[6], 0);
            Gold = Utility.ConvertToInt32(list[7], 0);
            // Only a value of 1 turns AutoShow on; 1 is also the default passed in, so an
            // unreadable entry turns it on as well.
            AutoShow = Utility.ConvertToInt32(list[8], 1) == 1;
            Banner = Utility.ConvertToString(list[9], string.Empty);
        }
    }
}
