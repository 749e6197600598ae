/*
 * Provides a popup filter for drivers: the user picks one sort order, a set of ranks and a set of
 * effects, and closing the popup hands the matching drivers from LobbyData.AllDrivers to the
 * caller's callback. Initial creates the singleton prefab if needed, stretches it over its parent,
 * reopens it through Open and registers it with PopManager2 so back presses reach OnBackClick.
 * Open pushes the stored selections onto the checkboxes and shows one effect checkbox per effect
 * owned by the player's drivers, reusing pooled instances. On close, GetData reads the checkboxes
 * back into the Selected properties, filters and sorts, then passes the result to
 * DriverFilterBtn.AddSelectedToHead. The selections persist between openings unless reset is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver.Filter
{
    [NullCheckable]
    public class DriverFilter : MonoSingleton<DriverFilter>, IPopBackClickHandler
    {
        private const string PREFAB = "Prefab/Lobby/DriverFilter";

        #region Members

        public dfControl Container;
        public dfScrollPanel ScrollPanel;
        public List<DriverOrderByCheckbox> OrderByCheckboxes;
        public List<dfCheckbox> RankCheckboxes;
        public dfPanel EffectCheckBoxCantainer;
        public GameObject EffectCheckboxPrefab;
        public dfButton ToggleAllEffectBtn;
        public dfSprite ToggleAllEffectSprite;
        /// <summary>
        /// 用來存放、管理EffectCheckbox instance的池子。
        /// </summary>
        private List<DriverEffectCheckbox> mEffectCheckboxPool;
        private Func<List<global::Driver>> mGetReservedFunc;
        private Action<List<global::Driver>> mCallback;
        /// <summary>
        /// Shared default rank set. SetDefaultFilter points SelectedRanks at this same list, and
        /// later reads replace that reference rather than change the list.
        /// </summary>
        public static readonly List<int> AllRanks = new List<int>() { 1, 2, 3, 4, 5 };
        #endregion

        #region Properties

        public OrderBy SelectedOrderBy { get; set; }
        public List<int> SelectedRanks { get; set; }
        public List<string> SelectedEffects { get; set; }

        #endregion

        #region Interface Implementation

        public static Func<bool> Initial(dfControl parent, Func<List<global::Driver>> getReservedFunc, Action<List<global::Driver>> callback, bool reset = false)
        {
            // Instantiate Prefab
            if (MonoSingleton<DriverFilter>.Instance == null)
            {
                parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
            }

            // Container
            MonoSingleton<DriverFilter>.Instance.Container.Size = MonoSingleton<DriverFilter>.Instance.Container.Parent.Size;
            MonoSingleton<DriverFilter>.Instance.Container.RelativePosition = Vector3.zero;
            MonoSingleton<DriverFilter>.Instance.Container.IsVisible = true;
            MonoSingleton<DriverFilter>.Instance.Container.BringToFront();

            MonoSingleton<DriverFilter>.Instance.mGetReservedFunc = getReservedFunc;
            MonoSingleton<DriverFilter>.Instance.Open(callback, reset);

            // Registered on every opening, and Close removes it again.
            PopManager2.Register(MonoSingleton<DriverFilter>.Instance.Container, MonoSingleton<DriverFilter>.Instance);
            return MonoSingleton<DriverFilter>.Instance.Close;
        }

        #endregion

        #region MonoBehaviour Implementation

        protected override void Awake()
        {
            base.Awake();

            // Gives the Selected properties their defaults before any Open, because Open relies on
            // SelectedEffects being set.
            SetDefaultFilter();

            mEffectCheckboxPool = new List<DriverEffectCheckbox>();
            ToggleAllEffectSprite.IsVisible = false;
        }

        void Start()
        {
            ToggleAllEffectBtn.Click += ToggleAllEffectBtn_Click;
        }



        #endregion

        #region Methods

        private void ToggleAllEffectBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Flips the toggle-all mark and applies the new state to every pooled checkbox, hidden
            // ones included.
            bool check = !ToggleAllEffectSprite.IsVisible;
            ToggleAllEffectSprite.IsVisible = check;
            mEffectCheckboxPool.ForEach(cb => cb.SetCheckBox(check));
        }

        private void Open(Action<List<global::Driver>> callback, bool reset = false)
        {
            Container.IsVisible = true;

            List<string> ownEffects = GetOwnedDriverEffect();

            // A reset selects ranks 1 up to the number of rank checkboxes, sorts by Rank and
            // clears the effects. Without it, the previous selections are shown again.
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

            // orderby
            OrderByCheckboxes.Find(cb => cb.OrderByOption == SelectedOrderBy).CheckBox.IsChecked = true;

            // rank
            RankCheckboxes.ForEach(cb => cb.IsChecked = SelectedRanks.Contains(Utility.ConvertToInt32(cb.Label.Text, 0)));

            // The effect container is at least 120 tall and grows to the largest position returned
            // by Reposition.
            float maxY = 120;
            DriverEffectCheckbox tempObj;
            for (int i = 0; i < ownEffects.Count; i++)
            {
                // Pool entries are reused by index, and new checkboxes are created only when there
                // are more effects than pooled ones.
                if (i < mEffectCheckboxPool.Count)
                {
                    tempObj = mEffectCheckboxPool[i];
                }
                else
                {
                    tempObj = EffectCheckBoxCantainer.AddPrefab(EffectCheckboxPrefab).GetComponent<DriverEffectCheckbox>();
                    tempObj.CheckBox.IsVisible = true;
                    mEffectCheckboxPool.Add(tempObj);
                }
                tempObj.SetEffect(ownEffects[i]);
                tempObj.SetCheckBox(SelectedEffects.Contains(ownEffects[i]));

                float posY = tempObj.Reposition(i);
                maxY = Mathf.Max(maxY, posY);
            }
            // Hides pooled boxes beyond the current effect count. For example, 6 pooled boxes with
            // 4 effects hides the last 2.
            for (int i = 0; i < mEffectCheckboxPool.Count; i++)
            {
                mEffectCheckboxPool[i].CheckBox.IsVisible = i >= ownEffects.Count ? false : true;
            }
            EffectCheckBoxCantainer.Size = new Vector2(EffectCheckBoxCantainer.Size.x, maxY);

            // Scrolls back to the top on every opening.
            ScrollPanel.ScrollPosition = Vector2.zero;

            mCallback = callback;
        }

        private void GetSelectedOrderByOption()
        {
            DriverOrderByCheckbox driverOrderByCheckbox = OrderByCheckboxes.Find(i => i.CheckBox.IsChecked);
            SelectedOrderBy = driverOrderByCheckbox != null ? driverOrderByCheckbox.OrderByOption : OrderBy.Rank;
        }

        private void GetSelectedRanks()
        {
            // Rank values come from each checked checkbox's label text, and a label that does not
            // parse becomes 0.
            SelectedRanks = RankCheckboxes.FindAll(cb => cb.IsChecked).ConvertAll(cb => Utility.ConvertToInt32(cb.Label.Text, 0));
        }

        private void GetSelectedEffects()
        {
            // Only visible boxes count, so hidden pool entries with a leftover check add no
            // effects.
            SelectedEffects = mEffectCheckboxPool.FindAll(cb => cb.CheckBox.IsChecked && cb.CheckBox.IsVisible).ConvertAll(cb => cb.EffectId);
        }

        private List<string> GetOwnedDriverEffect()
        {
            List<string> effects = new List<string>();

            // An effect is listed if any driver data entry with an Id the player owns has it in
            // one of its three effect slots.
            foreach (var item in GameDataDownloader.DriverData.Values)
            {
                if (LobbyData.AllDrivers.Exists(d => d.Id == item.Id))
                {
                    AddEffect(effects, item.Effect1Id);
                    AddEffect(effects, item.Effect2Id);
                    AddEffect(effects, item.Effect3Id);
                }
            }

            effects.Sort();
            return effects;
        }

        private void AddEffect(List<string> list, string id)
        {
            // Skips empty ids, the id "0" and duplicates.
            if (!string.IsNullOrEmpty(id) && id != "0" && !list.Contains(id))
            {
                list.Add(id);
            }
        }

        public bool OnBackClick()
        {
            return Close();
        }

        /// <summary>
        /// Always returns true. If a callback is set, it receives the freshly filtered list after
        /// the popup is hidden.
        /// </summary>
        private bool Close()
        {
            Container.IsVisible = false;
            PopManager2.Remove(this);

            if (mCallback != null)
            {
                mCallback(GetData());
            }

            return true;
        }

        public List<global::Driver> GetData()
        {
            GetSelectedOrderByOption();
            GetSelectedRanks();
            GetSelectedEffects();

            // A driver passes when its Rank is selected and, if any effect is selected, at least
            // one of its three effects is among them. An empty effect selection filters nothing
            // out.
            List<global::Driver> result = LobbyData.AllDrivers.FindAll(driver => SelectedRanks.Contains(driver.Element.Rank)
                && (SelectedEffects.Count == 0 || (SelectedEffects.Contains(driver.Element.Effect1Id) || SelectedEffects.Contains(driver.Element.Effect2Id) || SelectedEffects.Contains(driver.Element.Effect3Id))));

            // The comparer follows SelectedOrderBy, and a value without a case keeps the filtered
            // order.
            switch (SelectedOrderBy)
            {
                case OrderBy.GetTime:
                    result.Sort(DriverSortMethod.OrderByGetTime);
                    break;
                case OrderBy.Rank:
                    result.Sort(DriverSortMethod.OrderByRank);
                    break;
                case OrderBy.Level:
                    result.Sort(DriverSortMethod.OrderByLevel);
                    break;
                case OrderBy.Armor:
                    result.Sort(DriverSortMethod.OrderByArmor);
                    break;
                case OrderBy.Power:
                    result.Sort(DriverSortMethod.OrderByPower);
                    break;
            }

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
            // The toggle-all mark is shown only when the change was a check and every visible
            // effect box is checked.
            ToggleAllEffectSprite.IsVisible = value && mEffectCheckboxPool.TrueForAll(cb => !cb.CheckBox.IsVisible || cb.CheckBox.IsChecked);
        }
        #endregion
    }
}
