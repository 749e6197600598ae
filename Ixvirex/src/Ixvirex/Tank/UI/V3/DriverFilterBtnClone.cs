/*
 * A copy of the lobby filter button for another part of the UI. Its click forwards to
 * DriverFilterBtn's button, and its count and sort texts mirror DriverFilterBtn through that
 * class's change events. Start copies the current texts once, since the events fire only on later
 * changes. OnDestroy removes the handlers from the singleton.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DriverFilterBtnClone : MonoBehaviour
    {
        public Button FilterBtn;
        public Text DisplayCount;
        public Text OrderByOption;

        private void Start()
        {
            FilterBtn.onClick.AddListener(FilterBtn_Clicked);
            var filterBtn = MonoSingleton<DriverFilterBtn>.Instance;
            if (filterBtn != null)
            {
                filterBtn.OnDisplayCountChanged += filterBtn_OnDisplayCountChanged;
                filterBtn.OnOrderByOptionChanged += filterBtn_OnOrderByOptionChanged;
                filterBtn_OnDisplayCountChanged(filterBtn.DisplayCount.text);
                filterBtn_OnOrderByOptionChanged(filterBtn.OrderByOption.text);
            }
        }

        private void FilterBtn_Clicked()
        {
            if (MonoSingleton<DriverFilterBtn>.Instance != null)
            {
                // Invoking the original button's onClick runs its full click handler, including
                // the old-garage redirect.
                MonoSingleton<DriverFilterBtn>.Instance.FilterBtn.onClick.Invoke();
            }
        }

        private void filterBtn_OnDisplayCountChanged(string s)
        {
            if (DisplayCount != null) DisplayCount.text = s;
        }

        private void filterBtn_OnOrderByOptionChanged(string s)
        {
            if (OrderByOption != null) OrderByOption.text = s;
        }

        private void OnDestroy()
        {
            var filterBtn = MonoSingleton<DriverFilterBtn>.Instance;
            if (filterBtn != null)
            {
                filterBtn.OnDisplayCountChanged -= filterBtn_OnDisplayCountChanged;
                filterBtn.OnOrderByOptionChanged -= filterBtn_OnOrderByOptionChanged;
            }
        }
    }
}
