/*
 * Fills a driver card for the score-upgrade panel: portrait and frame by rank, title, name, level,
 * stars, armor and damage, and an experience bar. SetDriverInfo stores the driver and records the
 * armor and damage at its current level as a baseline. SetMaxExp then maps a total experience
 * value to a level through DriverInfo.GetExpSector and updates the level text, the stat gains
 * measured against the baseline, and the bar. SetDriverInfo must run first, because the other
 * public methods read mDriverData and the baseline.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;
    using Driver = global::Driver;

    /// <summary>
    /// GrowLevel info
    /// </summary>
    public class ScoreUpgradeInfo : MonoBehaviour
    {
        /// <summary>
        /// The first number is shown in colour, followed by a slash and the second. Example: 120
        /// and 300 give &lt;color=#00d0ff&gt;120&lt;/color&gt;  /300.
        /// </summary>
        private const string MAX_EXP_TEXT = "<color=#00d0ff>{0}</color>  /{1}";
        
        //========================================= UnityEngine.Serializer variable =========================================

        [SerializeField]
        private Image m_DriverImage = null;

        [SerializeField]
        private Image m_DriverFrame = null;

        [SerializeField]
        private Image m_DriverBackground = null;

        [SerializeField]
        private Text m_DriverTitle = null;

        [SerializeField]
        private Text m_DriverName = null;

        [SerializeField]
        private Text m_Level = null;

        [SerializeField]
        private Text m_MaxExp = null;

        [SerializeField]
        private Text m_ExpPlus = null;

        [SerializeField]
        private Text m_CurrentArmor = null;

        [SerializeField]
        private Text m_CurrentDamage = null;

        [SerializeField]
        private Text m_ArmorPlus = null;

        [SerializeField]
        private Text m_DamagePlus = null;

        [SerializeField]
        private Slider m_ProgressBar = null;

        [SerializeField]
        private RectTransform m_StarPanel = null;

        //========================================= Driver info =========================================

        private Driver mDriverData;
        /// <summary>
        /// Stats at the driver's level when SetDriverInfo ran; SetChangedAbility shows gains
        /// against them.
        /// </summary>
        private int mCurrentArmor;
        private int mCurrentDamage;

        //========================================= Function =========================================

        /// <summary>
        /// Set driver info
        /// </summary>
        /// <param name="driverData">driver data</param>
        public void SetDriverInfo(Driver driverData)
        {
            // A null driver leaves the previously shown driver and baseline in place.
            if (driverData == null)
            {
                return;
            }

            mDriverData = driverData;

            // Driver figure
            SetDriverImage();

            // Driver title
            m_DriverTitle.text = Localization2.Localize(mDriverData.Element.Title);
            // The title object is hidden when its localized text is empty.
            Utility.SetActive(m_DriverTitle, !string.IsNullOrEmpty(m_DriverTitle.text));

            // Driver name
            m_DriverName.text = Localization2.Localize(mDriverData.Id);

            // Level
            m_Level.text = "LV. " + (mDriverData.Level + 1);

            // Star
            m_StarPanel.SetStar(mDriverData.Element.Rank);

            // Current armor
            int serverArmor;
            // Armor is the growth accumulated up to the current level plus the base value.
            // Example: growth 40 and base 100 give 140.
            GameDataDownloader.GrowDriverData.TryGetGrowAccumulate(mDriverData.Element.GrowArmor, mDriverData.Level, out serverArmor);
            mCurrentArmor = serverArmor + mDriverData.Element.Armor;
            m_CurrentArmor.text = mCurrentArmor.ToString();

            // Current damage
            int serverDamage;
            GameDataDownloader.GrowDriverData.TryGetGrowAccumulate(mDriverData.Element.GrowPower, mDriverData.Level, out serverDamage);
            mCurrentDamage = serverDamage + mDriverData.Element.Power;
            m_CurrentDamage.text = mCurrentDamage.ToString();

            // Set exp
            SetMaxExp(mDriverData.Exp);
        }

        /// <summary>
        /// Set driver image
        /// </summary>
        private void SetDriverImage()
        {
            m_DriverImage.UGUILoadDriverFigure(mDriverData.Id, uGUILoadDriverFigure.SIZE_150x190);
            m_DriverFrame.SetDriverFrame_Star(mDriverData.Element.Rank);
            m_DriverBackground.SetDriverFrame_StarBG(mDriverData.Element.Rank);
        }

        /// <summary>
        /// Set driver exp
        /// </summary>
        /// <param name="exp">total exp</param>
        public void SetMaxExp(int exp)
        {
            int minExp, maxExp;
            // GetExpSector returns the level reached with exp and fills minExp and maxExp, which
            // become the bar's value and range. The level is zero-based, so level 0 shows LV. 1.
            int level = Ixvirex.Tank.UI.Driver.DriverInfo.GetExpSector(mDriverData.Element, GameDataDownloader.GrowDriverExpData, exp, out minExp, out maxExp);
            m_Level.text = "LV. " + (level + 1);
            
            // Driver Ability
            SetChangedAbility(level);

            // Driver Exp
            if (level >= mDriverData.NowMaxLevel)
            {
                GameDataDownloader.GrowDriverExpData.TryGetGrowAt(mDriverData.Element.GrowExp, level, out maxExp);
                m_MaxExp.text = string.Format(MAX_EXP_TEXT, maxExp, maxExp);
                SetProgressBarValue(maxExp, maxExp);
            }
            else
            {
                m_MaxExp.text = string.Format(MAX_EXP_TEXT, minExp, maxExp);
                SetProgressBarValue(minExp, maxExp);
            }
        }

        /// <summary>
        /// Set exp plus
        /// </summary>
        public void SetExpPlus(int exp)
        {
            // A zero amount hides the label, but its text is still updated.
            m_ExpPlus.enabled = exp > 0;
            m_ExpPlus.text = "+" + exp;
        }

        /// <summary>
        /// Set driver changed ability
        /// </summary>
        /// <param name="level">level</param>
        public void SetChangedAbility(int level)
        {
            int serverArmor, changedArmor;
            GameDataDownloader.GrowDriverData.TryGetGrowAccumulate(mDriverData.Element.GrowArmor, level, out serverArmor);
            // The gain is the target level's stat minus the baseline. Example: a baseline of 140
            // and a target of 55 + 100 show +15. Gains of zero or less are hidden.
            changedArmor = serverArmor + mDriverData.Element.Armor - mCurrentArmor;

            int serverDamage, changedDamage;
            GameDataDownloader.GrowDriverData.TryGetGrowAccumulate(mDriverData.Element.GrowPower, level, out serverDamage);
            changedDamage = serverDamage + mDriverData.Element.Power - mCurrentDamage;

            m_ArmorPlus.text = "+" + changedArmor;
            m_DamagePlus.text = "+" + changedDamage;

            m_ArmorPlus.enabled = changedArmor > 0;
            m_DamagePlus.enabled = changedDamage > 0;
        }

        /// <summary>
        /// Set progress bar
        /// </summary>
        /// <param name="current">current value</param>
        /// <param name="max">max value</param>
        private void SetProgressBarValue(int current, int max)
        {
            // maxValue is set before value, because a Unity Slider clamps value to its current
            // range.
            m_ProgressBar.maxValue = max;
            m_ProgressBar.value = current;
        }
    }
}
