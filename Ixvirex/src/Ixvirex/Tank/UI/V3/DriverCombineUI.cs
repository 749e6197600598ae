/*
 * Runs the panel for combining drivers: one target driver, chosen by serial id, absorbs up to ten
 * material drivers and gains experience. OpenPopUI copies the target from LobbyData, and
 * UpdateContent lists the eligible materials in rows of four and clears the selection. Each
 * OnDriverClick toggles a material, refreshes the item states and recalculates the exp and coin
 * previews. OnConfirmClick sends a driver_combine socket request. Client.OnDriverCombine delivers
 * the reply to Instance_OnDriverCombine, which opens the level-up panel or reports the error. The
 * static mInstance is set in Awake and cleared in OnDestroy, so a panel exists only between those
 * calls.
 */
using Ixvirex.Networking;
using MarchingBytes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    /// <summary>
    /// A single-instance pop panel: the static OpenUI creates it from a prefab on first use, then
    /// hands it to UIPanelManager, which calls OpenPopUI and ClosePopUI.
    /// </summary>
    public class DriverCombineUI : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycaster m_Graphic;

        [SerializeField]
        private DriverCombineDetail m_Detail;

        [SerializeField]
        private UGUIClipHelpper m_Scroll;

        [SerializeField]
        private Text m_GetExp;

        [SerializeField]
        private Text m_Cost;

        [SerializeField]
        private Text m_CombineTip;

        [SerializeField]
        private Text m_NoDriverTip;

        [SerializeField]
        private Button m_ConfirmBtn;

        #region internal field

        /// <summary>
        /// Copy of the target driver, built when the panel opens; null means no target, and the
        /// panel closes itself.
        /// </summary>
        private Driver mDriverData;

        /// <summary>
        /// Selected material drivers; list membership uses the Driver objects held by the filtered
        /// list, and UpdateContent empties the list.
        /// </summary>
        private List<Driver> mSelectDriverList;

        /// <summary>
        /// Item components found in the scroll cells; RefreshButton updates only these.
        /// </summary>
        private List<DriverCombineItem> mDriverCombineItemList;

        /// <summary>
        /// Cap on selected materials, enforced through IsFull in OnDriverClick and RefreshButton.
        /// </summary>
        private readonly int MAX_SELECT_NUMBER = 10;

        /// <summary>
        /// Coins per material for each target level plus one; see CalculateGetExp.
        /// </summary>
        private readonly int COST_COIN = 50;

        /// <summary>
        /// Base exp a material gives, indexed by its Rank minus one, so Rank must be 1 to 5.
        /// </summary>
        private readonly int[] RANK_EXP = new int[] { 60, 90, 130, 200, 300 };

        /// <summary>
        /// Fraction of a material's accumulated growth exp that carries over, truncated to an int.
        /// </summary>
        private readonly float EXP_RATE = 0.6f;

        private readonly string SELECT_TEXT = " <color=#00ceff>{0}</color>/{1}";

        #endregion internal field

        #region singleton

        private static DriverCombineUI mInstance = null;

        public static DriverCombineUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        private void Awake()
        {
            // Setting mInstance here is what lets OpenUI find the panel right after CreateInstance
            // instantiates the prefab.
            mInstance = this;
            mSelectDriverList = new List<Driver>();
            mDriverCombineItemList = new List<DriverCombineItem>();
            m_ConfirmBtn.onClick.AddListener(OnConfirmClick);
            // This subscription is removed in OnDestroy, so a destroyed panel does not stay
            // attached to Client.Instance.
            Client.Instance.OnDriverCombine += Instance_OnDriverCombine;
        }

        private void OnDestroy()
        {
            mInstance = null;
            m_ConfirmBtn.onClick.RemoveListener(OnConfirmClick);
            Client.Instance.OnDriverCombine -= Instance_OnDriverCombine;
        }

        private static void CreateInstance()
        {
            // The prefab is instantiated under the lobby's UIRoot; if the load or the parent
            // fails, mInstance stays null and OpenUI does nothing.
            GameObject prefab = Resources.Load("Prefab/Lobby3/DriverCombineUI/DriverCombineUI", typeof(GameObject)) as GameObject;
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

        #endregion singleton

        #region IPopPanel

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_COMBINE; }
        }

        public static void OpenUI(string serialId)
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                // The serial id travels through UIPanelManager and comes back as args[0] in
                // OpenPopUI when isPush is true.
                UIPanelManager.Open(Instance, true, serialId);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // The filter button is given this panel's head-driver source and its callback each
            // time the panel opens.
            MonoSingleton<DriverFilterBtn>.Instance.SetFilter(Instance.GetHeadDrivers, Instance.SetFilterCallback);
            string serialId = string.Empty;
            // A push takes the serial id from the caller; a re-show without a push reuses the
            // current target's serial id.
            if (isPush)
            {
                serialId = args[0] as string;
            }
            else if (mDriverData != null)
            {
                serialId = mDriverData.SerialId;
            }

            // The target is looked up again so the copy reflects the latest data; if it is gone,
            // the copy is dropped.
            Driver targetData = LobbyData.AllDrivers.Find(d => { return d.SerialId == serialId; });
            if (targetData != null)
            {
                mDriverData = new Driver(targetData);
            }
            else
            {
                mDriverData = null;
            }

            if (mDriverData != null)
            {
                // The order matters: Initial resets the labels, the detail view gets the driver,
                // and then UpdateContent rebuilds the list before the canvas is shown.
                Initial();
                m_Detail.SetDriver(mDriverData);
                UpdateContent();
                ShowUI(true);
            }
            else
            {
                CloseUI();
            }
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

        /// <summary>
        /// 畫面初始化
        /// </summary>
        private void Initial()
        {
            m_GetExp.text = "0";
            m_Cost.text = "0";
            m_ConfirmBtn.interactable = false;
            // The tip starts at zero of MAX_SELECT_NUMBER, for example "0" and "10" filled into
            // the drv093 format.
            m_CombineTip.text = string.Format(Localization2.Localize("drv093"), 0, MAX_SELECT_NUMBER);
        }

        private void UpdateContent()
        {
            // Rebuilding the list always drops the current selection, so the exp preview falls
            // back to the target's own exp.
            mSelectDriverList.Clear();
            Initial();
            m_Detail.UpdateExp(mDriverData.Exp, mDriverData.NowMaxLevel);
            List<Driver> driverList = GetFilterDriverList(DriverFilterBtn.GetDrivers(false));
            m_NoDriverTip.enabled = driverList.Count == 0;
            List<List<object>> filterList = new List<List<object>>();

            // Drivers are split into rows of four for the scroll view; 10 drivers give rows of 4,
            // 4 and 2.
            for (int i = 0; i < driverList.Count; i += 4)
            {
                var rowList = new List<object>();
                for (int j = 0; j < 4; j++)
                {
                    if (i + j < driverList.Count)
                    {
                        rowList.Add(driverList[i + j]);
                    }
                }
                filterList.Add(rowList);
            }
            m_Scroll.Virtualize(filterList, true);
            // Must run after Virtualize, because the items are read from the cells that call
            // creates.
            ResetDriverItem();
        }

        /// <summary>
        /// 抓取駕駛員項目
        /// </summary>
        private void ResetDriverItem()
        {
            mDriverCombineItemList.Clear();
            foreach (CanvasGroup obj in m_Scroll.Cells)
            {
                ScrollItemRow row = obj.GetComponent<ScrollItemRow>();
                if (row != null)
                {
                    Utility.AddRangeList(mDriverCombineItemList, row.GetRowItemList<DriverCombineItem>());
                }
            }
        }

        /// <summary>
        /// 過濾掉裝備駕駛員,鎖定駕駛員,被現在升級的此駕駛員
        /// </summary>
        private List<Driver> GetFilterDriverList(List<Driver> allDriverList)
        {
            // Keeps drivers that are not used in a tank, not locked, and not the target itself,
            // matched by SerialId.
            List<Driver> targetList = allDriverList.FindAll(d =>
            {
                if (d.IsUseInTank == false &&
               d.IsLock == false &&
               d.SerialId != mDriverData.SerialId)
                {
                    return true;
                }
                return false;
            });

            return targetList;
        }

        private void CalculateGetExp()
        {
            Dictionary<string, GrowElement> recordData = GameDataDownloader.GrowDriverExpData;
            // Without growth data the method returns early, and the labels and button keep their
            // previous state.
            if (recordData == null)
            {
                return;
            }

            int totalGetExp = 0;
            // The preview max level starts at the target's current max and rises by one for each
            // selected material with the same Id.
            int exceedLevel = mDriverData.NowMaxLevel;
            // Example: a target at level 4 with two materials costs (4+1) * 50 * 2 = 500 coins.
            int totalCost = (mDriverData.Level + 1) * COST_COIN * mSelectDriverList.Count;
            int baseExp;
            int materialExp;
            for (int i = 0; i < mSelectDriverList.Count; i++)
            {
                recordData.TryGetGrowAccumulate(mSelectDriverList[i].Element.GrowExp, mSelectDriverList[i].Level + 1, out materialExp);
                // Example: a rank-1 material with 100 growth exp gives 60 + 60 = 120; a rank-3
                // material with 50 gives 130 + 30 = 160; together they give 280.
                totalGetExp += RANK_EXP[mSelectDriverList[i].Element.Rank - 1] + (int)(materialExp * EXP_RATE);
                if (mSelectDriverList[i].Id == mDriverData.Id)
                {
                    exceedLevel++;
                }
            }

            // Caps the preview at LevelToMax + 10; with LevelToMax 20, a current max of 28 and
            // three same-Id materials, 31 becomes 30.
            exceedLevel = exceedLevel > mDriverData.Element.LevelToMax + 10 ? mDriverData.Element.LevelToMax + 10 : exceedLevel;

            m_GetExp.text = totalGetExp.ToString();
            m_Cost.text = totalCost.ToString();
            // Confirm is enabled only when some exp would be gained and the session's GMoney
            // covers the cost.
            m_ConfirmBtn.interactable = totalGetExp > 0 && totalCost <= Client.Instance.SessionInfo.GMoney;
            m_Detail.UpdateExp(mDriverData.Exp + totalGetExp, exceedLevel);
        }

        /// <summary>
        /// 選擇或取消選取
        /// </summary>
        public void OnDriverClick(Driver driverData)
        {
            // A second click on a selected driver deselects it, and a deselect is allowed even
            // when the list is full.
            if (mSelectDriverList.Contains(driverData))
            {
                mSelectDriverList.Remove(driverData);
            }
            else
            {
                if (IsFull() == false)
                {
                    mSelectDriverList.Add(driverData);
                }
                else
                {
                    // When the list is full, a new driver is refused with a message box, and the
                    // return skips the refresh and recalculation.
                    FullMessage();
                    return;
                }
            }

            m_CombineTip.text = string.Format(Localization2.Localize("drv040"), mSelectDriverList.Count, MAX_SELECT_NUMBER);
            RefreshButton();
            CalculateGetExp();
        }

        /// <summary>
        /// 刷新項目狀態
        /// </summary>
        private void RefreshButton()
        {
            for (int i = 0; i < mDriverCombineItemList.Count; i++)
            {
                bool select = mSelectDriverList.Contains(mDriverCombineItemList[i].DriverData);
                mDriverCombineItemList[i].SetSelect(select);
                // Once the cap is reached, every unselected item is disabled; a deselect
                // re-enables them.
                mDriverCombineItemList[i].SetDisable(IsFull() && !select);
            }
        }

        public bool IsSelect(Driver driver)
        {
            return mSelectDriverList.Contains(driver);
        }

        public bool IsFull()
        {
            return mSelectDriverList.Count >= MAX_SELECT_NUMBER;
        }

        public bool CheckIdEqual(string driverId)
        {
            // Compares the given id with the one currently shown in the detail view.
            return driverId == m_Detail.getDetailId;
        }

        private void FullMessage()
        {
            CheckBoxUI.OpenUI(string.Empty, Localization2.Localize("drv085"), null, string.Empty, TextAnchor.MiddleCenter);
        }

        public Driver GetCombineDriver()
        {
            return mDriverData;
        }

        #region Driver Filter

        /// <summary>
        /// 主戰車的駕駛員
        /// </summary>
        private List<Driver> GetHeadDrivers()
        {
            List<Driver> driverList = new List<Driver>();
            string currentTankId = Client.Instance.SessionInfo.RecentTankId;
            // Finds the tank whose Id matches the session's RecentTankId; if none matches, the
            // list stays empty.
            ClientTankInfo tankInfo = LobbyData.AllTankInfo.Find(t => { return t.Id == currentTankId; });
            if (tankInfo != null)
            {
                foreach (Driver tankDriver in tankInfo.Drivers)
                {
                    Driver driver = tankDriver;
                    // Each tank driver is resolved to its LobbyData.AllDrivers entry by SerialId;
                    // Exists stops at the first match, so each tank driver adds at most one entry.
                    LobbyData.AllDrivers.Exists(d =>
                   {
                       if (d.SerialId == driver.SerialId)
                       {
                           driverList.Add(d);
                           return true;
                       }
                       return false;
                   });
                }
            }

            return driverList;
        }

        private void SetFilterCallback(List<Driver> list)
        {
            // The list argument is ignored; UpdateContent reads the filtered drivers itself
            // through DriverFilterBtn.GetDrivers.
            UpdateContent();
        }

        #endregion Driver Filter

        #region Socket

        /// <summary>
        /// 按下合成
        /// </summary>
        private void OnConfirmClick()
        {
            // The wait panel stays open until Instance_OnDriverCombine closes it.
            ProcessUI.OpenUI("Wait...");
            SoundMgr.ClickSound();

            List<string> materialSerialList = new List<string>();
            for (int i = 0; i < mSelectDriverList.Count; i++)
            {
                materialSerialList.Add(mSelectDriverList[i].SerialId);
            }

            // Example: target "A1" with materials "B2" and "C3" produces "driver_combine
            // [A1,[B2,C3]]".
            string request = string.Format("driver_combine [{0},[{1}]]", mDriverData.SerialId, string.Join(",", materialSerialList.ToArray()));
            NetworkManager.Instance.WriteSocket(request);
        }

        private void Instance_OnDriverCombine(int returnCode, List<string> selectDriver, string errorMsg, float expBonus)
        {
            // The wait panel is closed on both success and error.
            ProcessUI.CloseUI();
            if (returnCode == 1)
            {
                // On success the target is looked up again in LobbyData; if it is missing, nothing
                // more happens.
                Driver driver = LobbyData.AllDrivers.Find(d => { return d.SerialId == mDriverData.SerialId; });
                if (driver == null)
                {
                    return;
                }
                if (UIPanelManager.CheckUIExist(UIEnum.UI.DRIVER_LIST))
                {
                    // Marks an open driver list for refresh, since the combine changed the driver
                    // set.
                    DriverListUI.Instance.ContentRefresh = true;
                }
                // Passes both mDriverData, the copy taken when the panel opened, and the current
                // LobbyData entry, along with the bonus from the server.
                DriverLevelUpUI.OpenUI(mDriverData, driver, expBonus);
            }
            else
            {
                LobbyAlertUI.AddSocketError(errorMsg);
            }
        }

        #endregion Socket
    }
}
