/*
 * Draws one driver cell in the driver manager grid and forwards clicks to DriverManagerUI.
 * SetObject fills the level, portrait, rank frame, stars, lock and equip marks, then asks
 * DriverManagerUI whether the driver is selected and whether the selection is full, to set the
 * highlight and the disabled overlay. It needs DriverManagerUI.Instance to exist whenever a driver
 * is set or clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Tank;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    public class DriverManagerItem : RowObject
    {
        [SerializeField] private Image m_BackGround;
        [SerializeField] private Image m_DriverImage;
        [SerializeField] private Image m_FrameImage;
        [SerializeField] private Image m_DisableImage;
        [SerializeField] private Image m_EquipImage;
        [SerializeField] private Image m_SelectImage;
        [SerializeField] private Image m_LockImage;
        [SerializeField] private Text m_Level;
        [SerializeField] private Button m_ClickBtn;
        [SerializeField] private RectTransform m_StarPanel;
        public Driver DriverData;

        private void Awake()
        {
            m_ClickBtn.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            m_ClickBtn.onClick.RemoveListener(OnClick);
        }

        public override void SetObject(object obj)
        {
            // Anything that is not a Driver, or null, leaves the cell's visuals as they were.
            DriverData = obj as Driver;
            if (DriverData == null)
                return;

            // Level is shown one higher than stored, so a Level of 0 reads "LV.1".
            m_Level.text = "LV." + (DriverData.Level + 1).ToString();
            uGUITools.UGUILoadDriverFigure(m_DriverImage, DriverData.Id, uGUILoadDriverFigure.SIZE_150x190);
            uGUITools.SetDriverFrame_StarBG(m_BackGround, DriverData.Element.Rank);
            uGUITools.SetDriverFrame_Star(m_FrameImage, DriverData.Element.Rank);
            uGUITools.SetStar(m_StarPanel, DriverData.Element.Rank);

            m_LockImage.enabled = DriverData.IsLock;

            SetEquip();
            bool isSelect = DriverManagerUI.Instance.IsSelect(DriverData);
            // Once the selection is full, unselected cells are greyed out, except when the limit
            // is 1.
            bool isDisable = (DriverManagerUI.Instance.FullNumber() != 1) && DriverManagerUI.Instance.IsFull() && (!isSelect);
            SetSelect(isSelect);
            SetDisable(isDisable);
        }

        public void SetSelect(bool isShow)
        {
            Utility.SetActive(m_SelectImage, isShow);
        }

        public void SetDisable(bool isShow)
        {
            m_DisableImage.enabled = isShow;
        }

        private void SetEquip()
        {
            string currentTankId = Client.Instance.SessionInfo.RecentTankId;
            // Marks the driver as equipped when its Tanks list contains the player's most recent
            // tank id.
            m_EquipImage.enabled = DriverData.Tanks.Contains(currentTankId);
        }

        private void OnClick()
        {
            SoundMgr.ClickSound();
            DriverManagerUI.Instance.OnDriverClick(DriverData);
        }
    }
}
