/*
 * Opening a mode follows a fixed order. OpenUI stores the ProcessType, and OpenPopUI on a push
 * picks the cached strategy and rebuilds the grid. Each virtualized DriverManagerItem cell then
 * reads IsSelect, IsFull and FullNumber back through Instance while it is filled. Clicks on cells
 * change mSelectDriverList through OnDriverClick, and RefreshButton repaints every held cell, the
 * action button and the title from that list. The action button passes the same list to the
 * strategy. Server results for sell, level growth and combine arrive through Client events and
 * trigger a rebuild, which also empties the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    /// <summary>
    /// Crew management panel for score upgrade, combine or dismiss. The current ProcessType picks
    /// an IDriverManager strategy, which sets the selection limit, the eligible drivers, the title
    /// and the action.
    /// </summary>
    public class DriverManagerUI : MonoBehaviour, IPopPanel
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy. Item cells and the dismiss strategy reach the
        /// panel only through this field.
        /// </summary>
        private static DriverManagerUI mInstance;

        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycaster m_Graphic;
        [SerializeField] private Button m_ActionButton;
        [SerializeField] private Text m_Title;
        [SerializeField] private Text m_NoDriverTip;
        [SerializeField] private UGUIClipHelpper m_Scroll;
        [SerializeField] private DismissCheck m_DismissCheck;

        /// <summary>
        /// Stays null until a push with a mode that has a case in SwitchProcess. OnDriverClick,
        /// RefreshButton, IsFull, FullNumber and UpdateContent read it directly, so they are valid
        /// only after that.
        /// </summary>
        private IDriverManager mCurrentProcess;
        /// <summary>
        /// The filtered crew from the last rebuild, before the strategy narrows it.
        /// </summary>
        private List<Driver> mAllDriverList;
        /// <summary>
        /// The current picks. The strategy's OnClickAction receives this list itself, and cells
        /// test membership in it through IsSelect.
        /// </summary>
        private List<Driver> mSelectDriverList;
        /// <summary>
        /// Only the cells the virtualized scroll holds after the last rebuild. Selection repaints
        /// reach no other cells.
        /// </summary>
        private List<DriverManagerItem> mDriverManagerItemList;
        /// <summary>
        /// Filled lazily by SetLogic, so each mode gets at most one strategy object for the life of
        /// the panel.
        /// </summary>
        private Dictionary<ProcessType, IDriverManager> mProcessDic = new Dictionary<ProcessType, IDriverManager>();

        /// <summary>
        /// Selection limits per mode. A limit of 1 switches to replace-on-click single selection.
        /// </summary>
        public static readonly int MAX_SCORE_UPGRADE_NUMBER = 1;
        public static readonly int MAX_COMBINE_NUMBER = 1;
        public static readonly int MAX_DISMISS_NUMBER = 10;
        /// <summary>
        /// Keeps its value between opens. A push without a new OpenUI call reuses the last mode.
        /// </summary>
        private ProcessType currentType = ProcessType.None;

        public static DriverManagerUI Instance { get { return mInstance; } }

        private void Awake()
        {
            mInstance = this;
            mAllDriverList = new List<Driver>();
            mSelectDriverList = new List<Driver>();
            mDriverManagerItemList = new List<DriverManagerItem>();

            m_ActionButton.onClick.AddListener(OnActionButtonClick);

            // These handlers stay subscribed while the panel is hidden. They are removed only in
            // OnDestroy.
            Client.Instance.OnSellDriver += Instance_OnSellDriver;
            Client.Instance.OnGrowLevelDriver += Instance_OnGrowLevelDriver;
            Client.Instance.OnDriverCombine += Instance_OnDriverCombine; 
        }

        private void OnDestroy()
        {
            mInstance = null;

            m_ActionButton.onClick.RemoveListener(OnActionButtonClick);

            Client.Instance.OnSellDriver -= Instance_OnSellDriver;
            Client.Instance.OnGrowLevelDriver -= Instance_OnGrowLevelDriver;
            Client.Instance.OnDriverCombine -= Instance_OnDriverCombine; 
        }

        #region UI function
        /// <summary>
        /// Builds the panel from its Resources prefab under the lobby UI root. The new object's
        /// Awake sets mInstance. If the prefab or root is missing, mInstance stays null and OpenUI
        /// does nothing.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject pObject = Resources.Load("Prefab/Lobby3/DriverManagerUI/DriverManagerUI", typeof(GameObject)) as GameObject;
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
            get { return UIEnum.UI.DRIVER_MANAGER; }
        }

        // type : 0 : 升級加分, 1 : 積分合成
        public static void OpenUI(ProcessType type)
        {
            if (mInstance == null)
                CreateInstance();

            if (mInstance != null)
            {
                // currentType is set before Open, because OpenPopUI reads it when the panel is
                // pushed.
                Instance.currentType = type;
                // The type also goes to UIPanelManager as an argument, but OpenPopUI ignores args
                // and reads currentType.
                UIPanelManager.Open(Instance, true, type);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(DriverManagerUI.Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Registered on every open, so the shared filter button calls this panel's head-driver
            // source and filter callback.
            MonoSingleton<DriverFilterBtn>.Instance.SetFilter(GetHeadDrivers, SetFilterCallback);
            ShowUI(true);

            // A fresh push resets the mode and rebuilds the list. A return from a covering panel
            // only restores the selection visuals. With ProcessType.None no strategy is set and
            // nothing is built.
            if (isPush)
            {
                m_ActionButton.interactable = false;

                // A type with no case in SwitchProcess, such as None, leaves mCurrentProcess as it
                // was.
                SwitchProcess(currentType);

                if (mCurrentProcess != null)
                    UpdateContent();
            }
            else
            {
                // Repaints from the existing selection and cells without rebuilding, so the scroll
                // position is kept.
                RefreshButton();
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            // The selection is cleared on close, so the next open starts empty.
            mSelectDriverList.Clear();
        }

        private void ShowUI(bool isShow)
        {
            MonoSingleton<DriverFilterBtn>.Instance.FilterBtnShow(isShow);

            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        /// <summary>
        /// Only forwards to the dialog. The strategy's confirm callback runs later, if the player
        /// confirms.
        /// </summary>
        public void OpenDismissCheck(string title, int gold, int coin, int recruit, bool isNotify, System.Action confirmCallback)
        {
            m_DismissCheck.OpenUI(title, gold, coin,recruit, isNotify, confirmCallback);
        }

        #endregion

        #region function

        /// <summary>
        /// Requires mCurrentProcess to be set. This also clears the selection, so every rebuild,
        /// including the one after a server success, starts with nothing picked. Rows hold five
        /// cells here: 12 drivers give rows of 5, 5 and 2.
        /// </summary>
        private void UpdateContent()
        {
            mAllDriverList = DriverFilterBtn.GetDrivers(false);
            // Cleared before Virtualize, so every cell filled there reads IsSelect as false and,
            // with nothing picked, IsFull as false.
            mSelectDriverList.Clear();
            // Combine drops final-level drivers. Dismiss drops locked ones.
            var vailDrivers = mCurrentProcess.PrepareDriver(mAllDriverList);

            m_NoDriverTip.enabled = vailDrivers.Count == 0 ? true : false;

            var vailDriverUnits = new List<List<object>>();
            for (int driverIndex = 0; driverIndex < vailDrivers.Count; driverIndex += 5)
            {
                List<object> rowDriver = new List<object>();
                for (int rowDriverIndex = 0; rowDriverIndex < 5; rowDriverIndex++)
                {
                    if ((driverIndex + rowDriverIndex) < vailDrivers.Count)
                        rowDriver.Add(vailDrivers[driverIndex + rowDriverIndex]);
                }
                vailDriverUnits.Add(rowDriver);
            }
            // Filling the cells calls back into IsSelect, IsFull and FullNumber. The cleared
            // selection and a set strategy must therefore be in place before this call.
            m_Scroll.Virtualize(vailDriverUnits, true);

            ResetDriverManagerItem();

            // The selection was just cleared, so this always disables the button. The title is set
            // for a count of 0.
            m_ActionButton.interactable = mSelectDriverList.Count > 0 ? true : false;
            this.mCurrentProcess.SetTitle(m_Title, mSelectDriverList);
        }

        /// <summary>
        /// Rows without a ScrollItemRow component add nothing.
        /// </summary>
        private void ResetDriverManagerItem()
        {
            mDriverManagerItemList.Clear();
            foreach (var cell in m_Scroll.Cells)
            {
                var row = cell.GetComponent<ScrollItemRow>();
                if (row != null)
                {
                    Utility.AddRangeList(mDriverManagerItemList, row.GetRowItemList<DriverManagerItem>());
                }
            }
        }

        private void OnActionButtonClick()
        {
            SoundMgr.ClickSound();

            // The strategy gets the live list. Dismiss copies the serial ids into its own list
            // before confirmation.
            if (mCurrentProcess != null)
                mCurrentProcess.OnClickAction(mSelectDriverList);
        }

        #region head driver sort
        /// <summary>
        /// Example: if the current tank holds A and B and only B is in LobbyData.AllDrivers, the
        /// result is [B], the LobbyData copy.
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
                    // Exists stops at the first SerialId match, so each tank driver adds at most
                    // one entry.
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

        private void SetFilterCallback(List<Driver> list)
        {
            // A filter change rebuilds at once, unlike the crew list panel, which defers the
            // rebuild.
            UpdateContent();
        }
        #endregion

        #region logic function
        /// <summary>
        /// Example in dismiss mode with a limit of 10: with 10 picked, an eleventh click shows the
        /// full message and returns before any repaint. Clicking one of the 10 removes it, and
        /// RefreshButton then clears the grey on every other cell.
        /// </summary>
        public void OnDriverClick(Driver driverData)
        {
            // In single-select modes a click always replaces the selection, and clicking the same
            // driver again keeps it selected. In multi-select modes a click toggles the driver,
            // and adding past the limit shows a message and changes nothing.
            if (mCurrentProcess.FullNumber == 1)
            {
                mSelectDriverList.Clear();
                mSelectDriverList.Add(driverData);
            }
            else
            {
                if (mSelectDriverList.Contains(driverData))
                {
                    mSelectDriverList.Remove(driverData);
                }
                else
                {
                    if (!IsFull())
                    {
                        mSelectDriverList.Add(driverData);
                    }
                    else
                    {
                        FullMessage();
                        return;
                    }
                }
            }

            RefreshButton();
        }

        private void RefreshButton()
        {
            for (int index = 0; index < mDriverManagerItemList.Count; index++)
            {
                var isSelect = mSelectDriverList.Contains(mDriverManagerItemList[index].DriverData);
                mDriverManagerItemList[index].SetSelect(isSelect);

                // Single-select modes never touch the disabled image here, and SetObject never
                // turns it on for them.
                if (mCurrentProcess.FullNumber != 1)
                {
                    // With a limit of 10, 10 picks grey every unpicked cell. At 9 picks nothing is
                    // greyed.
                    mDriverManagerItemList[index].SetDisable(IsFull() && !isSelect);
                }
            }

            m_ActionButton.interactable = mSelectDriverList.Count > 0 ? true : false;
            this.mCurrentProcess.SetTitle(m_Title, mSelectDriverList);
        }

        public bool IsSelect(Driver driver)
        {
            return mSelectDriverList.Contains(driver);
        }

        public bool IsFull()
        {
            // Uses >=, so a count at or above the limit counts as full.
            return (mSelectDriverList.Count >= this.mCurrentProcess.FullNumber);
        }

        public int FullNumber()
        {
            return this.mCurrentProcess.FullNumber;
        }

        private void FullMessage()
        {
            // A message box with no title and no callback. The selection is left unchanged.
            CheckBoxUI.OpenUI(string.Empty, Localization2.Localize("drv085"), null, string.Empty, TextAnchor.MiddleCenter);
        }
        #endregion

        #region process switch
        /// <summary>
        /// The numbers match the mode values in the comment on OpenUI. None is the starting value
        /// of currentType and has no case in SwitchProcess.
        /// </summary>
        public enum ProcessType
        {
            ScoreUpgrade = 0,
            Combine = 1,
            Dismiss = 2,
            None = 3
        }

        private void SwitchProcess(ProcessType type)
        {
            switch (type)
            {
                case ProcessType.ScoreUpgrade:
                    {
                        SetLogic<DriverManagerScoreUpgrade>(type);
                    }
                    break;
                case ProcessType.Combine:
                    {
                        SetLogic<DriverManagerCombine>(type);
                    }
                    break;
                case ProcessType.Dismiss:
                    {
                        SetLogic<DriverManagerDismiss>(type);
                    }
                    break;
            }
        }

        /// <summary>
        /// One strategy instance per mode is cached and reused across opens, so strategies should
        /// hold no per-open state.
        /// </summary>
        private void SetLogic<T>(ProcessType t) where T : IDriverManager, new()
        {
            IDriverManager mLogic;
            // Creates the strategy only on first use of a mode. Later opens reuse the same object.
            if (!mProcessDic.TryGetValue(t, out mLogic))
            {
                mLogic = new T();
                mProcessDic.Add(t, mLogic);
            }
            mCurrentProcess = mLogic;
        }
        #endregion

        #region socket callback
        private void Instance_OnSellDriver(bool success, List<string> serialID)
        {
            // The wait popup is closed before the result is handled, on both success and failure.
            // On failure the first list entry is passed as the error text.
            ProcessUI.CloseUI();
            if (success)
            {
                // The message appears only while the panel is visible, but the rebuild below runs
                // either way.
                if (m_Canvas.enabled)
                    LobbyAlertUI.AddMessage(Localization2.Localize("drv047"));
                // Rebuilding clears the selection, so sold drivers cannot stay picked.
                UpdateContent();
            }
            else
            {
                LobbyAlert.AddSocketError(serialID[0]);
            }
        }

        private void Instance_OnGrowLevelDriver(int result, string errMsg)
        {
            // Only a result of 1 is acted on. Other results leave the panel as it is and show no
            // error here.
            if (result == 1)
            {
                m_ActionButton.interactable = false;
                UpdateContent();
            }
        }

        private void Instance_OnDriverCombine(int returnCode, List<string> selectDriver, string errorMsg, float expBonus)
        {
            // Only a return code of 1 triggers the rebuild. The other parameters are not read.
            if (returnCode == 1)
            {
                m_ActionButton.interactable = false;
                UpdateContent();
            }
        }
        #endregion
        #endregion
    }
}
