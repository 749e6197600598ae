using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A strip of tab buttons of which one is on. A button's PageNum is its place in Tabs; the
    /// button turned on is reported through OnTabChanged. When draggable, a sideways swipe over
    /// the strip's area turns to the next or previous page.
    /// </summary>
    public class UGUITab : MonoBehaviour, IEndDragHandler
    {
        /// <summary>Shortest swipe, in pixels, that turns the page.</summary>
        private const float SWIPE_DISTANCE = 100f;

        public List<UGUITabButton> Tabs = new List<UGUITabButton>();
        public bool draggable = true;

        public event Action<UGUITabButton> OnTabChanged;

        public int NowOpenPage { get; private set; }

        private void Awake()
        {
            foreach (UGUITabButton button in Tabs.ToArray())
            {
                if (button != null)
                    button.SetTabGroup(this);
            }
        }

        /// <summary>Adds the button at the end of the strip (a button already in it keeps its place).</summary>
        public void Add(UGUITabButton button)
        {
            if (!Tabs.Contains(button))
                Tabs.Add(button);
            button.PageNum = Tabs.IndexOf(button);
        }

        /// <summary>Turns the page's button on; force reports the page even when it is already open.</summary>
        public void Open(int page, bool force = false)
        {
            if (page < 0 || page >= Tabs.Count)
                return;
            UGUITabButton button = Tabs[page];
            if (button.isOn)
            {
                if (force)
                    Select(button);
                return;
            }
            button.isOn = true;
        }

        /// <summary>Called by a button turned on: the others go off and the page is reported.</summary>
        public void Select(UGUITabButton button)
        {
            NowOpenPage = button.PageNum;
            foreach (UGUITabButton other in Tabs)
            {
                if (other != button && other.isOn)
                    other.isOn = false;
            }
            if (OnTabChanged != null)
                OnTabChanged(button);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!draggable)
                return;
            float swipe = eventData.position.x - eventData.pressPosition.x;
            if (Mathf.Abs(swipe) >= SWIPE_DISTANCE)
                Open(NowOpenPage + (swipe < 0 ? 1 : -1));
        }
    }
}
