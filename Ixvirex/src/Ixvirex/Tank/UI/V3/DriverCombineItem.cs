/*
 * Draws one driver card in the combine selection list and passes taps to the combine screen. A
 * scroll row calls SetObject with a driver. The card then asks the DriverCombineUI singleton for
 * the driver being combined into, whether this driver is selected and whether the selection is
 * full. From these it sets the level, rank art, equip marker, combine tip, selection mark and
 * dimming.
 */
using System;
using Ixvirex.Tank.UI.Driver;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace  Ixvirex.Tank.UI.V3
{
    public class DriverCombineItem : RowObject
    {
        [SerializeField]
        private Image               m_Background;
        [SerializeField]
        private Image               m_DriverImage;
        [SerializeField]
        private Image               m_FrameImage;
        [SerializeField]
        private Image               m_EquipImage;
        [SerializeField]
        private Image               m_SelectImage;

        [SerializeField]
        private Image               m_DisableImage;

        [SerializeField]
        private Text                m_Level;
        [SerializeField]
        private Text                m_CombineTip;
        [SerializeField]
        private Button              m_ClickBtn;
        [SerializeField]
        private RectTransform       m_StarPanel;

        /// <summary>
        /// Public so the combine screen can read which driver a card shows; SetObject sets it, to
        /// null when the object is not a Driver.
        /// </summary>
        public global::Driver       DriverData;

        /// <summary>
        /// The listener is added in Awake and removed in OnDestroy, so it is registered only for
        /// the card's lifetime.
        /// </summary>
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
            DriverData = obj as global::Driver;
            // A non-driver object returns before any widget is touched, so the card keeps its
            // previous visuals.
            if (DriverData == null) return;
            global::Driver driver = DriverCombineUI.Instance.GetCombineDriver();

            m_Level.text = "LV." + (DriverData.Level + 1);

            m_DriverImage.UGUILoadDriverFigure(DriverData.Id, uGUILoadDriverFigure.SIZE_150x190);
            m_Background.SetDriverFrame_StarBG(this.DriverData.Element.Rank);
            m_FrameImage.SetDriverFrame_Star(this.DriverData.Element.Rank);
            m_StarPanel.SetStar(this.DriverData.Element.Rank);

            SetEquip();

            // The tip shows only while the target driver's LevelPlusIsMax is false and
            // CheckIdEqual accepts this card's id.
            bool showTip = !driver.LevelPlusIsMax && DriverCombineUI.Instance.CheckIdEqual(DriverData.Id);
            ShowCombineTip(showTip);
            
            
            
            var isSelect = DriverCombineUI.Instance.IsSelect(DriverData);
            
            SetSelect(isSelect);
            // Once the selection is full, every unselected card is dimmed and selected cards stay
            // clear.
            SetDisable(DriverCombineUI.Instance.IsFull() && !isSelect);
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
            string recentTankId = Client.Instance.SessionInfo.RecentTankId;

            // The equip marker shows when this driver's Tanks list contains the session's
            // RecentTankId.
            m_EquipImage.enabled = DriverData.Tanks.Contains(recentTankId);
        }

        private void ShowCombineTip(bool visible)
        {
            m_CombineTip.enabled = visible;

            DaikonForge.Tween.Components.TweenFloatProperty tweenFloat = m_CombineTip.GetComponent<DaikonForge.Tween.Components.TweenFloatProperty>();

            if (tweenFloat != null)
            {
                // Stopping before playing restarts the tween each time the card is refilled, and
                // leaves it stopped while the tip is hidden.
                tweenFloat.Stop();

                if (visible)
                {
                    tweenFloat.Play();
                }
            }
        }

        private void OnClick()
        {
            SoundMgr.ClickSound();
            DriverCombineUI.Instance.OnDriverClick(DriverData);
        }
    }
}
