/*
 * Daily mission summary panel. Refresh fills the progress bar and text from a MissionVO, fills the
 * reward boxes, and starts a countdown. When the countdown ends, it asks the server for daily
 * mission info, but only if the panel is visible at that moment. InfoBtn opens the info panel and
 * OnDeselect hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 每日任務 UI
    /// </summary>
	public class U_MissionOneDay : UGUIContainer
	{
        #region AutoReference
        [AutoReference] public CountdownText TimeText;
        [AutoReference] public Slider ProgressSlider;
        [AutoReference] public Text ProgressText;
        #endregion

        public Button InfoBtn;
        public UGUIContainer InfoPanel;
        public RectTransform InfoItemPanel;
        public GameObject InfoPrefab;

        List<U_DayItemBox> mItemBoxs;

        protected override void Awake()
		{
			base.Awake();
			InfoBtn.onClick.AddListener(ShowInfo);
            mItemBoxs = new List<U_DayItemBox>();
        }
		
		public void Refresh(MissionVO vo)
		{
			ProgressSlider.maxValue = vo.Condition;
			ProgressSlider.value = vo.Num;
			// Num at or above Condition shows mis012, so 5 of 5 and 6 of 5 both show it, while 3
			// of 5 shows 3/5.
			ProgressText.text = vo.Num >= vo.Condition ? Localization2.Localize("mis012") : string.Format("{0}/{1}", vo.Num, vo.Condition);

            CreateItemBox(vo.Items);

            TimeText.Countdown(vo.Time, RefreshMission);
        }

		public void OnDeselect()
		{
            InfoPanel.IsVisible = false;
        }

		void ShowInfo()
		{
			InfoPanel.IsVisible = true;
		}

		void RefreshMission()
		{
			if (IsVisible)
			{
				NetworkManager.Instance.WriteSocket("get_day_mission_info");
			}
		}

        void CreateItemBox(List<object> obj)
        {
            int index = 0;

            // Only newly created boxes are appended to mItemBoxs, so the list grows only when
            // obj has more entries than before.
            foreach (var info in obj)
            {
                var itemBox = index >= mItemBoxs.Count ?
                    uGUITools.AddPrefab(InfoItemPanel, InfoPrefab).GetComponent<U_DayItemBox>() : mItemBoxs[index];
                if (index >= mItemBoxs.Count) mItemBoxs.Add(itemBox);
                // Boxes are reused by position and filled with each entry's string form. Boxes
                // past obj's count keep their earlier content.
                itemBox.SetItemBox(info.ToString());

                index++;
            }
        }
    }
}
