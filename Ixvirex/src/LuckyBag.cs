using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// The DFGUI inbox's list of what a received lucky bag held, one row per item: its name and
/// its count, or its days for a timed item. The uGUI inbox's counterpart is InboxLuckyBagUI.
/// </summary>
public class LuckyBag : MonoBehaviour
{
    public dfPanel ThisPanel;
    public dfScrollPanel ItemPanel;
    public dfLabel ItemPrefab;

    private List<dfLabel> mItems = new List<dfLabel>();

    /// <summary>Each entry is a dictionary with item_id, item_num and item_time (days, absent for untimed items).</summary>
    public void Refresh(object[] objs)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            if (i == mItems.Count)
            {
                mItems.Add(ItemPanel.AddPrefab(ItemPrefab.gameObject) as dfLabel);
            }
            var item = objs[i] as Dictionary<string, object>;
            int days = Utility.GetIntValue(item, "item_time", -1);
            string amount = days > 0 ? string.Format(dfGuiTools.GetLang("inf096"), days) : string.Format("X{0}", Utility.GetIntValue(item, "item_num"));
            mItems[i].Text = dfGuiTools.GetLang(Utility.GetStringValue(item, "item_id")) + " " + amount;
            mItems[i].Show();
        }
        for (int i = objs.Length; i < mItems.Count; i++)
        {
            mItems[i].Hide();
        }
        ThisPanel.Show();
        ThisPanel.BringToFront();
    }

    /// <summary>True when the list was open and is now closed.</summary>
    public bool Close()
    {
        if (!ThisPanel.IsVisible)
        {
            return false;
        }
        ThisPanel.Hide();
        return true;
    }
}
