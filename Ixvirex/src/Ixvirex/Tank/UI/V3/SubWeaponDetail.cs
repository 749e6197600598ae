/*
 * Fills a popup with one sub-weapon's details: its name, animated icon, description, current
 * damage, reload and amount, stars for its level, and one row per upgrade level. UIPanelManager
 * opens it and calls OpenPopUI with the weapon as the single argument. ShowUI toggles the canvas
 * and raycasting together, and isOpen reads the canvas flag. The upgrade rows are instantiated on
 * the first showing and reused afterwards, and each row's value is the base stat plus every growth
 * of the same type up to that level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    public class SubWeaponDetail : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private RawImage m_Animator;

        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Description;

        [SerializeField]
        private Text m_CurrentDamage;
        [SerializeField]
        private Text m_CurrentReload;
        [SerializeField]
        private Text m_CurrentAmount;

        [SerializeField]
        private GameObject m_UpgradePhasePanel;
        [SerializeField]
        private GameObject m_UpgradePhasePrefab;
        [SerializeField]
        private Image[] m_StarList;

        private ClientSubWeapon mWeaponData;
        /// <summary>
        /// Holds one row per level up to SUBWAPON_MAX_LEVEL, created once by CheckUpgradePhase and
        /// kept for later openings.
        /// </summary>
        private List<SubWeaponUpgradePhase> mUpgradePhaseList = new List<SubWeaponUpgradePhase>();

        public bool isOpen
        {
            get
            {
                return m_Canvas.enabled;
            }
        }

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.SUBWEAPON_DETAIL;
            }
        }

        public void OpenUI(ClientSubWeapon weapon)
        {
            UIPanelManager.Open(this, true, weapon);
        }

        public void CloseUI()
        {
            UIPanelManager.Close(this);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Any other argument count, or an argument that is not a ClientSubWeapon, leaves the
            // panel as it is.
            if (args.Length != 1) return;

            mWeaponData = args[0] as ClientSubWeapon;

            if (mWeaponData != null)
            {
                ShowUI(true);

                ShowContent();
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            // Raycast handling follows visibility, so the hidden panel stops handling raycasts.
            m_GraphicEx.handleRaycast = isShow;
        }

        private void ShowContent()
        {
            // Must run before SetUpgradePhaseInfo, which fills the rows created here.
            CheckUpgradePhase();
            m_Title.text = Localization2.Localize(mWeaponData.Id);
            uGUITools.UGuiLoadingIcon(m_Animator, mWeaponData.Id, new Vector2(230, 230));
            // The description key is the weapon id with "1" appended; for example, 40006 looks up
            // 400061.
            m_Description.text = Localization2.Localize(mWeaponData.Id + "1");
            // The custom format keeps up to two decimals and adds the literal prefix, so Power
            // 12.5 shows "/ 12.5" and Reload 3 shows "/ 3s".
            m_CurrentDamage.text = mWeaponData.Power.ToString("/ 0.##");
            m_CurrentReload.text = mWeaponData.Reload.ToString("/ 0.##s");
            m_CurrentAmount.text = mWeaponData.Amount.ToString("/ 0.##");
            SetLevel(mWeaponData.Level);
            SetUpgradePhaseInfo();
        }

        //將level顯示成星星
        private void SetLevel(int level)
        {
            // Star i is lit when i is below level. For example, level 2 with five stars lights the
            // first two, and a level above the star count lights them all.
            for (int i = 0; i < m_StarList.Length; i++)
                m_StarList[i].enabled = i < level;
        }

        //設定升級資訊
        private void SetUpgradePhaseInfo()
        {
            // Rows are filled only when all of them exist. A prefab without the row component
            // leaves the count short and the rows unfilled.
            if (mUpgradePhaseList.Count != ClientSubWeapon.SUBWAPON_MAX_LEVEL) return;

            if (GameDataDownloader.GrowGunData == null) return;

            for (int i = 0; i < ClientSubWeapon.SUBWAPON_MAX_LEVEL; i++)
            {
                GrowGunElement growGunElement;
                GrowGunItem growItem;
                // Levels missing from the grow data keep their row as it was. Reload and keeping
                // time get an "s" suffix, and a row counts as upgraded once the weapon level
                // reaches it.
                if (GameDataDownloader.GrowGunData.GetGrowGunItem(mWeaponData.GrowGun2, i + 1, out growGunElement,out growItem))
                {
                    float value = GetUpgradedValue(i + 1, growItem.growType, growGunElement);
                    string str = growItem.growType == "reload" || growItem.growType == "keeping_time" ? value.ToString("0.##s") : value.ToString("0.##");
                    bool hasUpgraded = mWeaponData.Level >= i + 1;

                    mUpgradePhaseList[i].SetUpgradePhaseInfo(i+1, growItem.typeText, str, hasUpgraded);
                }
            }
        }

        private void CheckUpgradePhase()
        {
            if (mUpgradePhaseList.Count <= 0)
            {
                for (int i = 0; i < ClientSubWeapon.SUBWAPON_MAX_LEVEL; i++)
                {
                    GameObject newGameObject = uGUITools.AddPrefab(m_UpgradePhasePanel, m_UpgradePhasePrefab);
                    SubWeaponUpgradePhase phase = newGameObject.GetComponent<SubWeaponUpgradePhase>();
                    if (phase != null)
                        mUpgradePhaseList.Add(phase);
                }
            }
        }

        //計算強化後數值
        private float GetUpgradedValue(int level, string type, GrowGunElement element)
        {
            // Starts from the weapon's base stat of that type, or 0 for an unknown type, then adds
            // the growth of each matching entry among the first level entries of GrowGunList. For
            // example, with base power 10 and entries power +2, reload -0.5 and power +3, level 3
            // gives 15 and level 2 gives 12.
            float value = 0;
            switch (type)
            {
                case "power": value = mWeaponData.element.Power; break;
                case "amount": value = mWeaponData.element.Amount; break;
                case "bullet_num": value = mWeaponData.element.BulletNum; break;
                case "sense_range": value = mWeaponData.element.SenseRange; break;
                case "reload": value = mWeaponData.element.Reload; break;
                case "keeping_time": value = mWeaponData.element.KeepingTime; break;
                case "explode_range": value = mWeaponData.element.ExplodeRange; break;
            }
            for (int i = 0; i < level; i++)
            {
                if (element.GrowGunList[i].growType == type)
                {
                    value += element.GrowGunList[i].growValue;
                }
            }

            return value;
        }
    }
}
