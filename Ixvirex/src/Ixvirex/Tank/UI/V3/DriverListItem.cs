/*
 * Represents one row in the driver list. SetObject fills the row from a Driver and asks
 * DriverListUI whether that driver is selected, and a click passes the row's DriverData back to
 * DriverListUI.OnDriverClick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverListItem : RowObject
    {
        #region 介面物件
        [SerializeField] private Image m_BackGround = null;
        [SerializeField] private Image m_DriverImage = null;
        [SerializeField] private Image m_FrameImage = null;
        [SerializeField] private Image m_EquipImage = null;
        [SerializeField] private Image m_SelectImage = null;
        [SerializeField] private Image m_LockImage = null;
        [SerializeField] private Text m_Level = null;
        [SerializeField] private Button m_ClickBtn = null;
        [SerializeField] private RectTransform m_StarPanel = null;
        #endregion

        public global::Driver DriverData;

        private void Awake()
        {
            m_ClickBtn.onClick.AddListener(this.OnClick);
        }

        private void OnDestroy()
        {
            m_ClickBtn.onClick.RemoveListener(this.OnClick);
        }

        public override void SetObject(object obj)
        {
            // A non-Driver or null object returns early; DriverData is left null, and the row
            // keeps the visuals of its previous driver.
            this.DriverData = obj as global::Driver;
            if (DriverData == null)
                return;

            // Level is zero-based, so Level 0 shows LV.1.
            m_Level.text = "LV." + (DriverData.Level + 1);
            uGUITools.UGUILoadDriverFigure(m_DriverImage, DriverData.Id, uGUILoadDriverFigure.SIZE_150x190);
            uGUITools.SetDriverFrame_StarBG(m_BackGround, DriverData.Element.Rank);
            uGUITools.SetDriverFrame_Star(m_FrameImage, DriverData.Element.Rank);
            uGUITools.SetStar(m_StarPanel, DriverData.Element.Rank);
            SetEquip();
            m_LockImage.enabled = DriverData.IsLock;
            SetSelect(DriverListUI.Instance.IsSelect(DriverData));
        }

        public void SetEquip()
        {
            var currentTank = Client.Instance.SessionInfo.RecentTankId;
            // The equipped mark is shown only when the driver's Tanks contains the session's
            // RecentTankId.
            this.m_EquipImage.enabled = DriverData.Tanks.Contains(currentTank);
        }

        public void SetSelect(bool isShow)
        {
            Utility.SetActive(m_SelectImage, isShow);
        }

        private void OnClick()
        {
            SoundMgr.ClickSound();

            DriverListUI.Instance.OnDriverClick(DriverData);
        }
    }
}
