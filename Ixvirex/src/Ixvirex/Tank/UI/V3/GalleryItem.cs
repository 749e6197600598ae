/*
 * Fills one cell of the driver gallery from a driver id passed in by its row. The id "none" hides
 * the cell, and an empty id shows the empty placeholder. Any other id loads the figure and sets
 * the frame and stars from the driver's rank. A click forwards the id to DriverGalleryUI.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class GalleryItem : RowObject
    {
        [SerializeField]
        private Image m_FrameImage;

        [SerializeField]
        private Image m_BackImage;

        [SerializeField]
        private Image m_EmptyImage;

        [SerializeField]
        private Image m_DriverImgae;

        [SerializeField]
        private Button m_ClickBtn;

        [SerializeField]
        private RectTransform m_RankStarPanel;

        [SerializeField]
        private uGUILoadDriverFigure m_LoadDriverFigure;

        #region internal field

        private string mDriverId = string.Empty;

        public string DriverId
        {
            get { return mDriverId; }
        }

        #endregion internal field

        private void Awake()
        {
            m_ClickBtn.onClick.AddListener(OnClickAction);
        }

        private void OnDestroy()
        {
            m_ClickBtn.onClick.RemoveListener(OnClickAction);
        }

        public override void SetObject(object obj)
        {
            mDriverId = Utility.ConvertToString(obj, string.Empty);

            // "none" deactivates the whole item instead of showing a placeholder.
            if (mDriverId == "none")
            {
                Utility.SetActive(this, false);
                return;
            }

            if (!string.IsNullOrEmpty(mDriverId))
            {
                SetFigureVisible(true);
                LoadFigure();
                SetDriverRankStar();
            }
            else
            {
                SetFigureVisible(false);
            }
        }

        private void SetFigureVisible(bool visible)
        {
            m_EmptyImage.enabled = !visible;
            m_DriverImgae.enabled = visible;
            Utility.SetActive(m_RankStarPanel, visible);
            // The frame and background are reset to rank 1 here, so empty slots and ids with no
            // driver data keep that look; SetDriverRankStar then overrides them for known drivers.
            uGUITools.SetDriverFrame_Star(m_FrameImage, 1);
            uGUITools.SetDriverFrame_StarBG(m_BackImage, 1);
        }

        private void LoadFigure()
        {
            // The figure is loaded at 150 by 190 with no completion callback.
            m_LoadDriverFigure.LoadFigure(DriverId, new Vector2(150, 190), null);
        }

        private void SetDriverRankStar()
        {
            if (GameDataDownloader.DriverData == null)
            {
                return;
            }

            // An id missing from DriverData keeps the rank-1 frame and leaves the star panel as it
            // was.
            if (GameDataDownloader.DriverData.TryGetValue(DriverId, out var element))
            {
                uGUITools.SetDriverFrame_Star(m_FrameImage, element.Rank);
                uGUITools.SetDriverFrame_StarBG(m_BackImage, element.Rank);

                uGUITools.SetStar(m_RankStarPanel, element.Rank);
            }
        }

        private void OnClickAction()
        {
            // The click is dropped when no gallery panel exists.
            if (DriverGalleryUI.Instance != null)
            {
                DriverGalleryUI.Instance.ShowDriverDetail(DriverId);
            }
        }
    }
}
