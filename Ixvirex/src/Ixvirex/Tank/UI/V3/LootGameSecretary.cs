/*
 * Shows the loot game helper popup: an NPC avatar, a banner and five tip pages chosen by tab
 * buttons. OpenUI creates the singleton from a prefab under the lobby's UITop when none exists and
 * hands it to UIPanelManager. OpenPopUI and ClosePopUI show and hide it through its CanvasGroup
 * rather than deactivating it, and they start and stop the crystal tween. SwitchPage shows one
 * page of PageGroup and, for pages 2 to 5, enables the matching ButtonGroup button, whose click
 * runs DirectGo to close the popup and ask LootGame to show tips for the page last chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using DaikonForge.Tween.Components;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGameSecretary : MonoSingleton<LootGameSecretary>, IPopPanel
    {
        private const string PREFAB_PATH = "Prefab/Lobby3/LootGame/LootGameSecretary";
        /// <summary>
        /// Page last chosen by SwitchPage; DirectGo passes it on to LootGame.
        /// </summary>
        private NowShowTip mNowShowTip;

        public enum NowShowTip
        {
            /// <summary>
            /// The values are used as indexes: page1 is index 0 in PageGroup, and page2 to page5
            /// map to ButtonGroup indexes 0 to 3.
            /// </summary>
            page1, page2, page3, page4, page5
        }
        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Button m_MainOverlay;                //主介面的幻影遮罩

        [SerializeField]
        private Button m_TipsButton1;

        [SerializeField]
        private Button m_TipsButton2;

        [SerializeField]
        private Button m_TipsButton3;

        [SerializeField]
        private Button m_TipsButton4;

        [SerializeField]
        private Button m_TipsButton5;

        [SerializeField]
        private MarqueeText m_TabText1;

        [SerializeField]
        private MarqueeText m_TabText2;

        [SerializeField]
        private MarqueeText m_TabText3;

        [SerializeField]
        private MarqueeText m_TabText4;

        [SerializeField]
        private MarqueeText m_TabText5;

        [SerializeField]
        private Text m_TipsContent1;

        [SerializeField]
        private RawImage m_Avatar;

        [SerializeField]
        private RawImage m_Banner;

        [SerializeField]
        private CanvasGroup m_AvatarCanvas;

        [SerializeField]
        private TweenVector2Property m_CrystalTweenAni;

        public List<Image> HelpBtnCheckImageGroup;

        /// <summary>
        /// Tip pages in enum order; SwitchPage needs at least five entries.
        /// </summary>
        public List<CanvasGroup> PageGroup;

        /// <summary>
        /// Jump buttons for pages 2 to 5, in that order; each is clickable only while its own page
        /// is shown.
        /// </summary>
        public List<Button> ButtonGroup;

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.LOOT_GAME_SECRETARY;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
            m_CrystalTweenAni.Play();

            if(TeachManager.Guideing)
            {
                TeachManager.StepEndGoNext(1105);
            }

            // Tab labels are localized again on every open.
            m_TabText1.SetText(Localization2.Localize("tour025"));
            m_TabText2.SetText(Localization2.Localize("tour027"));
            m_TabText3.SetText(Localization2.Localize("tour029"));
            m_TabText4.SetText(Localization2.Localize("tour031"));
            m_TabText5.SetText(Localization2.Localize("tour033"));
        }

        public void ClosePopUI()
        {
            IsVisible = false;
            m_CrystalTweenAni.Stop();
        }

        /// <summary>
        /// Adds the prefab under UITop only when no instance exists. The prefab is expected to
        /// become the singleton instance, and the second check confirms that it did.
        /// </summary>
        private static void InstanceUI()
        {
            if (MonoSingleton<LootGameSecretary>.Instance == null)
            {
                if (Lobby.Instance != null && Lobby.Instance.UITop != null)
                {
                    uGUITools.AddPrefab(Lobby.Instance.UITop,Resources.Load(PREFAB_PATH) as GameObject);
                }
                else
                {
                    // Without a lobby UI root nothing is created, and OpenUI goes on to pass a
                    // null instance.
                    Debug.LogError("LobbyCanvas is Null Not Create");
                    return;
                }

                if (MonoSingleton<LootGameSecretary>.Instance == null)
                {
                    Debug.LogError("Prefab/Lobby3/LootGame/LootGameSecretaryLoading Is Null");
                }
            }
        }

        /// <summary>
        /// Write-only. Alpha, interaction and raycast blocking change together, so a hidden panel
        /// stays in the scene but takes no input.
        /// </summary>
        bool IsVisible
        {
            set
            {
                m_CanvasGroup.alpha = value ? 1f : 0f;
                m_CanvasGroup.interactable = value;
                m_CanvasGroup.blocksRaycasts = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_CloseBtn.onClick.AddListener(BtnCloseUI);
            // Clicking the overlay closes the popup without the click sound that the close button
            // plays.
            m_MainOverlay.onClick.AddListener(CloseUI);
            m_TipsButton1.onClick.AddListener(()=> SwitchPage(NowShowTip.page1));
            m_TipsButton2.onClick.AddListener(()=> SwitchPage(NowShowTip.page2));
            m_TipsButton3.onClick.AddListener(()=> SwitchPage(NowShowTip.page3));
            m_TipsButton4.onClick.AddListener(()=> SwitchPage(NowShowTip.page4));
            m_TipsButton5.onClick.AddListener(()=> SwitchPage(NowShowTip.page5));
            // All jump buttons share DirectGo, which relies on mNowShowTip rather than on which
            // button was pressed.
            for (int i = 0; i < ButtonGroup.Count; i++)
            {
                ButtonGroup[i].onClick.AddListener(DirectGo);
            }

            // The popup starts hidden until OpenPopUI is called.
            IsVisible = false;
        }

        void Start()
        {
            uGUITools.UGuiLoadingIcon(m_Avatar, "img_NPC", new Vector2(520, 545));
            uGUITools.UGuiLoadingIcon(m_Banner, "img_exchange", new Vector2(760, 240));
            // Page 1 is shown by default once the avatar and banner images are requested.
            SwitchPage(NowShowTip.page1);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public static void OpenUI()
        {
            if (MonoSingleton<LootGameSecretary>.Instance == null)
            {
                InstanceUI();
            }
            UIPanelManager.Open(MonoSingleton<LootGameSecretary>.Instance, false);
        }

        public void CloseUI()
        {
            UIPanelManager.Close(MonoSingleton<LootGameSecretary>.Instance);
        }

        void BtnCloseUI()
        {
            SoundMgr.ClickSound();
            CloseUI();
        }

        void SwitchPage(NowShowTip nowtip)
        {
            SoundMgr.ClickSound();
            mNowShowTip = nowtip;
            // All jump buttons are disabled first, and page 1 leaves them all disabled.
            for (int i = 0; i < ButtonGroup.Count; i++)
            {
                ButtonGroup[i].interactable = false;
            }
            for (int i = 0; i < PageGroup.Count; i++)
            {
                PageGroup[i].alpha = 0;
                PageGroup[i].interactable = false;
                PageGroup[i].blocksRaycasts = false;
            }
            // The enum value picks the page, so page3 shows PageGroup[2].
            PageGroup[(int)mNowShowTip].alpha = 1;
            PageGroup[(int)mNowShowTip].interactable =true;
            PageGroup[(int)mNowShowTip].blocksRaycasts = true;

            if (mNowShowTip == NowShowTip.page1)
            {
                // The page 1 greeting inserts the player's nickname into the localized format
                // string.
                m_TipsContent1.text = string.Format(Localization2.Localize("tour026"),Client.Instance.SessionInfo.Nickname);
                m_AvatarCanvas.alpha = 1;
                m_CrystalTweenAni.Play();
            }
            else
            {
                m_CrystalTweenAni.Stop();
                m_AvatarCanvas.alpha = 0;
                // Enables this page's jump button, so page3 enables ButtonGroup[1].
                ButtonGroup[(int)mNowShowTip -1].interactable = true;
            }
        }

        private void DirectGo()
        {
            SoundMgr.ClickSound();
            UIPanelManager.Close(MonoSingleton<LootGameSecretary>.Instance);
            MonoSingleton<LootGame>.Instance.ShowTips(mNowShowTip);
        }
    }
}
