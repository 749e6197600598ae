/*
 * Shows the player's drivers in a scrolling grid with a detail pane for the selected driver.
 * OpenUI loads the prefab into the lobby UI root on first use, then opens the panel through
 * UIPanelManager. On opening it either asks the server for fresh driver data or redraws from the
 * current list. The server reply arrives through Client.OnGetDriverAllInfo and triggers the same
 * UpdateContent path. ContentRefresh, mCurrentSelectDriver and the item list are shared between
 * these paths and decide whether the grid is rebuilt or only the selected driver is refreshed. The
 * filter button supplies the filtered driver list and marks the content stale when the filter
 * changes.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    public class DriverListUI : MonoBehaviour, IPopPanel
    {
        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycaster m_Graphic;
        [SerializeField] private CanvasGroup m_ScrollPanel;
        [SerializeField] private Image m_LoadingImage;
        [SerializeField] private Text m_NoDriverTip;
        [SerializeField] private UGUIClipHelpper m_Scroll;
        [SerializeField] private DriverListLeftDetail m_Detail;

        private List<Driver> mAllDriverList;
        private List<DriverListItem> mDriverListItemList;
        private Driver mCurrentSelectDriver;
        /// <summary>
        /// When true, the next OpenPopUI rebuilds the whole grid; UpdateContent clears it and the
        /// filter callback sets it.
        /// </summary>
        public bool ContentRefresh = true;

        #region UI function
        private static DriverListUI mInstance = null;
        public static DriverListUI Instance { get { return mInstance; } }
        /// <summary>
        /// False when no instance exists; otherwise follows the canvas, which ShowUI switches on
        /// and off.
        /// </summary>
        public static bool isOpen
        {
            get
            {
                return Instance != null ? Instance.m_Canvas.enabled : false;
            }
        }

        private void Awake()
        {
            mInstance = this;
            mAllDriverList = new List<Driver>();
            mDriverListItemList = new List<DriverListItem>();

            // Subscribed in Awake and removed in OnDestroy, so server replies reach only a live
            // instance.
            Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;
        }

        private void OnDestroy()
        {
            mInstance = null;

            Client.Instance.OnGetDriverAllInfo -= Instance_OnGetDriverAllInfo;
        }

        /// <summary>
        /// Instance is not set here; it is set only by Awake on the new object, so a failed load or
        /// add leaves it null.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject pObject = Resources.Load("Prefab/Lobby3/DriverListUI/DriverListUI", typeof(GameObject)) as GameObject;
            if (pObject == null)
            {
                return;
            }
            RectTransform canvas = MonoSingleton<Lobby>.Instance.UIRoot;
            if (canvas != null)
            {
                GameObject go = uGUITools.AddPrefab(canvas, pObject);
                if (go == null)
                {
                    return;
                }
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_LIST; }
        }

        public static void OpenUI()
        {
            if (Instance == null)
                CreateInstance();

            // Checked again because CreateInstance may not have produced an instance; in that case
            // nothing opens.
            if (Instance != null)
                UIPanelManager.Open(Instance, true);
        }

        public void CloseUI()
        {
            UIPanelManager.Close(DriverListUI.Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
            MonoSingleton<DriverFilterBtn>.Instance.SetFilter(GetHeadDrivers, SetFilterCallback);

            // While a refresh is pending, the grid is hidden behind the loading image until
            // Instance_OnGetDriverAllInfo calls UpdateContent.
            if (LobbyData.isDriverNeedRefresh)
            {
                ShowContent(false);
                ShowLoading(true);
                GetAllDriversInfoFromServer();
            }
            else
            {
                if (mCurrentSelectDriver != null)
                {
                    // The selection is looked up again by SerialId because the list may hold new
                    // objects; if the driver is gone, this yields null and forces a full rebuild
                    // below.
                    var tempDriver = LobbyData.AllDrivers.Find(d => d.SerialId == mCurrentSelectDriver.SerialId);
                    mCurrentSelectDriver = tempDriver;
                }

                if (ContentRefresh || isPush || mCurrentSelectDriver == null)
                {
                    UpdateContent();
                }
                else
                {
                    m_Detail.SetDriverDetail(mCurrentSelectDriver);
                    UpdateDriverItem(mCurrentSelectDriver);
                }
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            MonoSingleton<DriverFilterBtn>.Instance.FilterBtnShow(isShow);

            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        private void ShowContent(bool isShow)
        {
            m_ScrollPanel.alpha = isShow ? 1 : 0;
            m_ScrollPanel.blocksRaycasts = isShow;
            m_ScrollPanel.interactable = isShow;
        }

        private void ShowLoading(bool isShow)
        {
            m_LoadingImage.enabled = isShow;
        }

        private void ShowNoDriverTip(bool isShow)
        {
            m_NoDriverTip.enabled = isShow;
        }
        #endregion

        #region function
        private void UpdateContent()
        {
            ShowLoading(false);

            // The filtered list decides both the grid and the empty-list tip; with zero drivers
            // the scroll panel is hidden and the tip shown.
            mAllDriverList = DriverFilterBtn.GetDrivers(false);

            ShowContent(mAllDriverList.Count != 0);
            ShowNoDriverTip(mAllDriverList.Count == 0);

            List<List<object>> lPanelUnit = new List<List<object>>();
            // Packs the drivers into rows of four for the virtualized scroll; for example, 10
            // drivers give rows of 4, 4 and 2.
            for (int driverIndex = 0; driverIndex < mAllDriverList.Count; driverIndex += 4)
            {
                List<object> rowDriver = new List<object>();
                for (int rowDriverIndex = 0; rowDriverIndex < 4; rowDriverIndex++)
                {
                    if ((driverIndex + rowDriverIndex) < mAllDriverList.Count)
                        rowDriver.Add(mAllDriverList[driverIndex + rowDriverIndex]);
                }
                lPanelUnit.Add(rowDriver);
            }
            m_Scroll.Virtualize(lPanelUnit, true);

            // Must run after Virtualize, since it collects the items from the cells the scroll has
            // just built.
            ResetDriverItem();

            // After every rebuild the first driver is selected, or the detail pane is cleared when
            // the list is empty.
            SetDefaultSelect();

            ContentRefresh = false;
        }

        /// <summary>
        /// Flattens every row's items into one list, which RefreshButton and UpdateDriverItem
        /// search by driver.
        /// </summary>
        private void ResetDriverItem()
        {
            mDriverListItemList.Clear();
            foreach (var it in m_Scroll.Cells)
            {
                var row = it.GetComponent<ScrollItemRow>();
                if (row != null)
                {
                    Utility.AddRangeList(mDriverListItemList, row.GetRowItemList<DriverListItem>());
                }
            }
        }

        private void SetDefaultSelect()
        {
            if (mAllDriverList.Count > 0)
            {
                m_Detail.SetDriverDetail(mAllDriverList[0]);
                OnDriverClick(mAllDriverList[0]);
            }
            else
            {
                m_Detail.SetDriverDetail(null);
            }
        }

        /// <summary>
        /// Clicking the driver that is already selected does nothing; otherwise the detail pane and
        /// all item highlights are updated.
        /// </summary>
        public void OnDriverClick(Driver driverData)
        {
            if (mCurrentSelectDriver == driverData)
                return;

            mCurrentSelectDriver = driverData;
            m_Detail.SetDriverDetail(driverData);

            RefreshButton();
        }

        private void RefreshButton()
        {
            for (int index = 0; index < mDriverListItemList.Count; index++)
            {
                // Compares references, so an item is highlighted only if it holds the very same
                // Driver object as the selection.
                bool isSelect = (mCurrentSelectDriver != null) ? mCurrentSelectDriver == mDriverListItemList[index].DriverData : false;
                mDriverListItemList[index].SetSelect(isSelect);
            }
        }

        public bool IsSelect(Driver driver)
        {
            return mCurrentSelectDriver == driver;
        }

        public void UpdateDriverItem(Driver driver)
        {
            // Only items the scroll has built can be found; when no item holds the driver, nothing
            // is redrawn.
            var driverItem = mDriverListItemList.Find(i => i.DriverData == driver);
            if (driverItem != null)
            {
                driverItem.SetObject(driver);
            }
        }

        private void GetAllDriversInfoFromServer()
        {
            // The reply comes back through Client.OnGetDriverAllInfo and is handled by
            // Instance_OnGetDriverAllInfo.
            NetworkManager.Instance.WriteSocket("get_driver_all_info");
        }

        private void Instance_OnGetDriverAllInfo(int returnCode, Dictionary<String, object> dict, string errMsg)
        {
            // Replies that arrive while the panel is closed are ignored.
            if (isOpen == false)
                return;

            // A return code of 1 rebuilds the grid; any other code reports the error message and
            // closes the panel.
            if (returnCode == 1)
            {
                UpdateContent();
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
                CloseUI();
            }
        }

        #region head driver sort
        /// <summary>
        /// Collects the drivers of the player's most recent tank, taking each one from
        /// LobbyData.AllDrivers by SerialId so the full driver record is used; Exists stops at the
        /// first match, so each tank driver adds at most one entry.
        /// </summary>
        private List<Driver> GetHeadDrivers()
        {
            List<Driver> list = new List<Driver>();
            string currentTankId = Client.Instance.SessionInfo.RecentTankId;
            ClientTankInfo tank = LobbyData.AllTankInfo.Find(t => t.Id == currentTankId);
            if (tank != null)
            {
                foreach (Driver driver in tank.Drivers)
                {
                    LobbyData.AllDrivers.Exists(d =>
                    {
                        if (d.SerialId == driver.SerialId)
                        {
                            list.Add(d);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// The filtered list is not used here; the panel only marks itself for a full rebuild on
        /// its next opening.
        /// </summary>
        private void SetFilterCallback(List<Driver> list)
        {
            ContentRefresh = true;
        }
        #endregion
        #endregion
    }
}
