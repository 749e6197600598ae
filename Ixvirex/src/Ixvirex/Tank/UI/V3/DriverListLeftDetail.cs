/*
 * Shows a side summary of one driver (portrait, stats, experience and skills), with a button that
 * opens the full DriverListDetailUI for that driver. SetDriverDetail is the entry point: it stores
 * the driver and shows or hides the panel through the CanvasGroup. When a driver is given, it
 * fills the widgets through SetDriverImage, SetLevelExp and SetAbility; passing null hides the
 * panel and leaves the old texts in place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverListLeftDetail : MonoBehaviour
    {
        #region 介面物件
        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;
        [SerializeField]
        private Image m_Background = null;
        [SerializeField]
        private Image m_DriverImage = null;
        [SerializeField]
        private Image m_FrameImage = null;
        [SerializeField]
        private Text m_DriverTitle = null;
        [SerializeField]
        private Text m_DriverName = null;
        [SerializeField]
        private Text m_Level = null;
        [SerializeField]
        private Text m_Exp = null;
        [SerializeField]
        private Text m_Armor = null;
        [SerializeField]
        private Text m_Damage = null;
        [SerializeField]
        private Text m_Skill1Name = null;
        [SerializeField]
        private Text m_Skill2Name = null;
        [SerializeField]
        private Text m_Skill3Name = null;
        [SerializeField]
        private Text m_Skill1Point = null;
        [SerializeField]
        private Text m_Skill2Point = null;
        [SerializeField]
        private Text m_Skill3Point = null;
        [SerializeField]
        private Button m_DetailBtn = null;
        [SerializeField]
        private Slider m_ExpProgressBar = null;
        [SerializeField]
        private RectTransform m_StarPanel = null;
        #endregion

        public global::Driver DriverData;

        private readonly string EXP_TEXT = "<color=#00ceff>{0}</color>/{1}";

        private void Awake()
        {
            this.m_DetailBtn.onClick.AddListener(OnDetailBtnClick);
        }

        private void OnDestroy()
        {
            this.m_DetailBtn.onClick.RemoveListener(OnDetailBtnClick);
        }

        /// <summary>
        /// Alpha, interactivity and raycast blocking are toggled together, so a hidden panel is
        /// invisible and cannot be clicked while its GameObject stays active.
        /// </summary>
        public void IsVisible(bool visible)
        {
            m_CanvasGroup.alpha = visible ? 1 : 0;
            m_CanvasGroup.interactable = visible;
            m_CanvasGroup.blocksRaycasts = visible;
        }

        public void SetDriverDetail(global::Driver driverData)
        {
            this.DriverData = driverData;
            IsVisible(this.DriverData != null);
            if (DriverData != null)
            {
                m_DriverTitle.text = Localization2.Localize(DriverData.Element.Title);
                m_DriverName.text = Localization2.Localize(DriverData.Element.Id);
                uGUITools.SetStar(m_StarPanel, DriverData.Element.Rank);

                SetDriverImage();
                SetLevelExp();
                SetAbility();
            }
        }

        private void SetDriverImage()
        {
            uGUITools.UGUILoadDriverFigure(m_DriverImage, DriverData.Id, uGUILoadDriverFigure.SIZE_180x220);
            uGUITools.SetDriverFrame_StarBG(m_Background, DriverData.Element.Rank);
            uGUITools.SetDriverFrame_Star(m_FrameImage, DriverData.Element.Rank);
        }

        private void SetLevelExp()
        {
            int nExp, nExpMax;
            // GetExpSector returns the level reached by DriverData.Exp and fills the current and
            // max progress; the level shown is one more than tLevel, so tLevel 2 shows LV.3.
            int tLevel = Ixvirex.Tank.UI.Driver.DriverInfo.GetExpSector(DriverData.Element, GameDataDownloader.GrowDriverExpData, DriverData.Exp, out nExp, out nExpMax);
            this.m_Level.text = "LV." + (tLevel + 1);
            // At or past NowMaxLevel, the text and the slider both use the growth table's
            // experience for that level, so 800 shows 800/800 with a full bar; otherwise the
            // within-level numbers are shown.
            if (tLevel >= DriverData.NowMaxLevel)
            {
                int tGrowExp;
                GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, DriverData.Element.GrowExp, tLevel, out tGrowExp);
                m_Exp.text = string.Format(EXP_TEXT, tGrowExp, tGrowExp);
                SetProgressBarValue(tGrowExp, tGrowExp);
            }
            else
            {
                m_Exp.text = string.Format(EXP_TEXT, nExp, nExpMax);
                SetProgressBarValue(nExp, nExpMax);
            }
        }

        private void SetAbility()
        {
            int mGrowArmor;
            // Armor and damage are each a base value plus the growth accumulated up to Level; base
            // 90 with 20 accumulated shows 110.
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, DriverData.Element.GrowArmor, DriverData.Level, out mGrowArmor);
            int nArmorGrow = mGrowArmor + DriverData.Element.Armor;
            m_Armor.text = nArmorGrow.ToString();

            int mGrowPower;
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, DriverData.Element.GrowPower, DriverData.Level, out mGrowPower);
            int nPowerGrow = mGrowPower + DriverData.Element.Power;
            m_Damage.text = nPowerGrow.ToString();

            SetSkill(m_Skill1Name, m_Skill1Point, DriverData.Element.Effect1Id, DriverData.EffectV1);
            SetSkill(m_Skill2Name, m_Skill2Point, DriverData.Element.Effect2Id, DriverData.EffectV2);
            SetSkill(m_Skill3Name, m_Skill3Point, DriverData.Element.Effect3Id, DriverData.EffectV3);
        }

        /// <summary>
        /// Follows the same rules as DriverListDetailUI.SetSkillInfo: an empty skillId hides both
        /// texts, positive points get a plus (4 gives +4), and zero or negative values appear as
        /// they are in the minus format.
        /// </summary>
        private void SetSkill(Text name, Text point, string skillId, int skillPoint)
        {
            string plus = "<color=#00ff00>+{0}</color>";
            string minus = "<color=#ff0000>{0}</color>";
            name.enabled = !string.IsNullOrEmpty(skillId);
            point.enabled = !string.IsNullOrEmpty(skillId);
            if (!string.IsNullOrEmpty(skillId))
            {
                name.text = Localization2.Localize(skillId);
                point.text = skillPoint > 0 ? string.Format(plus, skillPoint) : string.Format(minus, skillPoint);
            }
        }

        /// <summary>
        /// Only max and value are written; the minimum stays as the prefab set it. Max is written
        /// first because Slider clamps value to its current range.
        /// </summary>
        private void SetProgressBarValue(int current, int max)
        {
            m_ExpProgressBar.maxValue = max;
            m_ExpProgressBar.value = current;
        }

        private void OnDetailBtnClick()
        {
            SoundMgr.ClickSound();

            // DriverData is not checked here; the button can only be clicked while the panel is
            // visible, and SetDriverDetail makes it visible only when it has a driver.
            DriverListDetailUI.OpenUI(DriverData.SerialId);
        }
    }
}
