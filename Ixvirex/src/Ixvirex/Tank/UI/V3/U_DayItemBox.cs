/*
 * Fills one inbox gift box from an item ID. It looks the ID up in GameDataDownloader.InboxData. A
 * found gift sets the label to a day count, a fixed text or an "X{count}" quantity, then loads the
 * gift's big icon at 100 by 100. An unknown ID deactivates the box and logs an error.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 設定信箱內容固定Box
    /// </summary>
    public class U_DayItemBox : UGUIContainer
    {        
        public Text ItemLabel;
        public RawImage ItemIcon;
        
        /// <summary>
        /// 設定item box顯示內容
        /// </summary>
        /// <param name="itemID"></param>
        public void SetItemBox(string itemID)
        {
            // IsVisible is set before the lookup, so it stays true even when the ID is missing and
            // the GameObject is deactivated below.
            IsVisible = true;
            if (GameDataDownloader.InboxData.ContainsKey(itemID))
            {
                gameObject.SetActive(true);
                InboxElement giftRawData = GameDataDownloader.InboxData[itemID];
                
                //數字非數值類型判斷(小於0代表為效期限制)
                int inbox_itemdday;
                // If parsing fails the out value is 0, so a non-numeric Time falls through to the
                // quantity branch.
                int.TryParse(giftRawData.Time.ToString(), out inbox_itemdday);
                string itemNumStr;
                // Examples: Time 7 gives inf096 formatted with 7. Time -1 with Num -1 gives
                // inf050. Time -1 with Num 3 gives "X3".
                if (inbox_itemdday > 0)
                {
                    itemNumStr = string.Format(dfGuiTools.GetLang("inf096"), inbox_itemdday);
                }
                else if (giftRawData.Num == -1 && inbox_itemdday == -1)
                {  
                    itemNumStr = dfGuiTools.GetLang("inf050");                   
                }
                else
                {
                    itemNumStr = string.Format("X{0}", giftRawData.Num);
                }

                ItemLabel.text = itemNumStr;
                uGUITools.UGuiLoadingIcon(ItemIcon, giftRawData.BigIcon, Vector2.one * 100);
            }
            else
            {
                gameObject.SetActive(false);
                Debug.LogError("沒有這項禮物編號 : " + itemID);
            }
        }
    }
}
