/*
 * Shows an animated level-up popup that compares two snapshots of the same driver, an old one and
 * a new one. OpenUI creates the panel from a prefab when needed and passes both snapshots and an
 * exp bonus through UIPanelManager, which calls OpenPopUI. OpenPopUI fills the labels from the old
 * snapshot and starts the ExpProgress coroutine. GetLevelUpInfo splits the exp gain into one bar
 * segment per level crossed, and ExpProgress fills those segments over several frames while
 * revealing level, armor, damage and skill gains. The skip button first jumps to the new
 * snapshot's values, then, once mIsShowEnd is set, closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverLevelUpUI : MonoBehaviour, IPopPanel
    {
        #region Fields - UI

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
        private Text m_LevelPlus;
        [SerializeField]
        private Text m_Exp;

        [SerializeField]
        private Text m_Armor;
        [SerializeField]
        private Text m_ArmorPlus;
        [SerializeField]
        private Text m_Damage;
        [SerializeField]
        private Text m_DamagePlus;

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
        private Text m_Skill1Plus;
        [SerializeField]
        private Text m_Skill2Plus;
        [SerializeField]
        private Text m_Skill3Plus;

        [SerializeField]
        private Text m_Skill1Max;
        [SerializeField]
        private Text m_Skill2Max;
        [SerializeField]
        private Text m_Skill3Max;

        [SerializeField]
        private Slider m_ExpProgressBar;
        [SerializeField]
        private RectTransform m_StarPanel;

        [SerializeField]
        private CanvasGroup m_LevelPlusPanel;

        [SerializeField]
        private CanvasGroup m_ArmorPlusPanel;
        [SerializeField]
        private CanvasGroup m_DamagePlusPanel;

        [SerializeField]
        private CanvasGroup m_Skill1PlusPanel;
        [SerializeField]
        private CanvasGroup m_Skill2PlusPanel;
        [SerializeField]
        private CanvasGroup m_Skill3PlusPanel;

        [SerializeField]
        private Button m_SkipBtn;

        [SerializeField]
        private GameObject m_ExpBonusAnimator;
        [SerializeField]
        private GameObject m_MiniExpBonusAnimator;
        [SerializeField]
        private GameObject m_LevelUpAnimator;

        #endregion

        #region Fields - UI Text Format

        /// <summary>
        /// Arguments are the shown current level and the shown level cap; every caller passes
        /// stored values plus one.
        /// </summary>
        private readonly string DRIVER_LEVEL = "LV.<color=#00ceff>{0}</color> /<color=#a8ff00>{1}</color>";
        private readonly string DRIVER_EXP = "<color=#00ceff>{0}</color>/{1}";

        #endregion

        #region Fields - Other

        /// <summary>
        /// Snapshot taken before the gain. The base labels come from it, and each "plus" label is
        /// shown by comparing it with mNewDriver.
        /// </summary>
        private global::Driver mOldDriver;
        private global::Driver mNewDriver;
        /// <summary>
        /// Values above 1 turn on both exp bonus animators; the default of 1 keeps them hidden.
        /// </summary>
        private float mExpBonus = 1f;

        /// <summary>
        /// mIsSkip makes ExpProgress stop animating and jump to the final values. mIsShowEnd turns
        /// the skip button into a close button. ResetUI clears both flags on each open.
        /// </summary>
        private bool mIsSkip;
        private bool mIsShowEnd;

        /// <summary>
        /// Kept across opens so the looping exp sound can be restarted. It stays null when sound is
        /// off or the clip is missing, so later opens try to create it again.
        /// </summary>
        private AudioSource mAddEffectSound;

        #endregion

        #region Init

        #region static

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. OpenUI uses it to decide whether the prefab has
        /// to be created.
        /// </summary>
        private static DriverLevelUpUI mInstance = null;
        public static DriverLevelUpUI Instance { get { return mInstance; } }

        #endregion

        void Awake()
        {
            mInstance = this;

            m_SkipBtn.onClick.AddListener(OnSkipBtnClick);
        }

        void OnDestroy()
        {
            mInstance = null;

            m_SkipBtn.onClick.RemoveListener(OnSkipBtnClick);
        }

        /// <summary>
        /// Loads the prefab and adds it under the lobby's top UI root. The new panel registers
        /// itself through Awake, so OpenUI checks mInstance again afterwards instead of using a
        /// return value.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject gameObject = Resources.Load("Prefab/Lobby3/DriverLevelUpUI/DriverLevelUpUI", typeof(GameObject)) as GameObject;
            if (gameObject == null) return;

            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if (parent != null)
            {
                GameObject ui = uGUITools.AddPrefab(parent, gameObject);
            }
        }

        #endregion

        #region IPopPanel

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_LEVEL_UP; }
        }

        /// <summary>
        /// Snapshots of two different drivers are rejected. If the prefab cannot be loaded or there
        /// is no parent, mInstance stays null and nothing opens.
        /// </summary>
        public static void OpenUI(global::Driver oldDriver, global::Driver newDriver, float expBonus = 1)
        {
            if (oldDriver.SerialId != newDriver.SerialId)
            {
                return;
            }

            if (mInstance == null) CreateInstance();

            if (mInstance != null)
            {
                UIPanelManager.Open(Instance, true, oldDriver, newDriver, expBonus);
            }
        }

        /// <summary>
        /// A driver that has not reached its limit just closes this panel. A maxed driver instead
        /// sends the pop stack to the driver detail view when that view exists, or to the driver
        /// manager otherwise.
        /// </summary>
        public void CloseUI()
        {
            if (mNewDriver.IsPlusToMax == false)
            {
                UIPanelManager.Close(Instance);
                return;
            }

            if (UIPanelManager.CheckUIExist(UIEnum.UI.DRIVER_LIST_DETAIL))
            {
                UIPanelManager.OpenAssignPop(UIEnum.UI.DRIVER_LIST_DETAIL);
                return;
            }

            UIPanelManager.OpenAssignPop(UIEnum.UI.DRIVER_MANAGER);
        }

        /// <summary>
        /// The args must arrive in OpenUI's order: old driver, new driver, bonus. Lock is undone by
        /// UnLock in ClosePopUI.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            UIPanelManager.Lock();

            mOldDriver = args[0] as global::Driver;
            mNewDriver = args[1] as global::Driver;
            mExpBonus = Utility.ConvertToFloat(args[2], 1);

            ResetUI();
            ShowUI(true);

            SetDriverInfo();
        }

        public void ClosePopUI()
        {
            UIPanelManager.UnLock();

            ShowUI(false);
        }

        /// <summary>
        /// Hides the panel by turning off the canvas and raycaster, not the GameObject, so the
        /// panel can be shown again without being recreated.
        /// </summary>
        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        #endregion

        #region Visibility

        /// <summary>
        /// Called on every open so that no plus panel, animator or flag from a previous level-up is
        /// still visible when the new animation starts.
        /// </summary>
        private void ResetUI()
        {
            mIsSkip = false;
            mIsShowEnd = false;

            ShowPanel(m_LevelPlusPanel, false);

            ShowPanel(m_ArmorPlusPanel, false);
            ShowPanel(m_DamagePlusPanel, false);

            ShowPanel(m_Skill1PlusPanel, false);
            ShowPanel(m_Skill2PlusPanel, false);
            ShowPanel(m_Skill3PlusPanel, false);

            ShowExpBonus(false);
            ShowMiniExpBonus(false);
            ShowLevelUp(false);
        }

        #region SetInfo

        /// <summary>
        /// Every base value comes from the old snapshot, and the new values appear later as plus
        /// labels. Portrait, names and stars use the new snapshot.
        /// </summary>
        private void SetDriverInfo()
        {
            uGUITools.UGUILoadDriverFigure(m_DriverImage, mNewDriver.Id, new Vector2(500, 640));

            m_DriverTitle.text = Localization2.Localize(mNewDriver.Element.Title);
            m_DriverName.text = Localization2.Localize(mNewDriver.Id);

            m_Level.text = string.Format(DRIVER_LEVEL, mOldDriver.Level + 1, mOldDriver.NowMaxLevel + 1);

            int armor;
            int armorValue;
            // Armor is the element's base armor plus the growth accumulated up to the old stored
            // level. Damage below is built the same way from Power and GrowPower.
            GrowElementExtension.TryGetGrowAccumulate(
                GameDataDownloader.GrowDriverData, mOldDriver.Element.GrowArmor, mOldDriver.Level, out armorValue);
            armor = armorValue + mOldDriver.Element.Armor;
            m_Armor.text = armor.ToString();

            int damage;
            int damageValue;
            GrowElementExtension.TryGetGrowAccumulate(
                GameDataDownloader.GrowDriverData, mOldDriver.Element.GrowPower, mOldDriver.Level, out damageValue);
            damage = damageValue + mOldDriver.Element.Power;
            m_Damage.text = damage.ToString();

            SetSkillInfo(m_Skill1Name, m_Skill1Point, mOldDriver.Element.Effect1Id, mOldDriver.EffectV1);
            SetSkillInfo(m_Skill2Name, m_Skill2Point, mOldDriver.Element.Effect2Id, mOldDriver.EffectV2);
            SetSkillInfo(m_Skill3Name, m_Skill3Point, mOldDriver.Element.Effect3Id, mOldDriver.EffectV3);

            // The MAX tag appears only for a slot that has a skill id and whose max flag is set.
            m_Skill1Max.enabled = string.IsNullOrEmpty(mOldDriver.Element.Effect1Id) == false && mOldDriver.Eff1IsMax;
            m_Skill2Max.enabled = string.IsNullOrEmpty(mOldDriver.Element.Effect2Id) == false && mOldDriver.Eff2IsMax;
            m_Skill3Max.enabled = string.IsNullOrEmpty(mOldDriver.Element.Effect3Id) == false && mOldDriver.Eff3IsMax;

            uGUITools.SetStar(m_StarPanel, mNewDriver.Element.Rank);

            ShowExpBonus(mExpBonus > 1);
            ShowMiniExpBonus(mExpBonus > 1);

            // Starts last, after every base label is filled, because each segment of the animation
            // overwrites labels with plus values.
            StartCoroutine(ExpProgress());
        }

        /// <summary>
        /// When name is null only the point label changes. The point label is left alone for an
        /// empty skill id. A positive value shows green with a plus sign (3 gives "+3"); zero or a
        /// negative value shows red with no sign.
        /// </summary>
        private void SetSkillInfo(Text name, Text point, string skillId, int skillPoint)
        {
            string plusColor = "<color=#00ff00>+{0}</color>";
            string normalColor = "<color=#ff0000>{0}</color>";
            if (name != null)
            {
                name.text = Localization2.Localize(skillId);
            }

            if (string.IsNullOrEmpty(skillId) == false)
            {
                point.text = skillPoint > 0
                             ? string.Format(plusColor, skillPoint)
                             : string.Format(normalColor, skillPoint);
            }
        }

        #endregion

        #region Level up

        /// <summary>
        /// Only one panel's data is animated at a time: this coroutine reads mOldDriver and
        /// mNewDriver on every frame, so those snapshots must not change while it runs.
        /// </summary>
        private IEnumerator ExpProgress()
        {
            List<LevelUpInfo> infoList = GetLevelUpInfo();

            // The list is empty only when the exp growth table is missing. In that case no sound
            // or animation starts.
            if (infoList.Count == 0)
                yield break;

            #region Exp Bonus Sound

            if (mAddEffectSound == null) mAddEffectSound = PlayLoopAudio();
            else mAddEffectSound.Play();

            #endregion

            for (int i = 0; i < infoList.Count; i++)
            {
                m_ExpProgressBar.minValue = 0;
                m_ExpProgressBar.maxValue = infoList[i].MaxExp;
                m_ExpProgressBar.value = infoList[i].MinExp;

                // The step size is chosen so the bar reaches the goal in at most 24 frames.
                // Example: MinExp 10 and GoalExp 100 give ceil(90/24) = 4, so the bar hits 98
                // after 22 frames and is clamped to 100 on the 23rd.
                float add = Mathf.Ceil((infoList[i].GoalExp - infoList[i].MinExp) / 24f);
                while (m_ExpProgressBar.value < infoList[i].GoalExp)
                {
                    if (mIsSkip) break;

                    float exp = m_ExpProgressBar.value + add;
                    m_ExpProgressBar.value = (exp > infoList[i].GoalExp) ? infoList[i].GoalExp : exp;
                    m_Exp.text = string.Format(DRIVER_EXP, m_ExpProgressBar.value, m_ExpProgressBar.maxValue);

                    yield return null;
                }

                // A skip breaks out of both loops, so no more plus labels are set here;
                // SetNewLevelInfo shows the final state instead.
                if (mIsSkip) break;

                // The level label changes when the level rose or the cap was raised. It shows the
                // segment's level plus one as the current level, next to the new snapshot's cap.
                if (mNewDriver.Level > mOldDriver.Level ||
                    mOldDriver.NowMaxLevel < mNewDriver.NowMaxLevel)
                {
                    SetLevelPlus(infoList[i].Level + 1, mNewDriver.NowMaxLevel + 1);
                }

                if (mNewDriver.Level > mOldDriver.Level)
                {
                    // Armor and damage are recomputed at the level this segment reaches, so each
                    // later segment overwrites the earlier value.
                    SetArmorAndDamagePlus(mNewDriver, infoList[i].Level);
                    ShowLevelUp(true);
                }
            }

            // Runs only after a skip and puts the bar, level label and stats directly at the new
            // snapshot's values. The skill gains and end state below run in both cases.
            if (mIsSkip) SetNewLevelInfo();

            ShowSkillLevelUp();

            mIsShowEnd = true;
            if (mAddEffectSound != null) mAddEffectSound.Stop();
        }

        /// <summary>
        /// Jump-to-end path used when the animation is skipped. If the driver is maxed, the bar is
        /// drawn full using the growth entry at the new level, in place of the sector values.
        /// </summary>
        private void SetNewLevelInfo()
        {
            int exp, maxExp;
            Ixvirex.Tank.UI.Driver.DriverInfo.GetExpSector(mNewDriver.Element, GameDataDownloader.GrowDriverExpData, mNewDriver.Exp, out exp, out maxExp);

            if (mNewDriver.IsPlusToMax)
            {
                GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, mNewDriver.Element.GrowExp, mNewDriver.Level, out maxExp);
                exp = maxExp;
            }

            m_ExpProgressBar.minValue = 0;
            m_ExpProgressBar.maxValue = maxExp;
            m_ExpProgressBar.value = exp;
            m_Exp.text = string.Format(DRIVER_EXP, exp, maxExp);

            if (mOldDriver.Level < mNewDriver.Level ||
                mOldDriver.NowMaxLevel < mNewDriver.NowMaxLevel)
            {
                SetLevelPlus(mNewDriver.Level + 1, mNewDriver.NowMaxLevel + 1);
            }

            if (mOldDriver.Level < mNewDriver.Level)
            {
                SetArmorAndDamagePlus(mNewDriver, mNewDriver.Level);
            }
        }

        /// <summary>
        /// Builds one segment per bar fill. The code reads the exp table entry at level L+1 as the
        /// bar size for stored level L. Example: going from level 3 to 5 without maxing gives
        /// segments (4, oldExp→max), (5, 0→full) and (5, 0→new exp within the level-5 bar).
        /// </summary>
        private List<LevelUpInfo> GetLevelUpInfo()
        {
            List<LevelUpInfo> list = new List<LevelUpInfo>();

            Dictionary<string, GrowElement> growExp = GameDataDownloader.GrowDriverExpData;
            if (growExp == null)
                return list;

            //获取经验提升的等级数量
            int plusLevel = mNewDriver.Level - mOldDriver.Level;

            int exp, oldMaxExp, newMaxExp;
            // exp becomes the old driver's exp within its current level, which is where the first
            // segment starts.
            Ixvirex.Tank.UI.Driver.DriverInfo.GetExpSector(mOldDriver.Element, GameDataDownloader.GrowDriverExpData, mOldDriver.Exp, out exp, out oldMaxExp);
            // newMaxExp receives the first output of GetExpSector for the new snapshot, the same
            // output SetNewLevelInfo shows as the bar value. It is the goal when no level is
            // gained.
            Ixvirex.Tank.UI.Driver.DriverInfo.GetExpSector(mNewDriver.Element, GameDataDownloader.GrowDriverExpData, mNewDriver.Exp, out newMaxExp, out oldMaxExp);

            GrowElementExtension.TryGetGrowAt(growExp, mOldDriver.Element.GrowExp, mOldDriver.Level + 1, out oldMaxExp);
            // With no level gained, the first segment goes from old exp to new exp within one bar.
            // Otherwise it fills the old level's bar completely.
            int goalExp = plusLevel == 0 ? newMaxExp : oldMaxExp;
            LevelUpInfo first = new LevelUpInfo(mOldDriver.Level + 1, exp, oldMaxExp, goalExp);
            list.Add(first);

            if (plusLevel > 0)
            {
                for (int i = 0; i < plusLevel; i++)
                {
                    int currLevel = mOldDriver.Level + i + 1;
                    GrowElementExtension.TryGetGrowAt(growExp, mOldDriver.Element.GrowExp, currLevel + 1, out oldMaxExp);

                    // Every level crossed before the new level is a full bar from 0. The final
                    // pass shows either a full bar for a maxed driver or a partial fill up to the
                    // new in-level exp.
                    if (currLevel < mNewDriver.Level)
                    {
                        LevelUpInfo info = new LevelUpInfo(currLevel + 1, 0, oldMaxExp, oldMaxExp);
                        list.Add(info);
                    }
                    else
                    {
                        if (mNewDriver.IsPlusToMax)
                        {
                            GrowElementExtension.TryGetGrowAt(growExp, mOldDriver.Element.GrowExp, mNewDriver.Level, out oldMaxExp);
                            LevelUpInfo info = new LevelUpInfo(mNewDriver.Level, 0, oldMaxExp, oldMaxExp);
                            list.Add(info);
                            continue;
                        }

                        LevelUpInfo info2 = new LevelUpInfo(currLevel, 0, oldMaxExp, newMaxExp);
                        list.Add(info2);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Level is the stored level reached when the segment ends. MinExp is where the bar starts,
        /// MaxExp is the bar size and GoalExp is where filling stops.
        /// </summary>
        private class LevelUpInfo
        {
            public int Level;
            public int MinExp;
            public int MaxExp;
            public int GoalExp;

            public LevelUpInfo(int level, int minExp, int maxExp, int goal)
            {
                this.Level = level;
                this.MinExp = minExp;
                this.MaxExp = maxExp;
                this.GoalExp = goal;
            }
        }

        #endregion

        #region Level - Level Up

        private void SetLevelPlus(int currLevel, int maxLevel)
        {
            ShowPanel(m_LevelPlusPanel, true);
            m_LevelPlus.text = string.Format(DRIVER_LEVEL, currLevel, maxLevel);
        }

        /// <summary>
        /// Uses the same base-plus-accumulated-growth formula as SetDriverInfo, at the given level,
        /// and replays the scale tween on both labels.
        /// </summary>
        private void SetArmorAndDamagePlus(global::Driver driver, int level)
        {
            ShowPanel(m_ArmorPlusPanel, true);
            ShowPanel(m_DamagePlusPanel, true);

            int armor;
            int armorValue;
            GrowElementExtension.TryGetGrowAccumulate(
                GameDataDownloader.GrowDriverData, driver.Element.GrowArmor, level, out armorValue);
            armor = armorValue + driver.Element.Armor;
            m_ArmorPlus.text = armor.ToString();

            int damage;
            int damageValue;
            GrowElementExtension.TryGetGrowAccumulate(
                GameDataDownloader.GrowDriverData, driver.Element.GrowPower, level, out damageValue);
            damage = damageValue + driver.Element.Power;
            m_DamagePlus.text = damage.ToString();

            SetTextTweenPlay(m_ArmorPlus);
            SetTextTweenPlay(m_DamagePlus);
        }

        #endregion

        #region Level - Skill Up

        /// <summary>
        /// A skill panel appears only when its plus count rose between the snapshots. Its text
        /// shows the new effect value.
        /// </summary>
        private void ShowSkillLevelUp()
        {
            ShowPanel(m_Skill1PlusPanel, mNewDriver.EffPlus1 > mOldDriver.EffPlus1);
            if (mNewDriver.EffPlus1 > mOldDriver.EffPlus1) SetSkillPlusText(m_Skill1Plus, mNewDriver.Element.Effect1Id, mNewDriver.EffectV1);

            ShowPanel(m_Skill2PlusPanel, mNewDriver.EffPlus2 > mOldDriver.EffPlus2);
            if (mNewDriver.EffPlus2 > mOldDriver.EffPlus2) SetSkillPlusText(m_Skill2Plus, mNewDriver.Element.Effect2Id, mNewDriver.EffectV2);

            ShowPanel(m_Skill3PlusPanel, mNewDriver.EffPlus3 > mOldDriver.EffPlus3);
            if (mNewDriver.EffPlus3 > mOldDriver.EffPlus3) SetSkillPlusText(m_Skill3Plus, mNewDriver.Element.Effect3Id, mNewDriver.EffectV3);
        }

        private void SetSkillPlusText(Text text, string skillId, int skillPoint)
        {
            SetSkillInfo(null, text, skillId, skillPoint);

            SetTextTweenPlay(text);
        }

        #endregion

        #region Tween

        /// <summary>
        /// Stop before Play restarts the scale tween from the start, even if it is still running
        /// from an earlier segment.
        /// </summary>
        private void SetTextTweenPlay(Text text)
        {
            DaikonForge.Tween.Components.TweenObjectScale tween = text.GetComponent<DaikonForge.Tween.Components.TweenObjectScale>();
            if (tween != null)
            {
                tween.Stop();
                tween.Play();
            }
        }

        #endregion

        #endregion

        #region UI Event

        /// <summary>
        /// The first click sets the skip flag. Later clicks before the end do nothing. Once
        /// mIsShowEnd is set, a click closes the panel through CloseUI.
        /// </summary>
        private void OnSkipBtnClick()
        {
            SoundMgr.ClickSound();

            if (mIsShowEnd)
            {
                CloseUI();
                return;
            }

            if (mIsSkip)
                return;

            mIsSkip = true;
        }

        #endregion

        #region Panel Show Or Close

        /// <summary>
        /// Only the alpha changes, so a hidden panel keeps its layout and text.
        /// </summary>
        private void ShowPanel(CanvasGroup canvas, bool show)
        {
            canvas.alpha = (show) ? 1 : 0;
        }

        /// <summary>
        /// The animator is always switched off first. It is switched back on only when it carries
        /// the vector tween, so a repeated show starts from a fresh activation.
        /// </summary>
        private void ShowExpBonus(bool visible)
        {
            m_ExpBonusAnimator.SetActive(false);
            if (visible)
            {
                var tween = m_ExpBonusAnimator.GetComponent<DaikonForge.Tween.Components.TweenVector2Property>();
                if (tween != null)
                {
                    m_ExpBonusAnimator.SetActive(visible);
                    tween.Play();
                }
            }
        }

        private void ShowMiniExpBonus(bool visible)
        {
            m_MiniExpBonusAnimator.SetActive(false);
            if (visible) m_MiniExpBonusAnimator.SetActive(visible);
        }

        /// <summary>
        /// Each level-up segment re-triggers the animator and plays the level-up sound again.
        /// </summary>
        private void ShowLevelUp(bool visible)
        {
            m_LevelUpAnimator.SetActive(false);
            if (visible)
            {
                m_LevelUpAnimator.SetActive(visible);

                SoundMgr.PlaySfx2D("DriverLVup");
            }
        }

        #endregion

        #region Audio

        /// <summary>
        /// Reuses an AudioSource on this object or adds one. Returns null when sound is disabled or
        /// the clip cannot be loaded, and callers check for null before stopping it.
        /// </summary>
        public AudioSource PlayLoopAudio()
        {
            if (!Option.SoundEnable) return null;

            AudioClip clip = Resources.Load("Sound/Effect/exp_gain_new") as AudioClip;
            if (clip == null) return null;

            AudioSource audio = this.GetComponent<AudioSource>();
            if (audio == null)
                audio = gameObject.AddComponent<AudioSource>();

            audio.clip = clip;
            audio.loop = true;
            audio.Play();

            return audio;
        }

        #endregion
    }
}
