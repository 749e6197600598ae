/*
 * Shows one driver card on the preview wall. SetObject takes a driver id, looks it up in the
 * downloaded driver data, and fills the portrait, frame, frame background and rank stars from that
 * entry's Rank. The click listener is added in Awake and removed in OnDestroy, and a click opens
 * the gallery detail for the stored driver.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 抽卡公布牆道具物件
    /// </summary>
    public class DriverPreviewItem : RowObject
    {
        [SerializeField]
        private Image m_FrameImage;

        [SerializeField]
        private Image m_BackImage;

        [SerializeField]
        private Image m_DriverImgae;

        [SerializeField]
        private Button m_ClickBtn;

        [SerializeField]
        private RectTransform m_RankStarPanel;

        /// <summary>
        /// Set by SetObject and read by OnClickAction, so a click shows whichever driver was bound
        /// last.
        /// </summary>
        private DriverElement mDriverData;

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
            // obj is expected to hold a driver id string. An unknown id logs an error and returns
            // before any image is touched, so the card keeps its previous content.
            string id = Utility.ConvertToString(obj, string.Empty);

            // 如果透過 id 找不到 driver data 該項目就是錯誤

            if (!GameDataDownloader.DriverData.TryGetValue(id, out mDriverData))
            {
                DebugHelper.LogError(
                    string.Format("RecruitPreviewItem error, driver data is not found, id : {0}", id));
                return;
            }

            // 明星
            uGUITools.UGUILoadDriverFigure(m_DriverImgae, id, new Vector2(150, 190), null);
            // 相框
            uGUITools.SetDriverFrame_Star(m_FrameImage, mDriverData.Rank);
            uGUITools.SetDriverFrame_StarBG(m_BackImage, mDriverData.Rank);
            // 星星稀有度
            uGUITools.SetStar(m_RankStarPanel, mDriverData.Rank);
        }

        private void OnClickAction()
        {
            // 開啟明星圖鑑 詳細說明
            DriverGalleryDetailUI.OpenUI(mDriverData.Id);
        }
    }
}
