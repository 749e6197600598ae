/*
 * Lets the player pick a nation in two steps, a region panel and then a nation panel, and reports
 * the flag code to the callback passed to Open. The callback reaches OpenPopUI as args[0] through
 * UIPanelManager.Open and is held in mCallback until destroy. Nation rows are parsed from
 * textAsset once and cached, and nation buttons are pooled across regions. Closing from the region
 * panel reports an empty string; confirming reports the highlighted flag's sprite name without
 * .png.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_NationSelector : UGUISingleton<U_NationSelector>, IPopPanel
    {
        private const string PREFAB = "UGUIPrefab/UI/U_NationSelector";

        /// <summary>
        /// 選單資料
        /// </summary>
        public TextAsset textAsset;
        /// <summary>
        /// 國籍選項按鈕
        /// </summary>
        public GameObject NationButtonPrefab;
        public RectTransform Control;
        public RectTransform RegionPanel;
        public Button RegionCloseButton;
        public RectTransform NationPanel;
        public Button BackToRegionButton;
        public ScrollRect NationScrollPanel;
        public Button ConfirmButton;
        private Action<string> mCallback;
        private List<U_NationButton> mButtons;
        private List<NationInfo> mNations;

        public UIEnum.UI UID { get { return UIEnum.UI.NATION_SELECTOR; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // args[0] must be an Action<string>; any other object leaves the callback null, so no
            // result is reported.
            Instance.mCallback = args[0] as Action<string>;
            IsVisible = true;
        }

        public void ClosePopUI()
        {
            IsVisible = false;
            Destroy(gameObject);
        }

        public static void Open(Action<string> callback)
        {
            if (U_NationSelector.Instance == null)
            {
                uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, Resources.Load<GameObject>(PREFAB));
            }
            else
            {
                // An existing selector is made visible again instead of a new one being
                // instantiated.
                U_NationSelector.Instance.IsVisible = true;
            }

            UIPanelManager.Open(U_NationSelector.Instance, false, callback);
        }

        protected override void Awake()
        {
            base.Awake();
            mButtons = new List<U_NationButton>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            mCallback = null;
        }

        private void Start()
        {
            RegionCloseButton.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                IsVisible = false;
                if (mCallback != null)
                {
                    mCallback(string.Empty);
                }
                UIPanelManager.CloseLast();
            });

            // Back to Region select
            BackToRegionButton.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                Utility.SetActive(RegionPanel, true);
                Utility.SetActive(NationPanel, false);
            });

            // Confirm select
            ConfirmButton.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                // GetComponentsInChildren skips inactive objects by default, so buttons turned off
                // for other regions are not candidates. The pick is the visible button whose
                // HighlightBox is on.
                U_NationButton[] e = NationPanel.GetComponentsInChildren<U_NationButton>();
                U_NationButton selectedNation = Array.Find(e, b => b.IsVisible && b.HighlightBox.enabled);
                // If nothing was selected
                if (selectedNation == null)
                {
                    // With nothing highlighted, the click does nothing and the selector stays
                    // open.
                    return;
                }
                if (mCallback != null)
                {
                    mCallback(UGUISpriteTool.RemovePNG(selectedNation.Flag.sprite.name));
                }
                // The panels are reset so the next visit starts at region selection.
                Utility.SetActive(RegionPanel, true);
                Utility.SetActive(NationPanel, false);

                UIPanelManager.CloseLast();
            });
        }

        public void ShowNationsInRegion(string RegionCode)
        {
            Utility.SetActive(RegionPanel, false);
            Utility.SetActive(NationPanel, true);
            // The CSV is parsed on first use only; later regions filter the cached list.
            if (mNations == null)
            {
                mNations = NationCsvParser.Parse(textAsset.bytes);
            }
            List<NationInfo> nations = mNations.FindAll(n => n.Region == RegionCode);
            
            // Buttons are reused by index. For a region of 5 nations with 8 pooled buttons,
            // buttons 0 to 4 are re-initialised and ordered by ZOrder, and buttons 5 to 7 are
            // turned off below.
            for (int i = 0; i < nations.Count; i++)
            {
                U_NationButton nation;
                if (i < mButtons.Count)
                {
                    nation = mButtons[i];
                }
                else
                {
                    nation = uGUITools.AddPrefab(this.NationScrollPanel.content, this.NationButtonPrefab).GetComponent<U_NationButton>();
                    mButtons.Add(nation);
                }
                nation.gameObject.SetActive(true);
                nation.IsVisible = true;
                nation.ZOrder = i;
                nation.Initial(nations[i]);
            }
            // Scrolls the list back to its start for each region.
            NationScrollPanel.content.anchoredPosition=Vector2.zero;
            
            // Close others
            for (int i = nations.Count; i < mButtons.Count; i++)
            {
                mButtons[i].SetActive(false);
            }
        }
    }
}
