/*
 * A singleton pop-up panel lets the player choose a sort order, a set of ranks and a set of driver
 * effects. It then returns the matching drivers through a callback. Initial creates the panel from
 * a prefab on first use and opens it through UIPanelManager. OpenPopUI passes the callback and
 * reset flag on to Open, which copies the stored selections into the checkboxes. On close, the
 * checkbox states are read back into SelectedOrderBy, SelectedRanks and SelectedEffects. GetData
 * then filters LobbyData.AllDrivers by those selections and sorts them with DriverSortMethod. The
 * selections persist between openings unless a reset is requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;

    [NullCheckable]
    public class DriverFilter : MonoSingleton<DriverFilter>, IPopPanel
    {
        private const string PREFAB = "Prefab/Lobby3/DriverFilter";
        /// <summary>
        /// Default rank selection; SetDefaultFilter assigns this shared list itself, and the code
        /// here only ever replaces SelectedRanks rather than editing it in place.
        /// </summary>
        public static readonly List<int> AllRanks = new List<int> { 1, 2, 3, 4, 5 };

        public RectTransform RootContainer;
        public ScrollRect ScrollPanel;
        public List<DriverOrderByCheckbox> OrderByCheckboxes;
        public List<Toggle> RankCheckboxes;
        public RectTransform EffectCheckBoxCantainer;
        public GameObject EffectCheckboxPrefab;
        public Button ToggleAllEffectBtn;
        public Image ToggleAllEffectSprite;

        /// <summary>
        /// Effect checkboxes are reused across openings and matched by index; entries past the
        /// current effect count are hidden rather than destroyed.
        /// </summary>
        private List<DriverEffectCheckbox> mEffectCheckboxPool;
        private Func<List<Driver>> mGetReservedFunc;
        private Action<List<Driver>> mCallback;

        public OrderBy SelectedOrderBy { get; set; }
        public List<int> SelectedRanks { get; set; }
        public List<string> SelectedEffects { get; set; }

        public static void Initial(RectTransform parent, Func<List<Driver>> getReservedFunc, Action<List<Driver>> callback, bool reset = false)
        {
            if (MonoSingleton<DriverFilter>.Instance == null)
            {
                // The instance exists only after the prefab is added to the scene, so this must
                // happen before the Instance accesses below.
                parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
            }
            MonoSingleton<DriverFilter>.Instance.RootContainer.BringToFront();
            MonoSingleton<DriverFilter>.Instance.mGetReservedFunc = getReservedFunc;
            UIPanelManager.Open(MonoSingleton<DriverFilter>.Instance, true, callback, reset);
        }

        protected override void Awake()
        {
            base.Awake();
            SetDefaultFilter();
            mEffectCheckboxPool = new List<DriverEffectCheckbox>();
            Utility.SetActive(ToggleAllEffectSprite, false);
        }

        private void Start()
        {
            ToggleAllEffectBtn.onClick.AddListener(ToggleAllEffectBtn_Click);
        }

        private void ToggleAllEffectBtn_Click()
        {
            // The all-effects sprite doubles as the toggle's state: a visible sprite means all are
            // checked, so a click inverts it and applies the result to every pooled checkbox.
            var check = !ToggleAllEffectSprite.gameObject.activeInHierarchy;
            Utility.SetActive(ToggleAllEffectSprite, check);
            mEffectCheckboxPool.ForEach(cb => cb.SetCheckBox(check));
        }

        private void Open(Action<List<Driver>> callback, bool reset = false)
        {
            Utility.SetActive(RootContainer, true);
            var list = GetOwnedDriverEffect();
            // A reset selects every rank 1..RankCheckboxes.Count, clears effect choices and goes
            // back to Rank order; without a reset, the last confirmed choices are shown again.
            if (reset)
            {
                SelectedOrderBy = OrderBy.Rank;
                SelectedRanks = new List<int>();
                for (int i = 0; i < RankCheckboxes.Count; i++)
                {
                    SelectedRanks.Add(i + 1);
                }
                SelectedEffects.Clear();
            }
            OrderByCheckboxes.ForEach(cb => {
                cb.CheckBox.isOn = cb.OrderByOption == SelectedOrderBy;
                Utility.SetActive(cb.SelectedImage, cb.OrderByOption == SelectedOrderBy);
            });
            // The rank a checkbox stands for is read by parsing its child Text label, so the label
            // must hold the rank number.
            RankCheckboxes.ForEach(cb => cb.isOn = SelectedRanks.Contains(cb.GetComponentInChildren<Text>().text.ConvertToInt32(0)));
            // Checkboxes are created only when the pool is shorter than the effect list. Example:
            // with a pool of 4 and 6 effects, 2 new ones are added; with a pool of 6 and 4
            // effects, the last 2 are hidden by the loop below.
            for (int i = 0; i < list.Count; i++)
            {
                DriverEffectCheckbox temp;
                if (i < mEffectCheckboxPool.Count)
                {
                    temp = mEffectCheckboxPool[i];
                }
                else
                {
                    temp = EffectCheckBoxCantainer.AddPrefab(EffectCheckboxPrefab).GetComponent<DriverEffectCheckbox>();
                    Utility.SetActive(temp.CheckBox, true);
                    mEffectCheckboxPool.Add(temp);
                }
                temp.SetEffect(list[i]);
                temp.SetCheckBox(SelectedEffects.Contains(list[i]));
                temp.Reposition(i);
            }
            for (int i = 0; i < mEffectCheckboxPool.Count; i++)
            {
                Utility.SetActive(mEffectCheckboxPool[i].CheckBox, i < list.Count);
            }
            ScrollPanel.content.anchoredPosition = Vector2.zero;
            mCallback = callback;
        }

        private void GetSelectedOrderByOption()
        {
            var option = OrderByCheckboxes.Find(i => i.CheckBox.isOn);
            // Falls back to Rank when no order checkbox is on.
            SelectedOrderBy = option != null ? option.OrderByOption : OrderBy.Rank;
        }

        private void GetSelectedRanks()
        {
            SelectedRanks = RankCheckboxes.FindAll(cb => cb.isOn).ConvertAll(cb => cb.GetComponentInChildren<Text>().text.ConvertToInt32(0));
        }

        private void GetSelectedEffects()
        {
            // Hidden pooled checkboxes can keep a stale checked state from an earlier opening, so
            // only active ones count.
            SelectedEffects = mEffectCheckboxPool.FindAll(cb => cb.CheckBox.isOn && cb.CheckBox.gameObject.activeSelf).ConvertAll(cb => cb.EffectId);
        }

        /// <summary>
        /// Collects the distinct effect ids of every driver definition the player owns at least one
        /// instance of, sorted so the checkbox layout is stable.
        /// </summary>
        private List<string> GetOwnedDriverEffect()
        {
            var list = new List<string>();
            var drivers = LobbyData.AllDrivers;
            foreach (var e in GameDataDownloader.DriverData.Values)
            {
                var item = e;
                if (drivers.Exists(d => d.Id == item.Id))
                {
                    AddEffect(list, item.Effect1Id);
                    AddEffect(list, item.Effect2Id);
                    AddEffect(list, item.Effect3Id);
                }
            }
            list.Sort();
            return list;
        }

        private void AddEffect(List<string> list, string id)
        {
            // Empty, "0" and already-listed ids are skipped, so each effect gets one checkbox.
            if (String.IsNullOrEmpty(id) || id == "0" || list.Contains(id)) return;
            list.Add(id);
        }

        /// <summary>
        /// Reads the checkboxes only while the panel is shown; otherwise the last stored selections
        /// are used. A driver passes the filter when its rank is selected and, if any effects are
        /// selected, at least one of its three effects is among them. An empty rank selection
        /// therefore yields an empty list, while an empty effect selection applies no effect
        /// filter.
        /// </summary>
        public List<Driver> GetData()
        {
            if (gameObject.activeInHierarchy)
            {
                GetSelectedOrderByOption();
                GetSelectedRanks();
                GetSelectedEffects();
            }
            var list = LobbyData.AllDrivers.FindAll(driver => SelectedRanks.Contains(driver.Element.Rank) &&
                (SelectedEffects.Count == 0 || (SelectedEffects.Contains(driver.Element.Effect1Id) || SelectedEffects.Contains(driver.Element.Effect2Id) || SelectedEffects.Contains(driver.Element.Effect3Id))));
            switch (SelectedOrderBy)
            {
                case OrderBy.GetTime: list.Sort(DriverSortMethod.OrderByGetTime); break;
                case OrderBy.Rank: list.Sort(DriverSortMethod.OrderByRank); break;
                case OrderBy.Level: list.Sort(DriverSortMethod.OrderByLevel); break;
                case OrderBy.Armor: list.Sort(DriverSortMethod.OrderByArmor); break;
                case OrderBy.Power: list.Sort(DriverSortMethod.OrderByPower); break;
            }

            var result = list;
            // The drivers returned by DriverFilterBtn's selected-driver function are moved to the
            // front after sorting.
            MonoSingleton<DriverFilterBtn>.Instance.AddSelectedToHead(result);
            return result;
        }

        public void SetDefaultFilter()
        {
            SelectedOrderBy = OrderBy.Rank;
            SelectedRanks = AllRanks;
            SelectedEffects = new List<string>();
        }

        public void EffectCheckBoxChanged(bool value)
        {
            // The all-effects sprite shows only when this change checked a box and every visible
            // checkbox is now on.
            Utility.SetActive(ToggleAllEffectSprite, value && mEffectCheckboxPool.TrueForAll(cb => cb.CheckBox.isOn || !cb.CheckBox.gameObject.activeInHierarchy));
        }

        #region IPopPanel
        public UIEnum.UI UID { get { return UIEnum.UI.DRIVER_FILTER; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            Action<List<Driver>> callback = null;
            bool reset = false;
            if (args != null)
            {
                if (args.Length > 0)
                {
                    // OpenPopUI expects args[0] to be the callback and args[1] the reset flag, the
                    // order Initial hands them to UIPanelManager.Open; an argument of the wrong
                    // type falls back to null or false.
                    try { callback = (Action<List<Driver>>)args[0]; }
                    catch { callback = null; }
                }
                if (args.Length > 1)
                {
                    try { reset = (bool)args[1]; }
                    catch { reset = false; }
                }
            }
            Open(callback, reset);
        }

        public void ClosePopUI()
        {
            // Selections are read before RootContainer is hidden; once hidden, GetData sees the
            // panel as inactive and would skip reading the checkboxes.
            GetSelectedOrderByOption();
            GetSelectedRanks();
            GetSelectedEffects();
            Utility.SetActive(RootContainer, false);
            if (mCallback != null) mCallback(GetData());
        }
        #endregion
    }
}
