/*
 * One cell in the driver list used when assigning drivers to a tank. SetObject fills it from a
 * Driver, and its equip, disable and select markers are read from SelectTankDriversUI and the
 * current tank. The public setters refresh those markers without reloading the images. A click is
 * passed back to SelectTankDriversUI unless the cell is already selected or disabled.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    public class SelectDriver : RowObject
    {
        [SerializeField]
        private UnityEngine.UI.Image m_BackGround;

        [SerializeField]
        private UnityEngine.UI.Image m_DriverImage;

        [SerializeField]
        private UnityEngine.UI.Image m_FrameImage;

        [SerializeField]
        private UnityEngine.UI.Image m_DisableImage;

        [SerializeField]
        private UnityEngine.UI.Image m_EquipImage;

        [SerializeField]
        private UnityEngine.UI.Image m_SelectImage;

        [SerializeField]
        private UnityEngine.UI.Text m_Level;

        [SerializeField]
        private UnityEngine.UI.Button m_ClickBtn;

        [SerializeField]
        private RectTransform m_StarPanel;

        public Driver DriverData;

        private void Awake()
        {
            m_ClickBtn.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            m_ClickBtn.onClick.RemoveListener(OnClick);
        }

        // 設定屬性
        public override void SetObject(object obj)
        {
            // A null or non-Driver object leaves the cell unchanged.
            DriverData = obj as Driver;
            if (DriverData == null) {
                return;
            }
            // Level is shown one higher, so a stored 0 reads "LV.1".
            m_Level.text = "LV." + (DriverData.Level + 1);
            uGUITools.UGUILoadDriverFigure(m_DriverImage, DriverData.Id, uGUILoadDriverFigure.SIZE_150x190);
            uGUITools.SetDriverFrame_StarBG(m_BackGround, DriverData.Element.Rank);
            uGUITools.SetDriverFrame_Star(m_FrameImage, DriverData.Element.Rank);
            uGUITools.SetStar(m_StarPanel, DriverData.Element.Rank);
            SetEquip();
            SetDisable();
            SetSelect(SelectTankDriversUI.Instance.GetCurrentDetailDriver() == DriverData);
        }

        public void SetEquip()
        {
            m_EquipImage.enabled = SelectTankDriversUI.Instance.CurrentSelectDrivers.Contains(DriverData);
        }

        public void SetDisable()
        {
            // The cell is greyed when every slot of the tank is filled and this driver isn't one
            // of them. With 3 slots and 3 drivers picked, all other cells disable.
            var isFull = SelectTankDriversUI.Instance.CurrentSelectDrivers.Count == BattlePrepare.Instance.CurrentTank.DriverNum;
            var isEquip = SelectTankDriversUI.Instance.CurrentSelectDrivers.Contains(DriverData);
            m_DisableImage.enabled = isFull && !isEquip;
        }

        public void SetSelect(bool isSelect)
        {
            Utility.SetActive(m_SelectImage, isSelect);
        }

        private void OnClick()
        {
            // The driver already shown in detail ignores clicks.
            if (m_SelectImage.IsActive()) {
                return;
            }
            SoundMgr.ClickSound();
            // A disabled cell shows a localized notice instead of selecting.
            if (!m_DisableImage.enabled) {
                SelectTankDriversUI.Instance.OnDriverSelect(this);
            }
            else {
                CheckBoxUI.OpenUI(string.Empty, Localization2.Localize("drv085"), null);
            }
        }
    }
}
