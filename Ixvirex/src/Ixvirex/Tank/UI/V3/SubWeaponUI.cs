/*
 * A singleton lobby panel that lists sub-weapons by category in a virtualized scroll view and
 * opens a detail view for a chosen one. OpenUI creates the prefab on first use and hands the panel
 * to UIPanelManager, which drives OpenPopUI and ClosePopUI. When LobbyData marks the data stale,
 * the panel hides its content behind a loading image, asks the server for ownership info and lets
 * the reply handler open the first tab. Otherwise it opens the first tab at once. Each tab click
 * picks a list of weapon ids and virtualizes the matching entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    public class SubWeaponUI : MonoBehaviour, IPopPanel
    {
        private static SubWeaponUI mInstance = null;
        public static SubWeaponUI Instance { get { return mInstance; } }

        /// <summary>
        /// False when no instance exists; otherwise it reports the canvas state that ShowUI
        /// toggles.
        /// </summary>
        public static bool isOpen
        {
            get { return Instance == null ? false : Instance.m_Canvas.enabled; }
        }

        public static bool isDetailOpen
        {
            get { return Instance == null ? false : Instance.m_SubWeaponDetail.isOpen; }
        }

        [SerializeField] Canvas m_Canvas;
        [SerializeField] GraphicRaycaster m_Graphic;
        [SerializeField] RectTransform m_SelfPanel;
        [SerializeField] CanvasGroup m_ContentPanel;
        [SerializeField] Image m_LoadingImage;

        [SerializeField] UGUIClipHelpper m_ClipHelpper;
        [SerializeField] Tab m_Tab;
        [SerializeField] SubWeaponDetail m_SubWeaponDetail;

        /// <summary>
        /// OnTabClick casts button.page straight to this enum, so the order must match the tab
        /// pages; None is the value before any tab has been chosen.
        /// </summary>
        public enum TabType
        {
            All,
            Remote,
            Short,
            Support,
            None,
        }

        /// <summary>
        /// Set only when this panel sends the server request, so that only its own reply reopens
        /// the first tab.
        /// </summary>
        private bool mIsContentRefresh = false;
        private TabType mCurrentTabType = TabType.None;

        void Awake()
        {
            mInstance = this;

            m_Tab.OnTabCallback += OnTabClick;

            Client.Instance.OnGetGarageGun2Number += Instance_OnGetGarageGun2Number;

            // The teach-end handler is subscribed only if a guide is running at Awake; OnDestroy
            // checks Guideing again, so unsubscribing depends on the flag at that later time.
            if (TeachManager.Guideing)
            {
                TeachManager.Instance.OnTeachEnd += Instance_OnTeachEnd;
            }
        }

        void OnDestroy()
        {
            mInstance = null;

            m_Tab.OnTabCallback -= OnTabClick;

            Client.Instance.OnGetGarageGun2Number -= Instance_OnGetGarageGun2Number;
            if (TeachManager.Guideing)
            {
                TeachManager.Instance.OnTeachEnd -= Instance_OnTeachEnd;
            }
        }

        /// <summary>
        /// Adds the prefab under the lobby's UIRoot; Instance is set by the new object's Awake, not
        /// here. A missing prefab or parent leaves Instance null, and OpenUI then opens nothing.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/SubWeaponUI/SubWeaponUI", typeof(GameObject)) as GameObject;

            if (prefab == null)
                return;

            RectTransform parent = Lobby.Instance.UIRoot;

            if (parent != null)
            {
                GameObject go = parent.AddPrefab(prefab);

                if (go == null)
                    return;
            }
        }

        #region IPopPanel

        public UIEnum.UI UID { get { return UIEnum.UI.SUBWEAPON; } }

        public static void OpenUI()
        {
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                UIPanelManager.Open(Instance);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        /// <summary>
        /// isPush true is a fresh open; false is a return to this panel and only shows the content
        /// again. A fresh open with stale data hides the content and shows the loading image until
        /// the server reply triggers the tab.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            if (isPush)
            {
                if (LobbyData.isSubWeaponNeedRefresh)
                {
                    mIsContentRefresh = true;
                    Instance.ShowContent(false);
                    GetSubWeaponFromServer();
                }
                else
                {
                    m_Tab.Open(0, true);
                }
            }
            else
            {
                Instance.ShowContent(true);
            }

            // Moving to last sibling draws this panel above the others under the same parent.
            m_SelfPanel.SetAsLastSibling();
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            ShowContent(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        /// <summary>
        /// Content and loading image are exclusive: hidden content also stops input and raycasts
        /// while the loading image is shown.
        /// </summary>
        private void ShowContent(bool isShow)
        {
            m_ContentPanel.alpha = isShow ? 1 : 0;
            m_ContentPanel.interactable = isShow;
            m_ContentPanel.blocksRaycasts = isShow;

            m_LoadingImage.enabled = !isShow;
        }

        /// <summary>
        /// Reopens the current tab; before any tab click mCurrentTabType is None, which casts to
        /// page 4.
        /// </summary>
        public void Refresh()
        {
            m_Tab.Open((int)mCurrentTabType, true);
        }

        #endregion

        private void GetSubWeaponFromServer()
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_gun2_own_info");
        }

        #region Serve Handle

        /// <summary>
        /// Ignored while the canvas is hidden. The flag is cleared after opening tab 0, so later
        /// replies leave the chosen tab alone.
        /// </summary>
        private void Instance_OnGetGarageGun2Number(bool success, string errMsg, Dictionary<string, ClientSubWeapon> own)
        {
            if (!m_Canvas.enabled)
                return;

            if (mIsContentRefresh)
            {
                m_Tab.Open(0, true);
                mIsContentRefresh = false;
            }
        }

        #endregion

        #region Tab
        public void OnTabClick(TabButton button)
        {
            TabType type = (TabType)button.page;

            // Without gun data the click is dropped and mCurrentTabType keeps its earlier value.
            if (GameDataDownloader.GunData == null)
                return;

            mCurrentTabType = type;

            List<string> filterList;

            switch (mCurrentTabType)
            {
                case TabType.All:
                    GameDataDownloader.GunData.GetAllWeaponList(out filterList);
                    break;
                case TabType.Remote:
                    GameDataDownloader.GunData.GetWeaponByType(0, out filterList);
                    break;
                case TabType.Short:
                    GameDataDownloader.GunData.GetWeaponByType(1, out filterList);
                    break;
                case TabType.Support:
                    GameDataDownloader.GunData.GetWeaponByType(2, out filterList);
                    break;
                default:
                    GameDataDownloader.GunData.GetAllWeaponList(out filterList);
                    break;
            }

            RefreshWeaponList(filterList);
        }

        /// <summary>
        /// Keeps AllSubWeapons order, drops entries that are neither owned nor have Store equal to
        /// 1, then keeps those whose id is in filterList. E.g. an unowned weapon with Store 0 never
        /// appears, whatever the tab.
        /// </summary>
        private void RefreshWeaponList(List<string> filterList)
        {
            List<ClientSubWeapon> dataList = new List<ClientSubWeapon>();

            foreach (var data in LobbyData.AllSubWeapons)
            {
                if (!data.Owned && data.element.Store != 1)
                    continue;

                if (filterList.Contains(data.Id))
                {
                    dataList.Add(data);
                }
            }

            m_ClipHelpper.Virtualize(dataList, true);
            // While a guide runs, dragging stays off and the content sits at a fixed offset before
            // guide step 202 advances; Instance_OnTeachEnd turns dragging back on.
            m_ClipHelpper.DragPanel.enabled = !TeachManager.Guideing;

            if (TeachManager.Guideing)
            {
                m_ClipHelpper.content.anchoredPosition = new Vector2(0, 450);
                TeachManager.StepEndGoNext(202);
            }

            // Content appears only after virtualizing, which ends the loading state set in
            // OpenPopUI.
            ShowContent(true);
        }

        #endregion

        private void Instance_OnTeachEnd()
        {
            m_ClipHelpper.DragPanel.enabled = true;
        }

        public void OpenWeaponDetail(ClientSubWeapon weaponData)
        {
            m_SubWeaponDetail.OpenUI(weaponData);
        }
        
    }
}
