/*
 * Pop-up tip panel with four tabs, each showing a banner image and localized text, plus a button
 * that jumps to the matching part of the game. OpenUI loads the prefab under the lobby's UITop
 * when no instance exists, relying on the new copy's Awake to set mInstance, and then hands it to
 * UIPanelManager. mCurrentType carries the last clicked tab from OnTabClick to the goto button and
 * to the next pushed open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class PowerUpTipUI : MonoBehaviour, IPopPanel
    {
        public enum PowerUpType
        {
            RecruitDriver,  // 招募駕駛員
            UpgradeDriver,  // 駕駛員升級
            UpgradeWeapon,  // 升級武器
            UpgradeTank     // 升級戰車
        }

        private static PowerUpTipUI mInstance = null;
        public static PowerUpTipUI Instance
        {
            get { return mInstance; }
        }

        [SerializeField]
        private Canvas m_Canvas = null;
        [SerializeField]
        private GraphicRaycaster m_Graphic = null;
        [SerializeField]
        private RectTransform m_SelfPanel = null;

        [SerializeField]
        private RawImage m_Content = null;
        [SerializeField]
        private Text m_ContentText = null;
        [SerializeField]
        private Button m_GotoBtn = null;
        [SerializeField]
        private Tab m_Tab = null;

        /// <summary>
        /// Kept across closes, so a pushed reopen returns to the same tab. The goto button targets
        /// the last tab clicked, or RecruitDriver before any click.
        /// </summary>
        private PowerUpType mCurrentType = PowerUpType.RecruitDriver;

        void Awake()
        {
            mInstance = this;

            m_Tab.OnTabCallback += OnTabClick;
            m_GotoBtn.onClick.AddListener(OnGotoBtnClick);
        }

        void OnDestroy()
        {
            mInstance = null;

            m_Tab.OnTabCallback -= OnTabClick;
            // Mirrors Awake so a destroyed panel leaves no handlers on the tab or button.
            m_GotoBtn.onClick.RemoveListener(OnGotoBtnClick);
        }

        private static void CreateInstance()
        {
            GameObject perfab = Resources.Load("Prefab/Lobby3/PowerUpTipUI/PowerUpTipUI", typeof(GameObject)) as GameObject;
            if (perfab == null)
            {
                return;
            }

            // With no UITop nothing is created, and OpenUI then opens nothing because mInstance
            // stays null.
            RectTransform ui_top = MonoSingleton<Lobby>.Instance.UITop;
            if (ui_top != null)
            {
                GameObject obj = uGUITools.AddPrefab(ui_top, perfab);
                if (obj == null)
                {
                    // 防呆 避免 UI 少heirachey
                }
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.POWER_UP_TIP; } }

        public static void OpenUI()
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                UIPanelManager.Open(Instance, false);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);

            if (isPush)
            {
                // Only a pushed open reselects the stored tab; otherwise the tab is left as it
                // was.
                m_Tab.Open((int)mCurrentType, true);
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            // The canvas and its raycaster switch together, so a hidden panel neither draws nor
            // catches clicks. Showing also moves the panel after its siblings.
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;

            if (isShow)
            {
                m_SelfPanel.SetAsLastSibling();
            }
        }

        private void OnTabClick(TabButton button)
        {
            // The tab's page number maps onto the enum in declared order, from 0 RecruitDriver to
            // 3 UpgradeTank. Any other page leaves picName and stringId empty.
            PowerUpType type = (PowerUpType)button.page;

            // 設定tab顯示的文字與圖片
            string picName = string.Empty;
            string stringId = string.Empty;
            switch (type)
            {
                case PowerUpType.RecruitDriver:
                    picName = "banner_enhance01";
                    stringId = "inf150";
                    break;

                case PowerUpType.UpgradeDriver:
                    picName = "banner_enhance02";
                    stringId = "inf151";
                    break;

                case PowerUpType.UpgradeWeapon:
                    picName = "banner_enhance03";
                    stringId = "inf152";
                    break;

                case PowerUpType.UpgradeTank:
                    picName = "banner_enhance04";
                    stringId = "inf153";
                    break;
            }

            uGUITools.UGuiLoadingIcon(m_Content, picName, new Vector2(760, 400));
            m_ContentText.text = Localization2.Localize(stringId);

            // Stored last, after the content is set, for OnGotoBtnClick and the next pushed open.
            mCurrentType = type;
        }

        private void OnGotoBtnClick()
        {
            // The tip is closed before the link opens; a type outside the four cases only closes
            // it.
            CloseUI();

            switch (mCurrentType)
            {
                case PowerUpType.RecruitDriver:
                    AchievementLink.OpenLink(AchievementLink.Link.EliteRecruit);
                    break;

                case PowerUpType.UpgradeDriver:
                    AchievementLink.OpenLink(AchievementLink.Link.DriverUpgrade);
                    break;

                case PowerUpType.UpgradeWeapon:
                    AchievementLink.OpenLink(AchievementLink.Link.Weapon);
                    break;

                case PowerUpType.UpgradeTank:
                    AchievementLink.OpenLink(AchievementLink.Link.TankUpgrade);
                    break;

                default: break;
            }
        }
    }
}
