/*
 * Shows one daily-bonus reward from the inbox table. The label shows a day count, a VIP-time text
 * or a quantity, next to a 100x100 icon.
 */
using UnityEngine;
using Ixvirex;

public class DayBounsItemBox : MonoBehaviour {
    public dfPanel ThisPanel;
    public dfLabel ItemLabel;
    public dfTextureSprite ItemIcon;

    public void SetItemBox(string itemID)
    {
        ThisPanel.Show();

        if (GameDataDownloader.InboxData.ContainsKey(itemID))
        {
            var prefix = GameDataDownloader.InboxData[itemID];
            int day;
            // Time goes through its string form; text that does not parse leaves day at 0.
            int.TryParse(prefix.Time.ToString(), out day);
            string content;
            // E.g. day 3 fills inf096 with 3; Num -1 with day -1 gives inf050; otherwise Num 5
            // shows "X5".
            if (day > 0) {
                content = string.Format(dfGuiTools.GetLang("inf096"), day);
            } else if (prefix.Num == -1 && day == -1) { // vip時間
                content = dfGuiTools.GetLang("inf050");
            } else {
                content = string.Format("X{0}", prefix.Num);
            }
            ItemLabel.Text = content;
            Ixvirex.CommonTools.AddIconTexture(ItemIcon, prefix.BigIcon, Vector2.one * 100);
        }
        else
        {
            // An unknown ID leaves the label and icon as they were.
            Debug.LogError("沒有這項禮物編號 : " + itemID);
        }
    }
}
