/*
 * A panel that summarises the skills of a group of selected drivers. OpenUI creates the prefab
 * under Lobby.Instance.UITop if needed and opens it through UIPanelManager with the driver list. A
 * push builds portraits, one SkillItem row per distinct skill id, and a combo panel. The combo
 * panel is filled when DriverComboData has an entry whose members all appear in the list. Closing
 * hides the canvas, destroys the rows and clears the skill data, so each push rebuilds the content
 * from scratch. SkillInfo holds one skill's points per driver slot and also offers static helpers
 * that sum points into a caller's list.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Driver = global::Driver;

    /// <summary>
    /// Driver skill overview UI
    /// </summary>
    public class DriverSkillOverviewUI : MonoBehaviour, IPopPanel
    {
        //========================================= Static variable =========================================

        private static DriverSkillOverviewUI mInstance = null;

        /// <summary>
        /// Return the instance
        /// </summary>
        public static DriverSkillOverviewUI Instance
        {
            get { return mInstance; }
        }

        //========================================= UnityEngine.Serialize variable =========================================

        [SerializeField]
        private Canvas m_Canvas = null;

        [SerializeField]
        private GraphicRaycaster m_Graphic = null;

        [SerializeField]
        private RectTransform m_SelfPanel = null;

        [SerializeField]
        private RectTransform m_Content = null;

        [SerializeField]
        private GameObject m_SkillPrefab = null;

        [SerializeField]
        private CanvasGroup m_ComboSkillPanel = null;

        [SerializeField]
        private Text m_ComboSkillName = null;

        [SerializeField]
        private MarqueeText m_ComboSkillEffect = null;

        [SerializeField]
        private Button m_ComboSkillEffectBtn = null;

        [SerializeField]
        private Image[] m_DriverImage = null;

        //========================================= Private variable =========================================

        private List<SkillInfo> mSkillInfoList;
        /// <summary>
        /// Rows spawned by UpdateContent; ClearItem destroys their game objects.
        /// </summary>
        private List<SkillItem> mSkillItemList;

        //========================================= Unity function =========================================

        private void Awake()
        {
            mInstance = this;

            mSkillInfoList = new List<SkillInfo>();
            mSkillItemList = new List<SkillItem>();
        }

        private void OnDestroy()
        {
            mInstance = null;
        }

        //========================================= Static function =========================================

        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/DriverSkillOverviewUI/DriverSkillOverviewUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                return;
            }

            // The panel is placed under UITop, unlike the upgrade panel, which uses UIRoot.
            RectTransform parent = Lobby.Instance.UITop;
            if (parent != null)
            {
                parent.AddPrefab(prefab);
            }
        }

        //========================================= IPopPanel member =========================================

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_SKILL_OVERVIEW; }
        }

        /// <summary>
        /// Open this UI
        /// </summary>
        public static void OpenUI(List<Driver> selectDriverList)
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                UIPanelManager.Open(Instance, false, selectDriverList);
            }
        }

        /// <summary>
        /// Close this UI
        /// </summary>
        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // A non-push open reuses the rows already built and only shows the canvas.
            if (isPush)
            {
                List<Driver> driverList = args[0] as List<Driver>;
                UpdateContent(driverList);
            }

            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            ClearItem();
        }

        //========================================= Private function =========================================

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
            if (isShow)
            {
                // Moving the panel last draws it above its siblings each time it is shown.
                m_SelfPanel.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Update content
        /// </summary>
        private void UpdateContent(List<Driver> driverList)
        {
            SetDriverImage(driverList);
            SkillCategory(driverList);

            // Rows follow the order in which skills first appear in mSkillInfoList. Odd indices
            // get the alternate background: rows 0, 1, 2 get false, true, false.
            for (int i = 0; i < mSkillInfoList.Count; ++i)
            {
                GameObject itemObj = m_Content.AddPrefab(m_SkillPrefab);
                // A failed instantiation is skipped, so mSkillItemList can hold fewer entries than
                // mSkillInfoList.
                if (itemObj == null)
                {
                    continue;
                }

                SkillItem itemCs = itemObj.GetComponent<SkillItem>();
                if (itemCs != null)
                {
                    itemCs.SetSkillInfo(mSkillInfoList[i]);
                    itemCs.SetBackground((i % 2) != 0);
                    mSkillItemList.Add(itemCs);
                }
            }

            SetDriverComboSkill(driverList);
        }

        /// <summary>
        /// Set driver image
        /// </summary>
        private void SetDriverImage(List<Driver> driverList)
        {
            for (int i = 0; i < m_DriverImage.Length; ++i)
            {
                // Images beyond the driver count are hidden, and drivers beyond the image count
                // get no portrait.
                m_DriverImage[i].enabled = (i < driverList.Count);
                if (i < driverList.Count)
                {
                    m_DriverImage[i].UGUILoadDriverFigure(driverList[i].Id, uGUILoadDriverFigure.SIZE_60x70);
                }
            }
        }

        /// <summary>
        /// Skill category
        /// </summary>
        /// <param name="driverList">opened driver list</param>
        private void SkillCategory(List<Driver> driverList)
        {
            // Each driver's Effect1 to Effect3 are read in order; the first driver to carry a
            // skill decides that skill's row position.
            for (int i = 0; i < driverList.Count; ++i)
            {
                SetSkill(i, driverList[i].Element.Effect1Id, driverList[i].EffectV1);
                SetSkill(i, driverList[i].Element.Effect2Id, driverList[i].EffectV2);
                SetSkill(i, driverList[i].Element.Effect3Id, driverList[i].EffectV3);
            }
        }

        /// <summary>
        /// Set skill point
        /// </summary>
        /// <param name="index">driver index</param>
        /// <param name="skillId">skill ID</param>
        /// <param name="skillPoint">skill point</param>
        private void SetSkill(int index, string skillId, int skillPoint)
        {
            if (string.IsNullOrEmpty(skillId))
            {
                // Skip empty skill slot
                return;
            }

            // Rows are keyed by skill id, so two drivers with the same skill share one row, each
            // in their own column.
            SkillInfo skillInfo = mSkillInfoList.Find(s => s.SkillId == skillId);
            if (skillInfo == null)
            {
                skillInfo = new SkillInfo(skillId);
                mSkillInfoList.Add(skillInfo);
            }

            // This assigns rather than adds, and PointList has four slots, so the driver index
            // must be below 4. Example: driver 0 with skill s at 3 and driver 1 with s at 5 give s
            // the points {3, 5, 0, 0}.
            skillInfo.PointList[index] = skillPoint;
        }

        /// <summary>
        /// Set driver combo skill and suit effect
        /// </summary>
        private void SetDriverComboSkill(List<Driver> driverList)
        {
            string effectId;
            // On a match, effectId holds the BuffId of the first combo found.
            if (CheckDriverComboSkill(GameDataDownloader.DriverComboData, driverList, out effectId))
            {
                m_ComboSkillPanel.alpha = 1f;
                m_ComboSkillPanel.interactable = true;
                m_ComboSkillPanel.blocksRaycasts = true;
                // The panel text localizes effectId, and the detail button localizes effectId plus
                // "1". Listeners are cleared first so repeated opens do not stack handlers.
                m_ComboSkillEffect.SetText(Localization2.Localize(effectId));
                m_ComboSkillEffectBtn.onClick.RemoveAllListeners();
                m_ComboSkillEffectBtn.onClick.AddListener(
                    () =>
                    {
                        ItemDetailUI.OpenUI(Localization2.Localize(effectId + "1"));
                    }
                );
            }
            else
            {
                // Without a match, the combo panel is invisible and ignores input.
                m_ComboSkillPanel.alpha = 0f;
                m_ComboSkillPanel.interactable = false;
                m_ComboSkillPanel.blocksRaycasts = false;
                m_ComboSkillEffectBtn.onClick.RemoveAllListeners();
            }
        }

        private void ClearItem()
        {
            for (int i = 0; i < mSkillItemList.Count; ++i)
            {
                // Destroy removes each object at the end of the frame; the list is cleared right
                // away.
                Destroy(mSkillItemList[i].gameObject);
            }

            mSkillItemList.Clear();
            // Skill data is cleared too, or the next push would write into the old rows.
            mSkillInfoList.Clear();
        }

        //========================================= Static function =========================================

        /// <summary>
        /// Check driver combo skill and suit effect
        /// </summary>
        /// <param name="driverList">opened driver list</param>
        /// <param name="effectId">driverComboData effectId</param>
        /// <returns>is combo or suit</returns>
        public static bool CheckDriverComboSkill(Dictionary<string, DriverComboElement> comboData, List<Driver> driverList, out string effectId)
        {
            // Each of Member1 to Member5 is met when it is "0" or equals the Id of some driver in
            // the list; extra drivers do not matter. Example: members 12, 34, 0, 0, 0 match a list
            // with ids 12, 34 and 56. The first entry in dictionary enumeration order wins. If
            // that entry's BuffId is empty, false is returned, the same as no match.
            effectId = string.Empty;

            foreach (KeyValuePair<string, DriverComboElement> item in comboData)
            {
                DriverComboElement combo = item.Value;
                
                if (combo.Member1 == "0" || driverList.Exists(d => d.Id == combo.Member1))
                {   
                    if (combo.Member2 == "0" || driverList.Exists(d => d.Id == combo.Member2))
                    {
                        if (combo.Member3 == "0" || driverList.Exists(d => d.Id == combo.Member3))
                        {
                            if (combo.Member4 == "0" || driverList.Exists(d => d.Id == combo.Member4))
                            {
                                if (combo.Member5 == "0" || driverList.Exists(d => d.Id == combo.Member5))
                                {
                                    effectId = combo.BuffId;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return !string.IsNullOrEmpty(effectId);
        }
    }

    public class SkillInfo
    {
        public int Total;
        public string SkillId = string.Empty;
        /// <summary>
        /// Four slots by default; the static SetSkill gives new rows pointLength slots instead.
        /// </summary>
        public int[] PointList = new int[4];

        public SkillInfo(string skillId)
        {
            SkillId = skillId;
        }

        /// <summary>
        /// Adds the three skills of every driver to skills, all in point slot index, so one skill
        /// held by several drivers adds up there; new rows get pointLength slots.
        /// </summary>
        public static void SkillCategory(List<SkillInfo> skills, List<Driver> drivers, int index, int pointLength)
        {
            foreach (Driver driver in drivers)
            {
                SetSkill(skills, driver.Element.Effect1Id, driver.EffectV1, index, pointLength);
                SetSkill(skills, driver.Element.Effect2Id, driver.EffectV2, index, pointLength);
                SetSkill(skills, driver.Element.Effect3Id, driver.EffectV3, index, pointLength);
            }
        }

        /// <summary>
        /// Adds skillPoint to slot index of the skill's row, making the row (with pointLength
        /// slots) when skills lacks it; an empty skill id is skipped.
        /// </summary>
        public static void SetSkill(List<SkillInfo> skills, string skillId, int skillPoint, int index, int pointLength)
        {
            if (string.IsNullOrEmpty(skillId))
            {
                return;
            }

            SkillInfo skillInfo = skills.Find(s => s.SkillId == skillId);
            if (skillInfo == null)
            {
                skillInfo = new SkillInfo(skillId) { PointList = new int[pointLength] };
                skills.Add(skillInfo);
            }
            // Unlike the instance method, this adds. Example: drivers with skill s at 2 and 3,
            // index 1, pointLength 3 give s the points {0, 5, 0}. A row created earlier keeps its
            // own length, so index must fit it.
            skillInfo.PointList[index] += skillPoint;
        }
    }
}
