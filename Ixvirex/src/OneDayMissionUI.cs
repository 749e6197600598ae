/*
 * Shows the daily mission's progress, its reward boxes and a reset timer, or a completed state
 * once the count reaches its maximum. When the timer ends it asks the server for fresh mission
 * info, which is expected to call SetOneDayMissionUI again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;

public class OneDayMissionUI : MonoBehaviour
{
    public dfScrollPanel ItemBoxPanel;
    public DayBounsItemBox ItemBoxPrefab;
    public dfLabel TimerTitleLabel;
    public CountdownLabel TimerLabel;
    public dfSlider ProgressSlider;
    public dfLabel ProgressNum;
    public dfLabel CompleteLabel;
    public dfLabel TakeAResetLabel;

    private List<DayBounsItemBox> mItemBoxs = new List<DayBounsItemBox>();

    public void SetOneDayMissionUI(MissionVO.DayMissionData data)
    {
        // Null data leaves the panel unchanged.
        if (data != null)
        {
            // E.g. Num 5 with MaxNum 5 counts as complete and hides the timer and slider.
            UIStat(data.MaxNum <= data.Num);
            CreateItemBox(data.Items);
            TimerLabel.Countdown((int)data.Timer, ResetMission);
            ProgressSlider.MaxValue = data.MaxNum;
            ProgressSlider.Value = data.Num;
            ProgressNum.Text = data.Num + "/" + data.MaxNum;
        }
    }

    private void ResetMission()
    {
        NetworkManager.Instance.WriteSocket("get_day_mission_info");
    }

    /// <summary>
    /// Reuses boxes made for earlier calls and adds prefabs only past the pooled count; e.g. 3
    /// items then 2 refills the first two and leaves the third as it was.
    /// </summary>
    private void CreateItemBox(List<object> obj)
    {
        var itemBoxIndex = 0;
        foreach (var str in obj)
        {
            DayBounsItemBox itemBox;
            if (itemBoxIndex >= mItemBoxs.Count)
            {
                itemBox = ItemBoxPanel.AddPrefab(ItemBoxPrefab.gameObject).GetComponent<DayBounsItemBox>();
                mItemBoxs.Add(itemBox);
            }
            else
            {
                itemBox = mItemBoxs[itemBoxIndex];
            }
            itemBox.SetItemBox(str.ToString());
            itemBoxIndex++;
        }
    }

    private void UIStat(bool isComplete)
    {
        CompleteLabel.IsVisible = isComplete;
        TakeAResetLabel.IsVisible = isComplete;

        TimerLabel.IsVisible = !isComplete;
        TimerTitleLabel.IsVisible = !isComplete;
        ProgressSlider.IsVisible = !isComplete;
    }
}
