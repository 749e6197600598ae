/*
 * Shows a driver's catalogue data, read from GameDataDownloader.DriverData by driver id, as a pop
 * panel placed under the lobby's UITop. OpenPopUI looks up the DriverElement and closes the panel
 * if the id is unknown. Otherwise it fills in the figure, title and name, then the stats for the
 * default level. The preview button switches between that default level and the maximum level by
 * calling SetDriverLevel again. The driver and level type last shown are kept in fields so that
 * the toggle knows what to redraw.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverGalleryDetailUI : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycaster m_Graphic;

        [SerializeField]
        private Image m_DriverImage;

        [SerializeField]
        private Text m_DriverTitle;

        [SerializeField]
        private Text m_DriverName;

        [SerializeField]
        private Text m_Level;

        [SerializeField]
        private Text m_Armor;

        [SerializeField]
        private Text m_Damage;

        [SerializeField]
        private Text m_Skill1Name;

        [SerializeField]
        private Text m_Skill2Name;

        [SerializeField]
        private Text m_Skill3Name;

        [SerializeField]
        private Text m_Skill1Point;

        [SerializeField]
        private Text m_Skill2Point;

        [SerializeField]
        private Text m_Skill3Point;

        [SerializeField]
        private Text m_WeaponType;

        [SerializeField]
        private Text m_LevelPreviewBtnText;

        [SerializeField]
        private RectTransform m_StarPanel;

        [SerializeField]
        private Button m_GetWayBtn;

        [SerializeField]
        private Button m_LevelPreviewBtn;

        #region internal field

        private DriverElement mShowDriver;

        private LevelType mCurrentType;

        private readonly string DRIVER_LEVEL = "LV.<color=#00ceff>{0}</color> /<color=#a8ff00>{1}</color>";

        /// <summary>
        /// Default shows stats at growth level 0, and FullLevel shows them at LevelToMax + 10.
        /// </summary>
        private enum LevelType
        {
            Default,
            FullLevel
        }

        #endregion internal field

        #region singleton

        private static DriverGalleryDetailUI mInstance = null;

        public static DriverGalleryDetailUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        private void Awake()
        {
            mInstance = this;
            m_LevelPreviewBtn.onClick.AddListener(OnLevelPreviewClick);
        }

        private void OnDestroy()
        {
            mInstance = null;
            m_LevelPreviewBtn.onClick.RemoveListener(OnLevelPreviewClick);
        }

        /// <summary>
        /// Unlike the combine panel, this one is parented to UITop; if the load fails, mInstance
        /// stays null and OpenUI does nothing.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/DriverGalleryDetailUI/DriverGalleryDetailUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                return;
            }

            RectTransform rtTransform = MonoSingleton<Lobby>.Instance.UITop;
            if (rtTransform != null)
            {
                GameObject instance = uGUITools.AddPrefab(rtTransform, prefab);
                if (instance == null)
                {
                }
            }
        }

        #endregion singleton

        #region IPopPanel

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_GALLERY_DETAIL; }
        }

        public static void OpenUI(string driverId)
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                UIPanelManager.Open(Instance, true, driverId);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // args[0] is converted to a string, so a missing or non-string id falls through to the
            // lookup and closes the panel.
            string driverId = Utility.ConvertToString(args[0], string.Empty);

            if (GameDataDownloader.DriverData.TryGetValue(driverId, out var data))
            {
                ResetUI();
                ShowUI(true);
                SetDriverBaseInfo(data);
                SetDriverLevel(data, LevelType.Default);
            }
            else
            {
                CloseUI();
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        private void ResetUI()
        {
        }

        private void SetDriverBaseInfo(DriverElement element)
        {
            // figure
            uGUITools.UGUILoadDriverFigure(m_DriverImage, element.Id, new Vector2(500, 640));

            // title
            m_DriverTitle.text = Localization2.Localize(element.Title);
            m_DriverName.text = Localization2.Localize(element.Id);
        }

        private void SetDriverLevel(DriverElement element, LevelType type)
        {
            // level
            int maxLevel = element.LevelToMax + 10;
            // Growth level is 0 for Default and the max for FullLevel; the label adds one to each,
            // so LevelToMax 20 shows 1/31 or 31/31.
            int adjustLevel = type == LevelType.FullLevel ? maxLevel : 0;
            m_Level.text = string.Format(DRIVER_LEVEL, adjustLevel + 1, maxLevel + 1);

            // armor
            int growArmor, totalArmor;
            // Armor and damage are each the base value plus the growth accumulated up to
            // adjustLevel, looked up with the element's growth keys.
            GameDataDownloader.GrowDriverData.TryGetGrowAccumulate(element.GrowArmor, adjustLevel, out growArmor);
            totalArmor = growArmor + element.Armor;
            m_Armor.text = totalArmor.ToString();

            // damage
            int growPower, totalPower;
            GameDataDownloader.GrowDriverData.TryGetGrowAccumulate(element.GrowPower, adjustLevel, out growPower);
            totalPower = growPower + element.Power;
            m_Damage.text = totalPower.ToString();
            // skill

            int skill1Point = (type == LevelType.FullLevel ? element.Effect1Max : element.Effect1Num);
            int skill2Point = (type == LevelType.FullLevel ? element.Effect2Max : element.Effect2Num);
            int skill3Point = (type == LevelType.FullLevel ? element.Effect3Max : element.Effect3Num);

            SetSkillInfo(m_Skill1Name, m_Skill1Point, element.Effect1Id, skill1Point);
            SetSkillInfo(m_Skill2Name, m_Skill2Point, element.Effect2Id, skill2Point);
            SetSkillInfo(m_Skill3Name, m_Skill3Point, element.Effect3Id, skill3Point);

            // star
            uGUITools.SetStar(m_StarPanel, element.Rank);

            // weapon
            SetWeaponType(element.WeaponType);

            // Recorded so that OnLevelPreviewClick can flip to the other level type for the same
            // driver.
            mCurrentType = type;
            mShowDriver = element;
            // The button label depends on which level is on screen.
            m_LevelPreviewBtnText.text = type == LevelType.FullLevel ? Localization2.Localize("drv091") : Localization2.Localize("drv092");
        }

        private void SetSkillInfo(Text name, Text point, string skillId, int skillPoint)
        {
            string positivePattern = "<color=#00ff00>+{0}</color>";
            string negativePattern = "<color=#ff0000>{0}</color>";
            // A skill with an empty id hides both its name and its point text; the old text is
            // left unchanged.
            name.enabled = !string.IsNullOrEmpty(skillId);
            point.enabled = !string.IsNullOrEmpty(skillId);
            if (!string.IsNullOrEmpty(skillId))
            {
                name.text = Localization2.Localize(skillId);
                // Only points above zero get the plus pattern; zero and negative values use the
                // second pattern.
                point.text = skillPoint > 0 ? string.Format(positivePattern, skillPoint) : string.Format(negativePattern, skillPoint);
            }
        }

        private void SetWeaponType(int type)
        {
            string id = string.Empty;
            // Types 0 to 2 map to localization keys; any other type leaves id as string.Empty
            // before it is localized.
            switch (type)
            {
                case 0:
                    id = "drv088";
                    break;

                case 1:
                    id = "drv089";
                    break;

                case 2:
                    id = "drv090";
                    break;
            }
            m_WeaponType.text = string.Format("[{0}]", Localization2.Localize(id));
        }

        private void OnLevelPreviewClick()
        {
            // The click does nothing before a driver has been shown.
            if (mShowDriver != null)
            {
                if (mCurrentType == LevelType.Default)
                {
                    SetDriverLevel(mShowDriver, LevelType.FullLevel);
                }
                else
                {
                    SetDriverLevel(mShowDriver, LevelType.Default);
                }
            }
        }

        #endregion IPopPanel
    }
}
