/*
 * One driver slot in the gallery, showing either an empty placeholder or a figure with up to five
 * rank stars. The owner calls SetFigureVisible, LoadFigure and SetDriverRankStar with the same
 * driver id. SetDriverRankStar also records the id that a tap on the slot uses to open the driver
 * detail view.
 */
namespace Ixvirex.Tank.UI.Driver {
    using System;
    using UnityEngine;

    [NullCheckable]
    public class FigureItem : MonoBehaviour
    {
        [SerializeField]
        private dfPanel m_SelfPanel;
        public dfPanel SelfPanel
        {
            get
            {
                return m_SelfPanel;
            }
        }

        [SerializeField]
        private dfPanel m_EmptyPanel;
        [SerializeField]
        private dfPanel m_FigurePanel;
        [SerializeField]
        private dfPanel m_RankStarPanel;
        [SerializeField]
        private LoadDriverFigure m_LoadDriverFigure;
        [SerializeField]
        private dfSprite[] m_RankStar;

        [SerializeField]
        private dfTapGesture m_TapGesture;

        private string mDriverId = string.Empty;
        public string DriverId
        {
            get
            {
                return mDriverId;
            }
        }

        private void Start()
        {
            m_TapGesture.TapGesture += OnShowDetail;
        }

        private void OnDestroy()
        {
            m_TapGesture.TapGesture -= OnShowDetail;
        }

        private void OnShowDetail(dfTapGesture gesture)
        {
            // Slots never given an id through SetDriverRankStar ignore taps.
            if (!String.IsNullOrEmpty(DriverId))
            {
                DriverGalleryUI.OnShowDriverDetail(DriverId);
            }
        }

        public void SetFigureVisible(bool visible)
        {
            // The placeholder is always shown in the opposite state to the figure and star panels.
            m_EmptyPanel.IsVisible = !visible;
            m_FigurePanel.IsVisible = visible;
            m_RankStarPanel.IsVisible = visible;
        }
        public void LoadFigure(string Id)
        {
            m_LoadDriverFigure.LoadFigure(Id);
        }

        public void SetDriverRankStar(string Id)
        {
            // Stored before the data checks, so the slot stays tappable even when no driver data
            // is loaded.
            mDriverId = Id; 
            if (GameDataDownloader.DriverData == null)
            {
                return;
            }
            DriverElement Data;
            if (GameDataDownloader.DriverData.TryGetValue(Id, out Data))
            {
                // Expects five star sprites, each either full or empty, never partial. Example:
                // Rank 3 fills stars 0 to 2 and empties stars 3 and 4. An unknown id leaves the
                // stars as they were.
                for (int i=0; i<5; i++)
                {
                    if (i< Data.Rank)
                    {
                        m_RankStar[i].FillAmount = 1f;
                    }
                    else
                    {
                        m_RankStar[i].FillAmount = 0f;
                    }
                }
            }
        }
    }
}
