namespace UnityEngine.UI
{
    /// <summary>
    /// A tab of a UGUITab: a toggle that, turned on, turns the strip's other tabs off. A tab that
    /// is on stays on when clicked again.
    /// </summary>
    public class UGUITabButton : Toggle
    {
        public int PageNum;

        public UGUITab UTab { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>Joins the strip (tabs made at run time call this; listed tabs join on the strip's Awake).</summary>
        public void SetTabGroup(UGUITab tab)
        {
            UTab = tab;
            tab.Add(this);
        }

        public override void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (!isOn)
                base.OnPointerClick(eventData);
        }

        private void OnValueChanged(bool on)
        {
            if (on && UTab != null)
                UTab.Select(this);
        }
    }
}
