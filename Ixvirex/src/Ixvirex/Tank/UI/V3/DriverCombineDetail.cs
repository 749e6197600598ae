/*
 * Fills a driver detail panel from one driver and, through UpdateExp, previews the result of a
 * different experience total or maximum level. SetDriver must run first. It stores the driver that
 * every later method compares against, writes the current level, armor, damage and skills, then
 * calls UpdateExp with the driver's own values. UpdateExp turns experience into a level and a
 * progress bar and hands the result to UpdateLevel. UpdateLevel reveals plus panels only where the
 * previewed level or maximum level is above the stored driver's.
 */
using Ixvirex.Tank.UI.Driver;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverCombineDetail : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup         m_LevelPlusPanel;
        [SerializeField]
        private CanvasGroup         m_ArmorPlusPanel;
        [SerializeField]
        private CanvasGroup         m_DamagePlusPanel;
        [SerializeField]
        private CanvasGroup         m_Skill1PlusPanel;
        [SerializeField]
        private CanvasGroup         m_Skill2PlusPanel;
        [SerializeField]
        private CanvasGroup         m_Skill3PlusPanel;

        [SerializeField]
        private Image               m_Background;
        [SerializeField]
        private Image               m_DriverImage;
        [SerializeField]
        private Image               m_FrameImage;

        [SerializeField]
        private Text                m_DriverTitle;
        [SerializeField]
        private Text                m_DriverName;
        
        [SerializeField]
        private Text                m_Level;
        [SerializeField]
        private Text                m_LevelPlus;
        [SerializeField]
        private Text                m_Exp;
        
        [SerializeField]
        private Text                m_Armor;
        [SerializeField]
        private Text                m_ArmorPlus;
        [SerializeField]
        private Text                m_Damage;
        [SerializeField]
        private Text                m_DamagePlus;

        [SerializeField]
        private MarqueeText         m_Skill1Name;
        [SerializeField]
        private MarqueeText         m_Skill2Name;
        [SerializeField]
        private MarqueeText         m_Skill3Name;
        [SerializeField]
        private Text                m_Skill1Point;
        [SerializeField]
        private Text                m_Skill2Point;
        [SerializeField]
        private Text                m_Skill3Point;

        [SerializeField]
        private Text                m_Skill1Plus;
        [SerializeField]
        private Text                m_Skill2Plus;
        [SerializeField]
        private Text                m_Skill3Plus;

        [SerializeField]
        private Slider              m_ExpProgressBar;

        [SerializeField]
        private RectTransform       m_StarPanel;

        /// <summary>
        /// Set only by SetDriver and read by every other method; UpdateExp and UpdateLevel
        /// dereference it without a null check.
        /// </summary>
        private global::Driver      mDriverData;

        /// <summary>
        /// Format for the experience label: the current amount is colored, then a slash and the
        /// bar's maximum, e.g. 40 and 100 give a colored 40 followed by /100.
        /// </summary>
        private readonly string     DRIVER_EXP = "<color=#00ceff>{0}</color>/{1}";

        public string getDetailId
        {
            // Empty string until SetDriver has accepted a driver.
            get { return mDriverData != null ? mDriverData.Id : string.Empty; }
        }

        public void SetDriver(global::Driver driver)
        {
            // A null driver leaves both the panel and the stored driver unchanged.
            if (driver == null) return;
            this.mDriverData = driver;

            this.m_DriverTitle.text = Localization2.Localize(this.mDriverData.Element.Title);
            this.m_DriverName.text = Localization2.Localize(this.mDriverData.Id);

            this.m_DriverImage.UGUILoadDriverFigure(this.mDriverData.Id, uGUILoadDriverFigure.SIZE_180x220);
            this.m_Background.SetDriverFrame_StarBG(mDriverData.Element.Rank);
            this.m_FrameImage.SetDriverFrame_Star(mDriverData.Element.Rank);
            
            this.m_StarPanel.SetStar(this.mDriverData.Element.Rank);

            // Levels are stored zero-based and shown one-based: Level 4 with NowMaxLevel 9 reads
            // LV.5/10.
            this.m_Level.text = string.Format("LV.{0}/{1}", (mDriverData.Level + 1), (mDriverData.NowMaxLevel + 1));
            
            int armorAccumulate, armorBase;
            // Armor shown is the element's base Armor plus the growth accumulated from GrowArmor
            // up to the current level; damage below follows the same sum with GrowPower and Power.
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, mDriverData.Element.GrowArmor, mDriverData.Level, out armorAccumulate);
            armorBase = armorAccumulate + mDriverData.Element.Armor;
            this.m_Armor.text = armorBase.ToString();

            int attackAccumulate, attackBase;
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, mDriverData.Element.GrowPower, mDriverData.Level, out attackAccumulate);
            attackBase = attackAccumulate + mDriverData.Element.Power;
            this.m_Damage.text = attackBase.ToString();

            // Each skill slot is filled on its own, so a slot with an empty effect id is hidden
            // while the others still show.
            SetSkillInfo(m_Skill1Name, m_Skill1Point, this.mDriverData.Element.Effect1Id, this.mDriverData.EffectV1);
            SetSkillInfo(m_Skill2Name, m_Skill2Point, this.mDriverData.Element.Effect2Id, this.mDriverData.EffectV2);
            SetSkillInfo(m_Skill3Name, m_Skill3Point, this.mDriverData.Element.Effect3Id, this.mDriverData.EffectV3);

            // Runs last because UpdateExp ends in UpdateLevel, which compares against the values
            // just stored; with the driver's own maximum level, only a level from GetExpSector
            // above the stored Level opens plus panels.
            UpdateExp(mDriverData.Exp, mDriverData.NowMaxLevel);
        }

        private void SetSkillInfo(MarqueeText name, Text point, string skillId, int skillPoint)
        {
            const string green = "<color=#00ff00>+{0}</color>";
            const string red = "<color=#ff0000>{0}</color>";

            // An empty id disables both widgets rather than clearing them, so their old text stays
            // but is not drawn.
            name.IsEnable = !string.IsNullOrEmpty(skillId);
            point.enabled = !string.IsNullOrEmpty(skillId);

            if (!string.IsNullOrEmpty(skillId))
            {
                name.SetText(Localization2.Localize(skillId));
                // Positive points are green with a plus sign, e.g. 3 shows +3; zero or negative
                // points are red with no added sign, e.g. 0 shows 0 and -2 shows -2.
                point.text = skillPoint > 0 ? string.Format(green, skillPoint) : string.Format(red, skillPoint);
            }
        }

        /// <summary>
        /// Public so a caller can preview another experience total and maximum level; it needs
        /// SetDriver to have stored a driver first.
        /// </summary>
        public void UpdateExp(int exp, int maxLv)
        {

            var driverExpDatas = GameDataDownloader.GrowDriverExpData;
            
            int currentLevelExp, maximumExp;
            // GetExpSector returns a level and fills the two values the bar and label are drawn
            // from.
            int level = Ixvirex.Tank.UI.Driver.DriverInfo.GetExpSector(mDriverData.Element, GameDataDownloader.GrowDriverExpData, exp,
                out currentLevelExp, out maximumExp);

            // At or past the maximum level, the level is clamped to maxLv and the bar is filled.
            // Both numbers come from the GrowExp entry at maxLv, e.g. 250/250, so no progress past
            // the cap is shown.
            if (level >= maxLv)
            {
                GrowElementExtension.TryGetGrowAt(driverExpDatas, mDriverData.Element.GrowExp, maxLv, out maximumExp);
                level = maxLv;
                currentLevelExp = maximumExp;
            }

            m_ExpProgressBar.minValue = 0;
            m_ExpProgressBar.maxValue = maximumExp;
            m_ExpProgressBar.value = currentLevelExp;
            m_Exp.text = string.Format(DRIVER_EXP, currentLevelExp, maximumExp);

            // Receives the clamped level, so the plus panels never preview beyond maxLv.
            UpdateLevel(level, maxLv);
        }

        private void UpdateLevel(int level, int maxLv)
        {
            // Only increases over the stored driver count. A raised level reveals the level, armor
            // and damage plus panels, while a raised maximum alone reveals the level and skill
            // plus panels.
            ShowPanel(this.m_LevelPlusPanel, (level > this.mDriverData.Level || maxLv > mDriverData.NowMaxLevel));
            ShowPanel(this.m_ArmorPlusPanel, (level > this.mDriverData.Level));
            ShowPanel(this.m_DamagePlusPanel, (level > this.mDriverData.Level));
            


            if (level > this.mDriverData.Level || maxLv > mDriverData.NowMaxLevel)
            {
                // One-based like the main label: previewed level 6 under maximum 14 reads 7/15.
                m_LevelPlus.text = string.Format("{0}/{1}", (level + 1), (maxLv + 1));
            }

            // Uses the same base-plus-accumulated-growth sum as SetDriver, evaluated at the
            // previewed level; when the level has not risen these texts keep their old values
            // behind hidden panels.
            if (level > mDriverData.Level)
            {
                int armorAccumulate, armorBase;
                GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, mDriverData.Element.GrowArmor, level, out armorAccumulate);
                armorBase = armorAccumulate + mDriverData.Element.Armor;
                this.m_ArmorPlus.text = armorBase.ToString();

                int attackAccumulate, attackBase;
                GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, mDriverData.Element.GrowPower, level, out attackAccumulate);
                attackBase = attackAccumulate + mDriverData.Element.Power;
                this.m_DamagePlus.text = attackBase.ToString();
            }
            
            if (maxLv > this.mDriverData.NowMaxLevel)
            {
                // Only slots whose skill id is set get a plus panel.
                if(!string.IsNullOrEmpty(mDriverData.Element.Effect1Id))
                    ShowPanel(this.m_Skill1PlusPanel, true);
                if (!string.IsNullOrEmpty(mDriverData.Element.Effect2Id))
                    ShowPanel(this.m_Skill2PlusPanel, true);
                if (!string.IsNullOrEmpty(mDriverData.Element.Effect3Id))
                    ShowPanel(this.m_Skill3PlusPanel, true);
            }
            else
            {
                ShowPanel(this.m_Skill1PlusPanel, false);
                ShowPanel(this.m_Skill2PlusPanel, false);
                ShowPanel(this.m_Skill3PlusPanel, false);
            }
        }

        /// <summary>
        /// Hides by alpha only; the CanvasGroup's interactable and blocksRaycasts settings are left
        /// as they are, and the panel keeps its layout space.
        /// </summary>
        private void ShowPanel(CanvasGroup canvas, bool show)
        {
            canvas.alpha = show ? 1 : 0;
        }

    }
}
