/*
 * A singleton lobby header shows the driver count against DriverSpace and the current sort label,
 * and opens DriverFilter when clicked. Client events for selling, combining, buying space and full
 * driver info refresh the count. A screen registers its selected-driver function and result
 * callback through SetFilter. After the filter closes, the sort label is refreshed and the
 * filtered list is forwarded to that callback. GetDrivers and AddSelectedToHead let other code get
 * driver lists that start with the currently selected drivers.
 */
using Ixvirex.Tank.UI.V3;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;

    public class DriverFilterBtn : MonoSingleton<DriverFilterBtn>
    {
        public RectTransform ExpLevel;
        public RectTransform Profile;
        public Image DriverIcon;
        public Text DisplayCount;
        public Text OrderByOption;
        public Button FilterBtn;

        private Func<List<Driver>> mGetSelectedFunc;
        private Action<List<Driver>> mFilterSelected;

        public event Action<string> OnDisplayCountChanged;
        public event Action<string> OnOrderByOptionChanged;

        private void Start()
        {
            FilterBtn.onClick.AddListener(FilterBtn_Click);
            SetDisplayCount(String.Empty);
            // The label starts at the Rank text, matching DriverFilter's default order.
            SetOrderByOption(dfGuiTools.GetLang("drv026"));
            Client.Instance.OnSellDriver += Instance_OnSellDriver;
            Client.Instance.OnDriverCombine += Instance_OnDriverCombine;
            Client.Instance.OnBuyDriverSpace += Instance_OnBuyDriverSpace;
            Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;
        }

        /// <summary>
        /// Unsubscribes from Client events so the destroyed object is no longer called by them.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnSellDriver -= Instance_OnSellDriver;
            Client.Instance.OnDriverCombine -= Instance_OnDriverCombine;
            Client.Instance.OnBuyDriverSpace -= Instance_OnBuyDriverSpace;
            Client.Instance.OnGetDriverAllInfo -= Instance_OnGetDriverAllInfo;
        }

        private void Instance_OnSellDriver(bool arg1, List<string> arg2)
        {
            UpdateDisplayCount();
        }

        private void Instance_OnDriverCombine(int arg1, List<string> arg2, string arg3, float arg4)
        {
            UpdateDisplayCount();
        }

        private void Instance_OnBuyDriverSpace(int returnCode, int driverSpace, string errMsg)
        {
            UpdateDisplayCount();
        }

        private void Instance_OnGetDriverAllInfo(int arg1, Dictionary<string, object> arg2, String arg3)
        {
            UpdateDisplayCount();
        }

        private void UpdateDisplayCount()
        {
            var displayed = LobbyData.AllDrivers.Count;
            // The count turns red once drivers reach or pass DriverSpace. Example: 30 drivers with
            // space 30 gives red "30/30", while 29 gives the blue color.
            var color = displayed >= Client.Instance.SessionInfo.DriverSpace ? "#FF0000" : "#01CFF6";
            SetDisplayCount(String.Format("<color='{0}'>{1}</color>/{2}", color, displayed, Client.Instance.SessionInfo.DriverSpace));
        }

        private void UpdateOrderByText()
        {
            // Before the filter panel exists, the label shows Rank, its default.
            var orderBy = MonoSingleton<DriverFilter>.Instance == null ? OrderBy.Rank : MonoSingleton<DriverFilter>.Instance.SelectedOrderBy;
            switch (orderBy)
            {
                case OrderBy.GetTime: SetOrderByOption(dfGuiTools.GetLang("drv025")); break;
                case OrderBy.Rank: SetOrderByOption(dfGuiTools.GetLang("drv026")); break;
                case OrderBy.Level: SetOrderByOption(dfGuiTools.GetLang("drv027")); break;
                case OrderBy.Armor: SetOrderByOption(dfGuiTools.GetLang("drv028")); break;
                case OrderBy.Power: SetOrderByOption(dfGuiTools.GetLang("drv029")); break;
            }
        }

        private void FilterBtn_Click()
        {
            // In the old lobby garage, the click is handed to that garage's own filter button
            // instead.
            if (MonoSingleton<Lobby>.Instance.Info.InOldLobbyGarage)
            {
                MonoSingleton<Ixvirex.Tank.UI.Driver.Filter.DriverFilterBtn>.Instance.FilterBtn_Click(null, null);
                return;
            }
            // The selected-driver function becomes the panel's reserved function. The callback
            // updates the sort label before forwarding the result, so the label matches the order
            // of the list received.
            DriverFilter.Initial(MonoSingleton<Lobby>.Instance.UITop, mGetSelectedFunc, list => {
                UpdateOrderByText();
                if (mFilterSelected != null) mFilterSelected(list);
            });
        }

        /// <summary>
        /// show=true swaps the profile and experience displays for the filter button, icon, count
        /// and sort label; show=false does the reverse. Unassigned references are skipped.
        /// </summary>
        public void FilterBtnShow(bool show)
        {
            if (Profile != null) Utility.SetActive(Profile, !show);
            if (ExpLevel != null) Utility.SetActive(ExpLevel, !show);
            if (FilterBtn != null) Utility.SetActive(FilterBtn, show);
            if (DriverIcon != null) Utility.SetActive(DriverIcon, show);
            if (DisplayCount != null) Utility.SetActive(DisplayCount, show);
            if (OrderByOption != null) Utility.SetActive(OrderByOption, show);
        }

        #region For Other Script
        public void SetDisplayCount(string s)
        {
            if (DisplayCount != null) DisplayCount.text = s;
            if (OnDisplayCountChanged != null) OnDisplayCountChanged(s);
        }

        public void SetOrderByOption(string s)
        {
            if (OrderByOption != null) OrderByOption.text = s;
            if (OnOrderByOptionChanged != null) OnOrderByOptionChanged(s);
        }

        public void SetFilter(Func<List<Driver>> getSelectedFunc, Action<List<Driver>> callback)
        {
            mGetSelectedFunc = getSelectedFunc;
            mFilterSelected = callback;
        }

        /// <summary>
        /// With no filter panel yet, or with clean=true, the filter is reset to defaults if it
        /// exists. In that case all drivers are returned in DefaultSort order with the selected
        /// ones first. Otherwise the panel's current filter and order are applied through GetData.
        /// </summary>
        public static List<Driver> GetDrivers(bool clean = false)
        {
            if (MonoSingleton<DriverFilter>.Instance == null || clean)
            {
                if (MonoSingleton<DriverFilter>.Instance != null)
                {
                    MonoSingleton<DriverFilter>.Instance.SetDefaultFilter();
                }
                var list = LobbyData.AllDrivers.FindAll(d => true);
                list.Sort(DriverSortMethod.DefaultSort);
                var result = list;
                if (MonoSingleton<DriverFilterBtn>.Instance != null)
                {
                    MonoSingleton<DriverFilterBtn>.Instance.AddSelectedToHead(result);
                }
                return result;
            }

            return MonoSingleton<DriverFilter>.Instance.GetData();
        }

        public void AddSelectedToHead(List<Driver> list)
        {
            AddToHead(list, mGetSelectedFunc);
        }

        /// <summary>
        /// Walks the selected drivers from last to first, inserting each at index 0, so they end up
        /// at the front in their original order. Example: selected [A, B] becomes [A, B, ...rest].
        /// A driver already in the list is moved rather than duplicated. One the filter excluded is
        /// fetched from AllDrivers and still inserted. Matching uses SerialId, and an exception
        /// from getFunc is treated as an empty selection.
        /// </summary>
        private void AddToHead(List<Driver> list, Func<List<Driver>> getFunc)
        {
            if (getFunc != null)
            {
                List<Driver> tempList;
                try { tempList = getFunc(); }
                catch (Exception) { tempList = new List<Driver>(); }
                for (int i = tempList.Count - 1; i > -1; i--)
                {
                    if (tempList[i] == null) continue;
                    var driver = list.Find(d => d.SerialId == tempList[i].SerialId);
                    if (driver != null) list.Remove(driver);
                    else driver = LobbyData.AllDrivers.Find(d => d.SerialId == tempList[i].SerialId);
                    if (driver != null) list.Insert(0, driver);
                }
            }
        }
        #endregion
    }
}
