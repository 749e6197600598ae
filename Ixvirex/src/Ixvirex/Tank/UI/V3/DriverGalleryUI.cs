/*
 * Shows a gallery of drivers by tab and marks the ones the player owns. Opening the panel only
 * shows its canvas and sends a request for the owned driver ids; the reply handler stores that
 * list and opens a tab, either the last one used or All on the first reply. Each tab click clears
 * the old items, gets an id list for that tab from the downloaded driver data, or builds it from
 * combo members for Series, and turns it into rows of five. Ids the player does not own become
 * empty strings, and a tip shows how many are owned out of the total. The owned list and the
 * current tab are kept between opens, so reopening returns to the same tab with fresh ownership
 * data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Collection gallery that lists drivers by tab and marks which ones the player owns.
    /// </summary>
    [NullCheckable]
    public class DriverGalleryUI : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycaster m_Graphic;

        [SerializeField]
        private UGUIClipHelpper m_Scroll;

        [SerializeField]
        private Image m_LoadingImage;

        [SerializeField]
        private Text m_GalleryTip;

        [SerializeField]
        private Tab m_Tab;

        /// <summary>
        /// The member order also serves as the tab page index: OnTabClick casts button.page to
        /// TabType, and the reply handler passes (int)type to m_Tab.Open.
        /// </summary>
        public enum TabType
        {
            All,
            Remote,
            Short,
            Support,
            Series,
            Activity,
            None
        }

        #region internal field

        /// <summary>
        /// Holds the owned ids from the latest successful reply; each reply replaces it instead of
        /// merging into it.
        /// </summary>
        private List<string> mOwnDriversList;

        private List<GalleryItem> mCurrentList = new List<GalleryItem>();

        /// <summary>
        /// None means no tab has been opened yet; the first owned-list reply then opens All.
        /// </summary>
        private TabType mCurrentTabType = TabType.None;

        #endregion internal field

        #region singleton

        private static DriverGalleryUI mInstance = null;

        public static DriverGalleryUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        private void Awake()
        {
            // Set on creation so that OpenUI can check, right after CreateInstance, whether the
            // prefab really produced an instance.
            mInstance = this;
            // Both handlers stay subscribed for the object's lifetime and are removed in
            // OnDestroy, so the client and tab events keep no handler on a destroyed panel.
            Client.Instance.OnGetOwnDriverID += Instance_OnGetOwnDriverID;
            m_Tab.OnTabCallback += OnTabClick;
        }

        private void OnDestroy()
        {
            mInstance = null;
            Client.Instance.OnGetOwnDriverID -= Instance_OnGetOwnDriverID;
            m_Tab.OnTabCallback -= OnTabClick;
        }

        #endregion singleton

        #region IPopPanel

        private static void CreateInstance()
        {
            // If the prefab fails to load, mInstance stays null and OpenUI does nothing.
            GameObject prefab = Resources.Load("Prefab/Lobby3/DriverGalleryUI/DriverGalleryUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                return;
            }

            RectTransform rtTransform = MonoSingleton<Lobby>.Instance.UIRoot;
            if (rtTransform != null)
            {
                GameObject instance = uGUITools.AddPrefab(rtTransform, prefab);
                if (instance == null)
                {
                }
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_GALLERY; }
        }

        public static void OpenUI()
        {
            // Instance is null only before the first creation or after the panel object has been
            // destroyed.
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                UIPanelManager.Open(Instance, true);
                // The owned list is requested on every open; tabs are only built once the reply
                // arrives.
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_own_driver_id");
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Showing the canvas is all this does; the grid is filled only when the owned-id reply
            // opens a tab.
            ShowUI(true);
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

        #endregion IPopPanel

        private void Instance_OnGetOwnDriverID(int returnCode, List<string> obj, string errMsg)
        {
            if (returnCode == 1)
            {
                // Must be set before opening a tab, because UpdateContent reads it.
                mOwnDriversList = obj;
                // Reusing the stored tab means a reopened gallery shows the tab the player last
                // viewed.
                TabType type = mCurrentTabType;
                if (type == TabType.None)
                {
                    type = TabType.All;
                }
                m_Tab.Open((int)type, true);
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
                // Without the owned list nothing can be marked, so the gallery closes.
                CloseUI();
            }
        }

        private void ClearItem()
        {
            // Stops pending work before its items are destroyed.
            StopAllCoroutines();
            foreach (GalleryItem item in mCurrentList)
            {
                Destroy(item.gameObject);
            }
            mCurrentList.Clear();
        }

        public void OnTabClick(TabButton button)
        {
            // Without the driver table the click is ignored, so the items and the stored tab stay
            // as they were.
            if (GameDataDownloader.DriverData == null)
            {
                return;
            }

            ClearItem();
            // A page outside the listed tabs, including None, falls to the default case and lists
            // all drivers.
            mCurrentTabType = (TabType)button.page;
            List<string> allDriverList;
            switch (mCurrentTabType)
            {
                case TabType.All:
                    GameDataDownloader.DriverData.GetAllDriverList(out allDriverList);
                    break;

                case TabType.Remote:
                    // Remote, Short and Support map to weapon type codes 0, 1 and 2 in that order.
                    GameDataDownloader.DriverData.GetWeaponTypeDriverList(0, out allDriverList);
                    break;

                case TabType.Short:
                    GameDataDownloader.DriverData.GetWeaponTypeDriverList(1, out allDriverList);
                    break;

                case TabType.Support:
                    GameDataDownloader.DriverData.GetWeaponTypeDriverList(2, out allDriverList);
                    break;

                case TabType.Series:
                    allDriverList = GetSeriesDriverList();
                    break;

                case TabType.Activity:
                    GameDataDownloader.DriverData.GetActivityDriverList(out allDriverList);
                    break;

                default:
                    GameDataDownloader.DriverData.GetAllDriverList(out allDriverList);
                    break;
            }

            UpdateContent(allDriverList);
        }

        
        /// <summary>
        /// 更新內容
        /// </summary>
        private void UpdateContent(List<string> driverList)
        {
            // Counts only real owned ids; empty strings for unowned drivers and "none" for missing
            // series members are both left out.
            int curOwn = 0;
            List<string> galleryList = new List<string>();
            foreach (string driverId in driverList)
            {
                // Drivers not owned are sent as empty strings, which the items draw as empty
                // slots.
                string dictValue = mOwnDriversList.Contains(driverId) ? driverId : string.Empty;
                // In the series tab a missing member is stored as "0"; it becomes "none" so the
                // item hides itself instead of drawing an empty slot.
                if (dictValue == string.Empty && mCurrentTabType == TabType.Series && driverId == "0")
                {
                    dictValue = "none";
                }
                galleryList.Add(dictValue);
                if (!string.IsNullOrEmpty(dictValue) && dictValue != "none")
                {
                    curOwn++;
                }
            }
            // The total leaves out "0" placeholders. For example, a series of five with one "0"
            // member and two owned drivers gives a tip of 2 out of 4.
            SetGalleryTip(curOwn, driverList.FindAll(id => id != "0").Count);

            List<List<object>> loadList = new List<List<object>>();

            // Rows of five; 12 entries give rows of 5, 5 and 2.
            for (int i = 0; i < galleryList.Count; i += 5)
            {
                var rowList = new List<object>();
                for (int j = 0; j < 5; j++)
                {
                    if (i + j < galleryList.Count)
                    {
                        rowList.Add(galleryList[i + j]);
                    }
                }
                loadList.Add(rowList);
            }
            m_Scroll.Virtualize(loadList, true);
        }

        private void SetGalleryTip(int ownCount, int total)
        {
            // The localized pattern receives the owned count as {0} and the total as {1}.
            string basePattern = Localization2.Localize("drv067");
            m_GalleryTip.text = string.Format(basePattern, ownCount, total);
        }

        /// <summary>
        /// 顯示駕駛員細節
        /// </summary>
        /// <param name="driverId"></param>
        public void ShowDriverDetail(string driverId)
        {
            DriverGalleryDetailUI.OpenUI(driverId);
        }

        /// <summary>
        /// 連動列表
        /// </summary>
        private List<string> GetSeriesDriverList()
        {
            // Every combo gives exactly five entries, so each series fills one row of five.
            List<string> seriesList = new List<string>();

            // Without combo data the Series tab gets an empty list, so the grid is empty and the
            // tip reads 0 out of 0.
            if (GameDataDownloader.DriverComboData == null)
            {
                return seriesList;
            }

            // Series appear in the order the dictionary enumerates them, and each adds its members
            // in order 1 to 5.
            foreach (KeyValuePair<string, DriverComboElement> data in GameDataDownloader.DriverComboData)
            {
                seriesList.Add(data.Value.Member1);
                seriesList.Add(data.Value.Member2);
                seriesList.Add(data.Value.Member3);
                seriesList.Add(data.Value.Member4);
                seriesList.Add(data.Value.Member5);
            }

            return seriesList;
        }
    }
}
