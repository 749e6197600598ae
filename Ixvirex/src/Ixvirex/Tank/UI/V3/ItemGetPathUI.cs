/*
 * Shows a popup listing the ways to get an item, opened through the static OpenUI with an item id.
 * OpenUI builds the single instance from a Resources prefab under the lobby's top UI when none
 * exists, then hands it and the id to UIPanelManager. OpenPopUI shows the popup, restarts a
 * scrolling marquee coroutine and builds one entry per obtain method found in
 * GameDataDownloader.ItemData. Clicks on an entry go to DirectGo. The close button and background
 * overlay both go through CloseUI, and ClosePopUI removes the entries and stops the marquee.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class ItemGetPathUI : MonoBehaviour, IPopPanel
    {
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.ITEM_GETPATH_UI; }
        }

        /// <summary>
        /// Resources paths: the first is the popup itself, loaded once by InstanceUI; the second is
        /// one obtain-method entry, loaded again for every entry in ItemShow.
        /// </summary>
        private const string PREFAB_PATH = "Prefab/Lobby3/TankAdvancedUI/ItemGetPathUI/ItemGetPathUI";
        private const string ITEM_PREFAB_PATH = "Prefab/Lobby3/TankAdvancedUI/ItemGetPathUI/ItemGetPathObj";
        public static ItemGetPathUI Instance;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private RectTransform m_ItemGetPathUI;
        [SerializeField]
        private RectTransform m_MarqueeObj;
        [SerializeField]
        private RectTransform m_MarqueeContent;
        [SerializeField]
        private RectTransform m_ItemContent;
        [SerializeField]
        private EventTrigger m_MainOverlay;
        [SerializeField]
        Button m_CloseBtn;

        List<ItemGetPathObjScript> mItemList;
        /// <summary>
        /// Marquee start position and the x at which it wraps back to the start, both computed in
        /// Awake from the marquee and content widths.
        /// </summary>
        Vector3 m_MarqueeOriPos;
        private float m_LimitRect;
        private static float ITEM_ELEMENT_WIDTH = 205.0f;

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // args[0] carries the item id from OpenUI; with no id the popup closes itself instead
            // of opening.
            if (args.Length > 0 && args[0] != null)
            {
                IsVisible = true;
                m_ItemGetPathUI.SetAsLastSibling();
                m_MarqueeObj.anchoredPosition3D = m_MarqueeOriPos;
                StartCoroutine(MarqueeShow());
                ItemShow(args[0].ToString());
            }
            else 
            {
                CloseUI();   
            }    
        }

        public void ClosePopUI()
        {   
            if (mItemList.Count > 0)
            {
                for (int i = 0; i < mItemList.Count; i++)
                {
                    mItemList[i].Remove();
                }
                mItemList.Clear();
            }

            IsVisible = false;
            // Stops the MarqueeShow/MarqueeShow2 chain, which otherwise keeps restarting itself.
            StopAllCoroutines();
        }

        public static void OpenUI(string ItemId)
        {
            if (Instance == null) 
            {
                InstanceUI();
            }
            UIPanelManager.Open(Instance, false, ItemId);
        }

        static void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        /// <summary>
        /// Instance is expected to be set by Awake on the ItemGetPathUI in the added prefab; the
        /// second null check logs when adding the prefab left Instance unset.
        /// </summary>
        static void InstanceUI()
        {
            if (Instance == null)
            {
                if (Lobby.Instance != null && Lobby.Instance.UITop != null)
                {
                    uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load(PREFAB_PATH) as GameObject);
                }
                else 
                {
                    Debug.LogError("LobbyCanvas is Null Not Create");
                    return;
                }

                if (null == Instance)
                {
                    Debug.LogError("Prefab/Lobby3/TankAdvancedUI/ItemGetPathUI/ItemGetPathUILoading Is Null");
                }
            }
        }

        /// <summary>
        /// Static, so reading or setting it requires Instance to exist; any alpha above 0 counts as
        /// visible, and the setter also toggles interaction and raycast blocking so a hidden popup
        /// catches no clicks.
        /// </summary>
        public static bool IsVisible
        {
            get
            {
                return Instance.m_CanvasGroup != null && Instance.m_CanvasGroup.alpha > 0;
            }
            private set
            {
                Instance.m_CanvasGroup.alpha = value ? 1 : 0;
                Instance.m_CanvasGroup.interactable = value;
                Instance.m_CanvasGroup.blocksRaycasts = value;
            }

        }

        void Awake()
        {
            Instance = this;
            mItemList = new List<ItemGetPathObjScript>();
           
            // Replaces any trigger entries already on the overlay with a single click-to-close
            // entry.
            m_MainOverlay.delegates = new List<EventTrigger.Entry>()
            {
                InfoOverlay_Click(),
            };
            m_CloseBtn.onClick.AddListener(() => {
                SoundMgr.ClickSound();
                CloseUI();
            });
            // Places the marquee centre half of each rect's width to the right; e.g. marquee width
            // 200 and content width 400 give start x 300 and wrap limit -300.
            m_MarqueeObj.anchoredPosition3D = new Vector3(m_MarqueeObj.sizeDelta.x / 2 + m_MarqueeContent.sizeDelta.x / 2, 0, 0);
            m_MarqueeOriPos = m_MarqueeObj.anchoredPosition3D;
            m_LimitRect = -m_MarqueeObj.sizeDelta.x / 2 + -m_MarqueeContent.sizeDelta.x / 2;
            
            StopAllCoroutines();
        }

        void OnDestroy()
        {
            StopAllCoroutines();
            Instance = null;
        }

        /// <summary>
        /// Moves the marquee 10 units left per frame by starting a new copy of itself each frame;
        /// at x exactly 0 it hands off to MarqueeShow2 for a 5-second pause, and at the limit it
        /// jumps back to the start. With start 300, x reaches 0 after 30 frames; a start of 305
        /// never equals 0 and so never pauses.
        /// </summary>
        IEnumerator MarqueeShow()
        {
            m_MarqueeObj.anchoredPosition3D += new Vector3(-10, 0, 0);
            if (m_MarqueeObj.anchoredPosition3D.x == 0)
            {
                StartCoroutine(MarqueeShow2());
                yield break;
            }
            if (m_MarqueeObj.anchoredPosition3D.x <= m_LimitRect)
            {
                m_MarqueeObj.anchoredPosition3D = m_MarqueeOriPos;
            }
            yield return 1;
            StartCoroutine(MarqueeShow());
        }

        IEnumerator MarqueeShow2() 
        {
            yield return new WaitForSeconds(5);
            StartCoroutine(MarqueeShow());
        }

        void ItemShow(string Id)
        {
            ItemElement element;
            string[] itemId = new string[0];
            // On a failed lookup itemId stays empty, so after the alert and CloseUI the loop below
            // creates no entries.
            if(GameDataDownloader.ItemData.TryGetValue(Id, out element))
            {
                // ObtainMethod is a ';'-separated list; each segment must parse with int.Parse as
                // an entry's target id, or a FormatException is thrown.
                itemId = element.ObtainMethod.Split(';');
            }
            else
            {
                LobbyAlertUI.AddMessage("取得資料失敗");
                CloseUI();
            }
            
            int _itemCount = itemId.Length;
            m_ItemContent.sizeDelta = new Vector2(ITEM_ELEMENT_WIDTH * (float)_itemCount, m_ItemContent.sizeDelta.y);
            for (int i = 0; i < _itemCount; i++)
            {
                ItemGetPathObjScript item = uGUITools.AddPrefab(m_ItemContent, Resources.Load(ITEM_PREFAB_PATH) as GameObject).GetComponent<ItemGetPathObjScript>();
                item.ItemSet(int.Parse(itemId[i]));
                item.OnItemClick += DirectGo;
                mItemList.Add(item);
            }

            // More than four entries overflow the view, so the content is pivoted at its left edge
            // and grows rightward, while up to four stay centred; resetting anchoredPosition
            // brings the first entry back into view.
            if (_itemCount > 4) {
                m_ItemContent.pivot = new Vector2(0, 0.5f);
            }
            else {
                m_ItemContent.pivot = new Vector2(0.5f, 0.5f);
            }
            m_ItemContent.anchoredPosition3D = new Vector3(0, 0);
        }

        /// <summary>
        /// Passes the clicked entry's id to AchievementLink.OpenLink after asking UIPanelManager to
        /// open SingleModeUI through OpenAfterRemoveAll.
        /// </summary>
        void DirectGo(int targetView) {
            UIPanelManager.OpenAfterRemoveAll(SingleModeUI.Instance);
            AchievementLink.OpenLink(targetView);
        }

        private EventTrigger.Entry InfoOverlay_Click()
        {
            return GetEntry(EventTriggerType.PointerClick, delegate (BaseEventData baseEventData)
            {
                CloseUI();
            });
        }

        EventTrigger.Entry GetEntry(EventTriggerType triggerType, UnityEngine.Events.UnityAction<BaseEventData> handler)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = triggerType;
            entry.callback = new EventTrigger.TriggerEvent();
            entry.callback.AddListener(handler);
            return entry;
        }
    }
}
