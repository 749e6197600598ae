/*
 * Fills a driver detail panel from one driver record. Name and title are localized; stars,
 * portrait and frames follow the driver's rank; level and experience come from the growth tables;
 * armor, damage and up to three skill rows are computed and shown. SetDriverDetail is the entry
 * point and runs the Set* helpers in order, and each helper reads DriverData, so it must be
 * assigned first. The equip button does not change the pick itself: it forwards the driver to
 * SelectTankDriversUI, which toggles its pick list and calls SetEquipBtnState back to repaint the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Tank.UI.Driver;

namespace Ixvirex.Tank.UI.V3
{
    public class SelectDriverDetail : MonoBehaviour
    {
        /// <summary>
        /// Format for the experience label: the first argument is wrapped in a color tag and the
        /// second is plain, e.g. 30 and 100 give a colored "30" followed by "/100".
        /// </summary>
        private const string EXP_TEXT = "<color=#00ceff>{0}</color>/{1}";

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Image m_Background;

        [SerializeField]
        private Image m_DriverImage;

        [SerializeField]
        private Image m_FrameImage;

        [SerializeField]
        private Text m_DriverTitle;

        [SerializeField]
        private Text m_DriverName;

        [SerializeField]
        private Text m_Level;

        [SerializeField]
        private Text m_Exp;

        [SerializeField]
        private Text m_Armor;

        [SerializeField]
        private Text m_Damage;

        [SerializeField]
        private Text m_SkillName1;

        [SerializeField]
        private Text m_SkillName2;

        [SerializeField]
        private Text m_SkillName3;

        [SerializeField]
        private Text m_Skill1;

        [SerializeField]
        private Text m_Skill2;

        [SerializeField]
        private Text m_Skill3;

        [SerializeField]
        private Text m_EquipBtnText;

        [SerializeField]
        private Slider m_Slider;

        [SerializeField]
        private Button m_EquipBtn;

        [SerializeField]
        private RectTransform m_StarPanel;

        /// <summary>
        /// Driver currently shown in the panel; SelectTankDriversUI reads it through
        /// GetCurrentDetailDriver, and it becomes null when the panel is cleared.
        /// </summary>
        public global::Driver DriverData;

        void Awake()
        {
            m_EquipBtn.onClick.AddListener(OnEquipBtnClick);
        }

        void OnDestroy()
        {
            m_EquipBtn.onClick.RemoveListener(OnEquipBtnClick);
        }

        /// <summary>
        /// Only the alpha changes; raycast blocking and interaction of this group stay as they are.
        /// </summary>
        public void IsVisible(bool visible)
        {
            m_CanvasGroup.alpha = visible ? 1 : 0;
        }

        /// <summary>
        /// A null driver clears DriverData but leaves the texts and images of the previous driver
        /// in place; callers hide the panel with IsVisible in that case. Needs
        /// SelectTankDriversUI.Instance to exist, since the button state is read from its pick
        /// list.
        /// </summary>
        public void SetDriverDetail(global::Driver driverData)
        {
            this.DriverData = driverData;

            if (this.DriverData != null)
            {
                m_DriverTitle.text = Localization2.Localize(this.DriverData.Element.Title);
                m_DriverName.text = Localization2.Localize(this.DriverData.Element.Id);

                uGUITools.SetStar(m_StarPanel, this.DriverData.Element.Rank);

                SetDriverImage();
                SetLevelExp();
                SetAbility();
                SetEquipBtnState(SelectTankDriversUI.Instance.CurrentSelectDrivers.Contains(this.DriverData));
            }
        }

        private void SetDriverImage()
        {
            uGUITools.UGUILoadDriverFigure(m_DriverImage, this.DriverData.Id, uGUILoadDriverFigure.SIZE_180x220);
            uGUITools.SetDriverFrame_StarBG(m_Background, this.DriverData.Element.Rank);
            uGUITools.SetDriverFrame_Star(m_FrameImage, this.DriverData.Element.Rank);
        }

        private void SetLevelExp()
        {
            int currentExp;
            int maxExp;
            // GetExpSector turns the total experience into a level index plus progress within that
            // level, e.g. index 4 with 30 of 100 gives "LV.5" and a bar at 30 of 100.
            var sector = DriverInfo.GetExpSector(this.DriverData.Element, GameDataDownloader.GrowDriverExpData, this.DriverData.Exp, out currentExp, out maxExp);

            m_Level.text = "LV." + (sector + 1);

            // At or above the driver's level cap the bar is shown full: maxExp is reread from the
            // growth table for this sector and used as both values.
            if (sector >= DriverData.NowMaxLevel)
            {
                GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, this.DriverData.Element.GrowExp, sector, out maxExp);
                m_Exp.text = string.Format(EXP_TEXT, maxExp, maxExp);
                SetProgressBarValue(maxExp, maxExp);
            }
            else
            {
                m_Exp.text = string.Format(EXP_TEXT, currentExp, maxExp);
                SetProgressBarValue(currentExp, maxExp);
            }
        }

        private void SetAbility()
        {
            // Shown armor is the base value plus the growth accumulated up to the driver's level,
            // e.g. base 50 with 20 accumulated shows 70; damage below follows the same rule.
            int growArmor = 0;
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, this.DriverData.Element.GrowArmor, this.DriverData.Level, out growArmor);
            int currentArmor = growArmor + this.DriverData.Element.Armor;
            m_Armor.text = currentArmor.ToString();

            int growpower = 0;
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, this.DriverData.Element.GrowPower, this.DriverData.Level, out growpower);
            int currentpower = growpower + this.DriverData.Element.Power;
            m_Damage.text = currentpower.ToString();

            SetSkill(m_SkillName1, m_Skill1, this.DriverData.Element.Effect1Id, this.DriverData.EffectV1);
            SetSkill(m_SkillName2, m_Skill2, this.DriverData.Element.Effect2Id, this.DriverData.EffectV2);
            SetSkill(m_SkillName3, m_Skill3, this.DriverData.Element.Effect3Id, this.DriverData.EffectV3);
        }

        /// <summary>
        /// An empty skill id hides both texts and leaves their old content. Otherwise a positive
        /// value gets a plus sign and green, while zero and negative values are red, e.g. 5 gives
        /// "+5", 0 gives "0" and -3 gives "-3".
        /// </summary>
        private void SetSkill(Text name, Text value, string skillId, int skillValue)
        {
            bool enable = string.IsNullOrEmpty(skillId) ? false : true;
            name.enabled = enable;
            value.enabled = enable;

            if (!string.IsNullOrEmpty(skillId))
            {
                name.text = Localization2.Localize(skillId);
                value.text = (skillValue > 0 ? "+" : string.Empty);
                value.text += skillValue.ToString();
                value.color = skillValue > 0 ? Color.green : Color.red;
            }
        }

        private void SetProgressBarValue(int current, int max)
        {
            // maxValue is set first so the new value is clamped against the new range rather than
            // the previous one.
            m_Slider.maxValue = max;
            m_Slider.value = current;
        }

        /// <summary>
        /// Picks the button sprite and localized label for the equipped or not equipped state;
        /// called on load here and by SelectTankDriversUI after each toggle.
        /// </summary>
        public void SetEquipBtnState(bool isEquip)
        {
            UGUISpriteTool.ChangerSprite(m_EquipBtn.image, isEquip ? "Common-btn_use.png" : "Common-btn_default.png");
            m_EquipBtnText.text = isEquip ? Localization2.Localize("drv023") : Localization2.Localize("drv022");
        }

        private void OnEquipBtnClick()
        {
            SoundMgr.ClickSound();
            SelectTankDriversUI.Instance.OnEquipClick(this.DriverData);
        }
    }
}
