/*
 * Pool of scroll buttons. SetButtons reuses existing buttons, creates new ones from
 * ScrollButtonPrefab under the scroll content when count exceeds the pool, and deactivates the
 * surplus without destroying it. Each button's click goes through ManagerClick, which calls the
 * caller's click callback and then marks only the clicked button as selected.
 */
using Ixvirex.Tank.UI.V3;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class ScrollItemManager<T> : MonoBehaviour where T : StoreItemScrollButton
    {

        public GameObject ScrollButtonPrefab;
        public ScrollRectToCenter ScrollRect;
        public List<T> Buttons;

        private CanvasGroup mRootCanvasGroup;

        public bool IsVisible
        {
            // Counts as visible only when alpha is exactly 1. The setter keeps alpha, raycast
            // blocking and interactability in step, and it needs a CanvasGroup on the same object,
            // which Awake fetches.
            get { return mRootCanvasGroup.alpha == 1f; }
            set
            {
                mRootCanvasGroup.blocksRaycasts = value;
                mRootCanvasGroup.interactable = value;
                mRootCanvasGroup.alpha = value ? 1f : 0f;
            }
        }

        private Action<StoreItemScrollButton, bool> ClickEvent;

        protected virtual void Awake()
        {
            mRootCanvasGroup = GetComponent<CanvasGroup>();
            Buttons = new List<T>();
        }

        /// <summary>
        /// fill gets a button and its index and must populate it. For count 5 with 3 pooled
        /// buttons, buttons 0 to 2 are reused, buttons 3 and 4 are created, and all five are
        /// refreshed; a count of 0 hides them all.
        /// </summary>
        public void SetButtons(Action<StoreItemScrollButton, int> fill, Action<StoreItemScrollButton, bool> click, int count)
        {
            ClickEvent = click;

            for (int i = 0; i < count; ++i)
            {
                T tmpBtn;
                if (i < Buttons.Count)
                {
                    tmpBtn = Buttons[i];
                    Utility.SetActive(tmpBtn, true);
                }
                else
                {
                    GameObject obj = uGUITools.AddPrefab(ScrollRect.content, ScrollButtonPrefab);
                    obj.SetActive(true);
                    tmpBtn = obj.GetComponent<T>();
                    Buttons.Add(tmpBtn);
                }
                // Handlers and index are reassigned on every call, so reused buttons take the new
                // fill and position.
                tmpBtn.OnClick = ManagerClick;
                tmpBtn.FillFunction = fill;
                tmpBtn.Index = i;

                tmpBtn.Refresh();
            }
            for (int i = count; i < Buttons.Count; ++i)
            {
                Utility.SetActive(Buttons[i], false);
            }
        }

        private void ManagerClick(StoreItemScrollButton selected, bool isUserClick)
        {
            if (ClickEvent != null)
            {
                ClickEvent(selected, isUserClick);
            }
            // Runs after the callback, so the callback still sees the previous highlight.
            // Unselected buttons revert to the sprite for their own Status, and this includes
            // inactive pooled buttons.
            Buttons.ForEach(btn => btn.Selected(btn == selected));
        }
    }
}
