/*
 * Shows a pop-up panel with one driver's full stats, experience, skills and action buttons, and
 * sends lock and sell requests for that driver. On first use, OpenUI builds the panel from a
 * Resources prefab and then hands it to UIPanelManager, which calls back into OpenPopUI and
 * ClosePopUI. OpenPopUI finds the driver in LobbyData.AllDrivers by serial id, and SetDriverInfo
 * fills every widget from that one object. The lock and sell buttons only write socket commands;
 * the panel changes its state when Client raises OnLockDriver or OnSellDriver, which it listens to
 * for its whole lifetime.
 */
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Driver;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverListDetailUI : MonoBehaviour, IPopPanel
    {
        #region 介面設定
        [SerializeField]
        private Canvas m_Canvas = null;
        [SerializeField]
        private GraphicRaycaster m_Graphic = null;
        [SerializeField]
        private Image m_DriverImage = null;
        [SerializeField]
        private Image m_SelectImage1 = null;
        [SerializeField]
        private Image m_SelectImage2 = null;
        [SerializeField]
        private Image m_SelectImage3 = null;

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
        private Text m_Skill1Max = null;
        [SerializeField]
        private Text m_Skill2Max = null;
        [SerializeField]
        private Text m_Skill3Max = null;
        [SerializeField]
        private Text m_SkillDetail = null;

        [SerializeField]
        private Text m_DismissBtnText = null;
        [SerializeField]
        private Text m_UpgradeBtnText = null;
        [SerializeField]
        private Text m_CombineBtnText = null;
        [SerializeField]
        private Button m_Skill1Btn = null;
        [SerializeField]
        private Button m_Skill2Btn = null;
        [SerializeField]
        private Button m_Skill3Btn = null;
        [SerializeField]
        private Button m_LockBtn = null;
        [SerializeField]
        private Button m_DismissBtn = null;
        [SerializeField]
        private Button m_UpgradeBtn = null;
        [SerializeField]
        private Button m_CombineBtn = null;
        [SerializeField]
        private Slider m_ExpProgressBar = null;
        [SerializeField]
        private RectTransform m_StarPanel = null;

        [SerializeField]
        private DismissCheck m_DismissCheck = null;
        #endregion

        /// <summary>
        /// The driver shown by the panel, taken directly from LobbyData.AllDrivers, so changes made
        /// to that entry (as in Instance_OnLockDriver) are visible here. OnLockBtnClick,
        /// OnDismissClick, OnUpgradeClick and OnConbineClick read it without a null check, so they
        /// depend on OpenPopUI having found a driver.
        /// </summary>
        private global::Driver mDriverData = null;

        /// <summary>
        /// Takes the current level and the level cap, both shown 1-based; only SetDriverInfo uses
        /// it.
        /// </summary>
        private readonly string DRIVER_LEVEL = "LV.<color=#00ceff>{0}</color> /<color=#a8ff00>{1}</color>";
        private readonly string DRIVER_EXP = "<color=#00ceff>{0}</color>/{1}";

        /// <summary>
        /// Sprite names that SetLockBtnState puts on the lock button for the locked and unlocked
        /// states.
        /// </summary>
        private readonly string LOCK_IMAGE = "Driver-btn_lock.png";
        private readonly string UNLOCK_IMAGE = "Driver-btn_unlock.png";

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is non-null only while a panel object
        /// exists; OpenUI checks it to decide whether the prefab must be loaded.
        /// </summary>
        private static DriverListDetailUI mInstance = null;
        public static DriverListDetailUI Instance => mInstance;

        private void Awake()
        {
            mInstance = this;

            this.m_LockBtn.onClick.AddListener(this.OnLockBtnClick);
            this.m_Skill1Btn.onClick.AddListener(this.OnSkill1Click);
            this.m_Skill2Btn.onClick.AddListener(this.OnSkill2Click);
            this.m_Skill3Btn.onClick.AddListener(this.OnSkill3Click);
            this.m_DismissBtn.onClick.AddListener(this.OnDismissClick);
            this.m_UpgradeBtn.onClick.AddListener(this.OnUpgradeClick);
            this.m_CombineBtn.onClick.AddListener(this.OnConbineClick);

            // These are subscribed for the object's lifetime, not per open, so replies still
            // arrive while ShowUI(false) has hidden the panel. OnDestroy removes both handlers so
            // Client stops calling into a destroyed panel.
            Client.Instance.OnSellDriver += Instance_OnSellDriver;
            Client.Instance.OnLockDriver += Instance_OnLockDriver;
        }

        private void OnDestroy()
        {
            mInstance = null;

            this.m_LockBtn.onClick.RemoveListener(this.OnLockBtnClick);
            this.m_Skill1Btn.onClick.RemoveListener(this.OnSkill1Click);
            this.m_Skill2Btn.onClick.RemoveListener(this.OnSkill2Click);
            this.m_Skill3Btn.onClick.RemoveListener(this.OnSkill3Click);
            this.m_DismissBtn.onClick.RemoveListener(this.OnDismissClick);
            this.m_UpgradeBtn.onClick.RemoveListener(this.OnUpgradeClick);
            this.m_CombineBtn.onClick.RemoveListener(this.OnConbineClick);

            Client.Instance.OnSellDriver -= Instance_OnSellDriver;
            Client.Instance.OnLockDriver -= Instance_OnLockDriver;
        }

        #region 創建/開關UI部分
        private static void CreateInstance()
        {
            // If the prefab can't be loaded, or the lobby has no UITop, the method returns without
            // doing anything; Instance stays null and OpenUI then skips opening.
            var prefab = Resources.Load("Prefab/Lobby3/DriverListUI/DriverListDetailUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
                return;

            RectTransform tTopRect = MonoSingleton<Lobby>.Instance.UITop;
            if (tTopRect != null)
            {
                // Once the prefab is added under tTopRect, Awake on its panel component sets
                // mInstance, and OpenUI checks for that next.
                uGUITools.AddPrefab(tTopRect, prefab);
            }
        }

        public UIEnum.UI UID => UIEnum.UI.DRIVER_LIST_DETAIL;

        public static void OpenUI(string serialId)
        {
            if (Instance == null)
            {
                CreateInstance();
            }
            if (Instance != null)
            {
                // The serial id is handed to UIPanelManager; OpenPopUI expects it as args[0] when
                // isPush is true.
                UIPanelManager.Open(Instance, true, serialId);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            string serialId = string.Empty;
            // A push carries the serial id in args[0]. Otherwise no id is given, so the current
            // driver's serial id is reused to fetch that driver again from LobbyData.AllDrivers.
            if (isPush)
            {
                serialId = args[0] as string;
            }
            else
            {
                if (this.mDriverData != null)
                    serialId = this.mDriverData.SerialId;
            }
            this.mDriverData = LobbyData.AllDrivers.Find((global::Driver d) => { return d.SerialId == serialId; });
            // If no driver matches, including when there was no current driver, the panel closes
            // itself through UIPanelManager instead of showing anything.
            if (mDriverData != null)
            {
                SetDriverInfo();

                ShowUI(true);
            }
            else
            {
                this.CloseUI();
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        /// <summary>
        /// Disabling the canvas and raycaster, rather than the GameObject, keeps the component and
        /// its Client subscriptions alive. m_Canvas.enabled also serves as the visibility flag that
        /// Instance_OnSellDriver reads.
        /// </summary>
        private void ShowUI(bool isShow)
        {
            this.m_Canvas.enabled = isShow;
            this.m_Graphic.enabled = isShow;
        }
        #endregion

        /// <summary>
        /// Rewrites every text, button and skill widget from mDriverData. The exceptions are the
        /// skill selection and m_SkillDetail, which change only when OnSkill1Click finds a first
        /// skill.
        /// </summary>
        private void SetDriverInfo()
        {
            //Driver
            uGUITools.UGUILoadDriverFigure(this.m_DriverImage, this.mDriverData.Id, new Vector2(500, 640));
            this.m_DriverTitle.text = Localization2.Localize(mDriverData.Element.Title);
            this.m_DriverName.text = Localization2.Localize(mDriverData.Id);

            // Level is zero-based, so Level 4 with NowMaxLevel 9 formats as LV.5 /10. SetExp below
            // then overwrites m_Level with only the level derived from experience, and that is the
            // text that stays on screen.
            this.m_Level.text = string.Format(this.DRIVER_LEVEL, mDriverData.Level + 1, mDriverData.NowMaxLevel + 1);

            int nArmorGrow = 0, tGrowArmor;
            // Shown armor is the base Element.Armor plus the growth accumulated up to the current
            // Level; for example, base 120 plus accumulated 35 shows 155. Damage below is worked
            // out the same way from GrowPower and Power.
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, mDriverData.Element.GrowArmor, mDriverData.Level, out tGrowArmor);
            nArmorGrow = tGrowArmor + mDriverData.Element.Armor;
            this.m_Armor.text = nArmorGrow.ToString();

            int nPowerGrow = 0, tGrowPower;
            GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, mDriverData.Element.GrowPower, mDriverData.Level, out tGrowPower);
            nPowerGrow = tGrowPower + mDriverData.Element.Power;
            this.m_Damage.text = nPowerGrow.ToString();

            SetExp();

            SetLockBtnState();

            // Upgrade stays usable until IsPlusToMax is set, and combine until IsLevelToFinal is
            // set; when disabled, each button also gets the disabled sprite and a different label.
            SetUpgradeBtnState(!mDriverData.IsPlusToMax);
            SetCombineBtnState(!mDriverData.IsLevelToFinal);

            SetSkillInfo(this.m_Skill1Name, this.m_Skill1Point, this.mDriverData.Element.Effect1Id, this.mDriverData.EffectV1);
            SetSkillInfo(this.m_Skill2Name, this.m_Skill2Point, this.mDriverData.Element.Effect2Id, this.mDriverData.EffectV2);
            SetSkillInfo(this.m_Skill3Name, this.m_Skill3Point, this.mDriverData.Element.Effect3Id, this.mDriverData.EffectV3);
            // A slot's Max label appears only when the slot has a skill id and its matching
            // EffNIsMax flag is true.
            this.m_Skill1Max.enabled = !string.IsNullOrEmpty(this.mDriverData.Element.Effect1Id) && this.mDriverData.Eff1IsMax;
            this.m_Skill2Max.enabled = !string.IsNullOrEmpty(this.mDriverData.Element.Effect2Id) && this.mDriverData.Eff2IsMax;
            this.m_Skill3Max.enabled = !string.IsNullOrEmpty(this.mDriverData.Element.Effect3Id) && this.mDriverData.Eff3IsMax;

            uGUITools.SetStar(m_StarPanel, mDriverData.Element.Rank);

            // Selects the first skill as the default on each refresh; if the first slot is empty,
            // the selection and the detail text stay as they were.
            OnSkill1Click();
        }

        private void SetExp()
        {
            int nExp, nExpMax;
            // GetExpSector returns the level reached by Exp and fills nExp and nExpMax, which are
            // shown as current over max on the text and the slider.
            int tLevel = DriverInfo.GetExpSector(mDriverData.Element, GameDataDownloader.GrowDriverExpData, mDriverData.Exp, out nExp, out nExpMax);
            this.m_Level.text = "LV." + (tLevel + 1);
            // At or past the level cap, both numbers become the growth table's experience for that
            // level; a value of 800 shows 800/800 with a full slider.
            if (tLevel >= mDriverData.NowMaxLevel)
            {
                int tGrowExp;
                GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, mDriverData.Element.GrowExp, tLevel, out tGrowExp);
                nExp = nExpMax = tGrowExp;
            }
            this.m_Exp.text = string.Format(this.DRIVER_EXP, nExp, nExpMax);
            m_ExpProgressBar.minValue = 0;
            m_ExpProgressBar.maxValue = (float)nExpMax;
            m_ExpProgressBar.value = (float)nExp;
        }

        /// <summary>
        /// An empty or null skillId hides both texts and keeps their old strings. Positive points
        /// get a plus in the plus format (5 gives +5); zero and negative values use the minus
        /// format with no sign added, so 0 shows 0 and -3 shows -3.
        /// </summary>
        private void SetSkillInfo(Text name, Text point, string skillId, int skillPoint)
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

        private void SetLockBtnState()
        {
            // Lock state drives three widgets together: the lock sprite, the dismiss label and
            // whether dismiss can be pressed, so a locked driver cannot start a sale from this
            // panel.
            UGUISpriteTool.ChangerSprite(this.m_LockBtn.image, mDriverData.IsLock ? this.LOCK_IMAGE : this.UNLOCK_IMAGE);
            this.m_DismissBtnText.text = mDriverData.IsLock ? Localization2.Localize("drv034") : Localization2.Localize("drv036");
            this.m_DismissBtn.interactable = !mDriverData.IsLock;
        }

        private void SetUpgradeBtnState(bool enable)
        {
            this.m_UpgradeBtn.interactable = enable;
            UGUISpriteTool.ChangerSprite(this.m_UpgradeBtn.image, enable ? "Common-btn_default.png" : "Common-btn_disabled.png");
            this.m_UpgradeBtnText.text = enable ? Localization2.Localize("btn033") : Localization2.Localize("drv064");
        }

        private void SetCombineBtnState(bool enable)
        {
            this.m_CombineBtn.interactable = enable;
            UGUISpriteTool.ChangerSprite(this.m_CombineBtn.image, enable ? "Common-btn_default.png" : "Common-btn_disabled.png");
            this.m_CombineBtnText.text = enable ? Localization2.Localize("drv035") : Localization2.Localize("drv063");
        }

        /// <summary>
        /// Enables only the select image passed in and hides the other two. The detail text comes
        /// from the localization key skillId + "2" (skill "abc" reads "abc2"), and it is replaced
        /// only when skillId exists in DriverEffectData.
        /// </summary>
        private void SetSkillDetail(string skillId, Image select)
        {
            this.m_SelectImage1.enabled = m_SelectImage1 == select;
            this.m_SelectImage2.enabled = m_SelectImage2 == select;
            this.m_SelectImage3.enabled = m_SelectImage3 == select;

            var detail = GameDataDownloader.DriverEffectData;
            DriverEffectElement element;
            if (detail.TryGetValue(skillId, out element))
            {
                m_SkillDetail.text = Localization2.Localize(skillId + "2");
            }
        }

        private void OnLockBtnClick()
        {
            // Requests the opposite of the current state: a locked driver sends 0 and an unlocked
            // one sends 1, as in lock_open_driver [S12,1]. Nothing changes locally until
            // OnLockDriver reports success.
            int tLock = this.mDriverData.IsLock ? 0 : 1;
            NetworkManager.Instance.WriteSocket(string.Format("lock_open_driver [{0},{1}]", this.mDriverData.SerialId, tLock));
        }

        private void OnSkill1Click()
        {
            // With no driver loaded or an empty first slot, the click changes nothing; the other
            // two skill handlers behave the same way.
            var skillId = this.mDriverData != null ? this.mDriverData.Element.Effect1Id : string.Empty;
            if (!string.IsNullOrEmpty(skillId))
            {
                SetSkillDetail(skillId, m_SelectImage1);
            }
        }

        private void OnSkill2Click()
        {
            var skillId = this.mDriverData != null ? this.mDriverData.Element.Effect2Id : string.Empty;
            if (!string.IsNullOrEmpty(skillId))
            {
                SetSkillDetail(skillId, m_SelectImage2);
            }
        }

        private void OnSkill3Click()
        {
            var skillId = this.mDriverData != null ? this.mDriverData.Element.Effect3Id : string.Empty;
            if (!string.IsNullOrEmpty(skillId))
            {
                SetSkillDetail(skillId, m_SelectImage3);
            }
        }

        private void OnDismissClick()
        {
            // Locked drivers are refused here as well as by the button being non-interactive.
            if (mDriverData.IsLock)
                return;

            int tFlower = 0;
            int tSilver = 0;
            int tGold = 0;
            bool tPromptly = false;

            // Element.Price goes into one of three amounts depending on MoneyType 3, 4 or 6; any
            // other code leaves all three at zero. The amounts are only passed on to DismissCheck.
            switch (mDriverData.Element.MoneyType)
            {
                case 3:
                    tFlower += mDriverData.Element.Price;
                    break;
                case 4:
                    tSilver += mDriverData.Element.Price;
                    break;
                case 6:
                    tGold += mDriverData.Element.Price;
                    break;
            }
            // Rank 3 and above sets the tPromptly flag passed to DismissCheck.
            if (mDriverData.Element.Rank >= 3)
                tPromptly = true;

            // The message key depends on whether the driver is in use in a tank, and the localized
            // driver name fills the format slot of the chosen text.
            string text = mDriverData.IsUseInTank ? Localization2.Localize("drv099") : Localization2.Localize("drv098");
            text = string.Format(text, Localization2.Localize(mDriverData.Id));
            // The callback given to DismissCheck shows a wait panel, which Instance_OnSellDriver
            // closes when any reply arrives, and sends sell_driver with the serial id.
            m_DismissCheck.OpenUI(text, tFlower, tSilver, tGold, tPromptly, delegate ()
            {
                ProcessUI.OpenUI("Wait...");
                NetworkManager.Instance.WriteSocket(string.Format("sell_driver [{0}]", mDriverData.SerialId));
            });
        }

        private void OnUpgradeClick()
        {
            DriverScoreUpgradeUI.OpenUI(mDriverData.SerialId);
        }

        private void OnConbineClick()
        {
            DriverCombineUI.OpenUI(mDriverData.SerialId);
        }

        #region Socket Response
        /// <summary>
        /// On failure, the first list entry is used as the error code and not as a serial id. The
        /// success alert and the close happen only while the panel is visible (a sale from the
        /// drivers' manager leaves a closed panel as it is).
        /// </summary>
        private void Instance_OnSellDriver(bool success, List<string> serialID)
        {
            // The wait panel is closed on every reply, whether it succeeded or failed.
            ProcessUI.CloseUI();
            if (success)
            {
                if (m_Canvas.enabled)
                {
                    LobbyAlertUI.AddMessage(Localization2.Localize("drv047"));
                    CloseUI();
                }
            }
            else
            {
                LobbyAlert.AddSocketError(serialID[0]);
            }
        }

        private void Instance_OnLockDriver(int returnCode, string serialId, bool isLock)
        {
            if (returnCode == 1)
            {
                // Sets the flag on the AllDrivers entry and on every matching entry in each tank's
                // Drivers list, so every list that holds a driver with this SerialId agrees on the
                // lock state.
                var tDriver = LobbyData.AllDrivers.Find(d => d.SerialId == serialId);
                tDriver.IsLock = isLock;

                LobbyData.AllTankInfo.ForEach(t =>
                {
                    t.Drivers.ForEach(d =>
                    {
                        if (d.SerialId == serialId)
                        {
                            d.IsLock = isLock;
                        }
                    });
                });

                // SetLockBtnState reads mDriverData, which is the object taken from AllDrivers, so
                // it already carries the new state when the panel is showing this driver.
                SetLockBtnState();
            }
        }
        #endregion
    }
}
