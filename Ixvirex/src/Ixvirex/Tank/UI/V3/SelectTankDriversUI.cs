/*
 * Runs the popup where the player picks drivers, either as the crew of the current tank or as a
 * single support driver whose pick is handed to a callback. Opening shows the canvas and either
 * asks the server for all driver info or builds the list at once. UpdateContent loads the starting
 * picks, lays drivers out four to a row in the virtualized scroll and selects the first one. The
 * pick list CurrentSelectDrivers is shared with SelectDriverDetail and the filter button. On
 * close, crew mode compares the picks with the tank's crew by position and sends them if they
 * differ, and the reply updates each driver's list of tanks.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Tank.UI.Driver;
using Ixvirex.Networking;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    public class SelectTankDriversUI : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private UnityEngine.UI.GraphicRaycaster m_Graphic;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private RectTransform m_SelfPanel;

        [SerializeField]
        private Image m_LoadingImage;

        [SerializeField]
        private Text m_EquipTip;

        [SerializeField]
        private Text m_NoDriverTip;

        [SerializeField]
        private Button m_SkillDetailBtn;

        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private UGUIClipHelpper m_Scroll;

        [SerializeField]
        private SelectDriverDetail m_SelectDriverDetail;

        /// <summary>
        /// Scroll cell that currently carries the selection highlight, so the next selection can
        /// clear it.
        /// </summary>
        private SelectDriver mCurrentScrollItem;

        /// <summary>
        /// Drivers shown in the scroll in display order, as returned by DriverFilterBtn.GetDrivers.
        /// </summary>
        private List<global::Driver> mAllDriverList;

        /// <summary>
        /// SelectDriver components across all cells of the scroll, rebuilt after each Virtualize.
        /// </summary>
        private List<SelectDriver> mScrollItemList;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; stays null until the prefab has been created.
        /// </summary>
        private static SelectTankDriversUI mInstance = null;
        public static SelectTankDriversUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Serial ids of the crew when the list was loaded, and of the crew last sent to the
        /// server; UpdateAllDriversData diffs the two.
        /// </summary>
        private List<string> mOldDesignate;
        private List<string> mNewDesignate;

        /// <summary>
        /// Picks in click order; the order matters because CheckChange and SaveCurrentSelectDrivers
        /// compare and send them by position.
        /// </summary>
        public List<global::Driver> CurrentSelectDrivers;

        /// <summary>
        /// Set by the filter callback so that the next SetCurrentSelectDrivers keeps the current
        /// picks once instead of reloading them.
        /// </summary>
        private bool mIsFilterReturn;
        public bool isFilterReturn
        {
            get
            {
                return mIsFilterReturn;
            }
        }

        void Awake()
        {
            mInstance = this;
            mAllDriverList = new List<global::Driver>();
            mScrollItemList = new List<SelectDriver>();
            CurrentSelectDrivers = new List<global::Driver>();
            mOldDesignate = new List<string>();
            mNewDesignate = new List<string>();
          
            m_CloseBtn.onClick.AddListener(() => { CloseUI(false); });
            m_SkillDetailBtn.onClick.AddListener(OnSkillDetailClick);

            // The socket events stay subscribed for the whole life of the object, not only while
            // the popup is open, so the handlers check state themselves.
            Client.Instance.OnSetDriverDesignate += Instance_CloseSelectTankDriverUI;
            Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;
        }

        void OnDestroy()
        {
            mInstance = null;
            m_CloseBtn.onClick.RemoveAllListeners();
            m_SkillDetailBtn.onClick.RemoveListener(OnSkillDetailClick);

            Client.Instance.OnSetDriverDesignate -= Instance_CloseSelectTankDriverUI;
            Client.Instance.OnGetDriverAllInfo -= Instance_OnGetDriverAllInfo;
        }

        /// <summary>
        /// Loads the popup prefab and adds it under the lobby's top UI, where its Awake sets
        /// mInstance. If the prefab or UITop is missing, nothing is created and mInstance stays
        /// null.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject obj = Resources.Load("Prefab/Lobby3/SelectTankDriversUI/SelectTankDriversUI", typeof(GameObject)) as GameObject;
            if (obj == null)
            {
                return;
            }

            RectTransform trans = Lobby.Instance.UITop;
            if (trans != null)
            {
                GameObject CapsuleObject = uGUITools.AddPrefab(trans, obj);

                if (CapsuleObject == null)
                {
                    return;
                }
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.SELECT_TANK_DRIVERS; }
        }

        //static function
        public static void OpenUI()
        {
            // Creates the popup on first use. This overload leaves mSupportCallback as it is, so
            // the popup opens in crew mode only while no support callback is pending.
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                UIPanelManager.Open(SelectTankDriversUI.Instance);
            }
        }

        /// <summary>
        /// Opens the picker for the loot game's support driver: only the current support (a
        /// serial id) starts picked, and closing hands the last pick's serial id ("" for none) to
        /// onClose instead of saving the vehicle's crew.
        /// </summary>
        public static void OpenUI(string support, System.Action<string> onClose)
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                // Support mode is marked by a non-null callback; SetCurrentSelectDrivers and
                // ClosePopUI branch on it.
                mInstance.mSupport = support;
                mInstance.mSupportCallback = onClose;
                UIPanelManager.Open(SelectTankDriversUI.Instance);
            }
        }

        /// <summary>
        /// Serial id of the support driver to preselect, and the callback that receives the final
        /// pick.
        /// </summary>
        private string mSupport;
        private System.Action<string> mSupportCallback;

        /// <summary>
        /// Plays the click sound and lets UIPanelManager close the panel, which leads to
        /// ClosePopUI.
        /// </summary>
        public void CloseUI(bool immediate = false)
        {
            SoundMgr.ClickSound();
            UIPanelManager.Close(SelectTankDriversUI.Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {

            // The canvas is shown before the data check so the loading image can appear while the
            // server request runs.
            ShowUI(true);

            // Hands the filter button the live pick list and a callback that marks the next
            // content load as a filter return.
            DriverFilterBtn.Instance.SetFilter(GetCurrentSelectDrivers, SetFilterCallback);

            // Asks the server when no drivers are cached or the cache is marked stale; the reply
            // reaches Instance_OnGetDriverAllInfo, which builds the content.
            if (LobbyData.AllDrivers.Count == 0 || LobbyData.isDriverNeedRefresh)
            {
                ShowContent(false);
                ShowLoading(true);
                GetAllDriversInfoFromServer();
            }
            else
            {
                UpdateContent();
            }
        }

        public void ClosePopUI()
        {
            // The callback is cleared before it is called so a later crew-mode open does not reuse
            // it. It receives the serial id of the last pick, e.g. picks A then B give B, or an
            // empty string when nothing is picked.
            if (mSupportCallback != null)
            {
                var callback = mSupportCallback;
                mSupportCallback = null;
                callback(CurrentSelectDrivers.Count > 0 ? CurrentSelectDrivers[CurrentSelectDrivers.Count - 1].SerialId : string.Empty);
            }
            else if (CheckChange())
            {
                // Crew mode sends the picks only when they differ from the tank's current crew.
                SaveCurrentSelectDrivers();
            }

            ShowUI(false);
            // Clears and hides the detail panel so the next open does not show a stale driver.
            SetDriverDetail(null);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;

            if (isShow)
            {
                // Moves the panel to the end of its parent so it draws above its siblings.
                m_SelfPanel.SetAsLastSibling();
            }
        }

        private void ShowContent(bool isShow)
        {
            m_CanvasGroup.alpha = isShow ? 1 : 0;
            m_CanvasGroup.blocksRaycasts = isShow;
            m_CanvasGroup.interactable = isShow;
            m_SelectDriverDetail.IsVisible(isShow);
        }

        private void ShowLoading(bool isShow)
        {
            m_LoadingImage.enabled = isShow;
        }

        private void ShowNoDriverTip(bool isShow)
        {
            m_NoDriverTip.enabled = isShow;
        }

        public void SetDriverDetail(global::Driver driver)
        {
            // Visibility is set from the argument because a null driver leaves the previous
            // driver's contents in the panel.
            m_SelectDriverDetail.IsVisible(driver != null);
            m_SelectDriverDetail.SetDriverDetail(driver);
        }

        /// <summary>
        /// Moves the highlight from the previous cell to this one and shows its driver in the
        /// detail panel; the panel's visibility is not changed here.
        /// </summary>
        public void OnDriverSelect(SelectDriver selectDriver)
        {
            if (mCurrentScrollItem != null)
            {
                mCurrentScrollItem.SetSelect(false);
            }

            selectDriver.SetSelect(true);
            m_SelectDriverDetail.SetDriverDetail(selectDriver.DriverData);

            mCurrentScrollItem = selectDriver;
        }

        /// <summary>
        /// Toggles the driver in the pick list: removing shifts later picks up one place, and
        /// adding puts it last. The count is not checked against the tank's driver slots here.
        /// Every row then refreshes its equip and disabled look, and the count tip is updated.
        /// </summary>
        public void OnEquipClick(global::Driver driverData)
        {
            if (CurrentSelectDrivers.Contains(driverData))
            {
                CurrentSelectDrivers.Remove(driverData);
            }
            else
            {
                CurrentSelectDrivers.Add(driverData);
            }

            m_SelectDriverDetail.SetEquipBtnState(CurrentSelectDrivers.Contains(driverData));

            foreach (SelectDriver driver in mScrollItemList)
            {
                driver.SetEquip();
                driver.SetDisable();
            }

            SetEquipTip();
            DebueMessage();
        }

        public global::Driver GetCurrentDetailDriver()
        {
            return m_SelectDriverDetail.DriverData;
        }

        public List<global::Driver> GetCurrentSelectDrivers()
        {
            return CurrentSelectDrivers;
        }

        /// <summary>
        /// Rebuilds the whole list. The starting picks are loaded first so rows and the detail
        /// button read the right equip state when they are drawn.
        /// </summary>
        private void UpdateContent()
        {
            ShowLoading(false);

            SetCurrentSelectDrivers();

            mAllDriverList = DriverFilterBtn.GetDrivers(false);

            ShowContent(mAllDriverList.Count == 0 ? false : true);
            ShowNoDriverTip(mAllDriverList.Count == 0 ? true : false);

            //CostomDataStructure
            var scrollItemList = new List<List<object>>();

            // Groups drivers into rows of four for the scroll, with the last row holding the rest,
            // e.g. 10 drivers give rows of 4, 4 and 2.
            for (int i = 0; i < mAllDriverList.Count; i = i + 4)
            {
                var tempItemList = new List<object>();

                for (int j = 0; j < 4; j++)
                {
                    if (i + j < mAllDriverList.Count)
                    {
                        tempItemList.Add(mAllDriverList[i + j]);
                    }
                }

                scrollItemList.Add(tempItemList);
            }

            // Virtualize creates the cells, so the SelectDriver items can only be gathered after
            // it.
            m_Scroll.Virtualize(scrollItemList, true);
            ResetDriverManagerItem();

            SetDefaultSelect();
            SetEquipTip();
        }

        /// <summary>
        /// Collects the SelectDriver items from every cell that has a ScrollItemRow; cells without
        /// one are skipped.
        /// </summary>
        private void ResetDriverManagerItem()
        {
            mScrollItemList.Clear();

            var scrollItemList = m_Scroll.Cells;
            foreach (CanvasGroup group in scrollItemList)
            {
                var row = group.GetComponent<ScrollItemRow>();

                if (row != null)
                {
                    mScrollItemList.AddRangeList(row.GetRowItemList<SelectDriver>());
                }
            }
        }

        private void SetCurrentSelectDrivers()
        {
            // After a filter return the picks made so far are kept, and the flag is used up.
            if (isFilterReturn)
            {
                mIsFilterReturn = false;
                return;
            }

            mOldDesignate.Clear();
            CurrentSelectDrivers.Clear();

            // Support mode preselects only the driver whose serial id matches mSupport, or nothing
            // if none matches, and leaves mOldDesignate empty.
            if (mSupportCallback != null)
            {
                var supportDriver = LobbyData.AllDrivers.Find(d => d.SerialId == mSupport);
                if (supportDriver != null)
                {
                    CurrentSelectDrivers.Add(supportDriver);
                }
                return;
            }

            // Crew mode takes the crew of the session's most recent tank and keeps only drivers
            // also found in the local list; their ids become mOldDesignate for the later diff.
            string currentTankId = Client.Instance.SessionInfo.RecentTankId;
            var data = LobbyData.AllTankInfo.Find(t=>t.Id == currentTankId);
            if (data == null)
            {
                return;
            }

            foreach (var driver in data.Drivers)
            {
                var localDriver = LobbyData.AllDrivers.Find(d => d.SerialId == driver.SerialId);
                if (localDriver != null)
                {
                    CurrentSelectDrivers.Add(localDriver);
                    mOldDesignate.Add(localDriver.SerialId);
                }
            }

            DebueMessage();
        }

        private void SetDefaultSelect()
        {
            // Shows the first driver in the detail panel and highlights its cell if that cell is
            // among the gathered items.
            if (mAllDriverList.Count > 0)
            {
                SetDriverDetail(mAllDriverList[0]);
                var selectDriver = mScrollItemList.Find(d => d.DriverData.SerialId == mAllDriverList[0].SerialId);
                if (selectDriver != null)
                {
                    selectDriver.SetSelect(true);
                    mCurrentScrollItem = selectDriver;
                }
            }
            else
            {
                SetDriverDetail(null);
            }
        }

        private void SetEquipTip()
        {
            // Fills the localized tip with the pick count and the current tank's number of driver
            // slots.
            m_EquipTip.text = string.Format(Localization2.Localize("drv087"), CurrentSelectDrivers.Count, BattlePrepare.Instance.CurrentTank.DriverNum);
        }

        /// <summary>
        /// A different count is a change at once; otherwise picks are compared with the crew by
        /// position, so the same drivers in another order also count as a change.
        /// </summary>
        private bool CheckChange()
        {
            if (BattlePrepare.Instance.CurrentTank.Drivers.Count != CurrentSelectDrivers.Count)
            {
                return true;
            }

            bool change = false;
            for (int i = 0; i < CurrentSelectDrivers.Count; i++)
            {
                if (CurrentSelectDrivers[i].SerialId != BattlePrepare.Instance.CurrentTank.Drivers[i].SerialId)
                {
                    change = true;
                    break;
                }
            }

            return change;
        }

        //callback
        private void OnSkillDetailClick()
        {
            SoundMgr.ClickSound();
            DriverSkillOverviewUI.OpenUI(CurrentSelectDrivers);
        }

        private void SetFilterCallback(List<global::Driver> list)
        {
            // Only the flag is set; the filtered list passed in is not used here.
            mIsFilterReturn = true;
        }

        //call_socket
        private void GetAllDriversInfoFromServer()
        {
            // The reply arrives in Instance_OnGetDriverAllInfo.
            NetworkManager.Instance.WriteSocket("get_driver_all_info");
        }

        /// <summary>
        /// Sends one entry per driver slot of the current tank, filling empty slots with an empty
        /// id and dropping picks beyond the slot count, e.g. 3 slots with picks A and B send
        /// set_driver_designate ["A", "B", ""]. Non-empty ids are kept in mNewDesignate for the
        /// reply handler.
        /// </summary>
        private void SaveCurrentSelectDrivers()
        {
            mNewDesignate.Clear();
            var texts = new List<string>();

            for (int i = 0; i < BattlePrepare.Instance.CurrentTank.DriverNum; i++)
            {
                string driverId = i < CurrentSelectDrivers.Count ? CurrentSelectDrivers[i].SerialId : string.Empty;
                texts.Add(string.Format("\"{0}\"", driverId));

                if (!string.IsNullOrEmpty(driverId))
                {
                    mNewDesignate.Add(driverId);
                }
            }

            string message = string.Format("set_driver_designate [{0}]", string.Join(", ", texts.ToArray()));
            NetworkManager.Instance.WriteSocket(message);
        }

        //socket_callback
        private void Instance_CloseSelectTankDriverUI(int returnCode, string tankId, List<string> drivers, string errMsg)
        {
            // A return code of 0 reports the error; any other code updates the local driver data.
            if (returnCode == 0)
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
            else
            {
                UpdateAllDriversData();
            }
        }

        /// <summary>
        /// Drivers dropped from the crew lose the current tank's id from their Tanks list, newly
        /// added drivers gain it, and drivers in both lists are untouched, e.g. old A, B and new B,
        /// C remove the id from A and add it to C.
        /// </summary>
        private void UpdateAllDriversData()
        {
            foreach (var Id in mOldDesignate)
            {
                if (!mNewDesignate.Contains(Id))
                {
                    var driver = LobbyData.AllDrivers.Find(d => d.SerialId == Id);
                    if (driver != null)
                    {
                        driver.Tanks.Remove(BattlePrepare.Instance.CurrentTank.Id);
                    }
                }
            }

            foreach (var Id in mNewDesignate)
            {
                if (!mOldDesignate.Contains(Id))
                {
                    var driver = LobbyData.AllDrivers.Find(d => d.SerialId == Id);
                    if (driver != null)
                    {
                        driver.Tanks.Add(BattlePrepare.Instance.CurrentTank.Id);
                    }
                }
            }
        }

        private void Instance_OnGetDriverAllInfo(int returnCode, Dictionary<string, object> dict, string errMsg)
        {
            // Ignores replies while the popup is hidden, since the event stays subscribed for the
            // object's whole life.
            if (!m_Canvas.enabled)
            {
                return;
            }

            // Here 1 means success; on any other code the error is shown and the popup closes.
            if (returnCode == 1)
            {
                UpdateContent();
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
                CloseUI(true);
            }
        }

        private void DebueMessage()
        {
            var names = new List<string>();
            foreach (var driver in this.CurrentSelectDrivers)
            {
                names.Add(Localization2.Localize(driver.Id));
            }
        }
    }
}
