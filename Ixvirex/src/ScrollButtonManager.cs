/*
 * Matches the ScrollButton tiles in a coverflow container to a requested count by reusing existing
 * children, adding prefab copies as needed and hiding any extras. Every tile's click goes through
 * one handler, which also updates the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollButtonManager<T> : MonoBehaviour where T : ScrollButton
{
    public GameObject Prefab;
    public dfCoverflowMod CoverFlow;
    public List<T> Buttons;

    dfControl mControl;

    public bool IsVisible
    {
        set { mControl.IsVisible = value; }
        get { return mControl.IsVisible; }
    }

    Action<ScrollButton, bool> ClickEvent;

    protected virtual void Awake()
    {
        mControl = GetComponent<dfControl>();
        Buttons  = new List<T>();
    }

    public void SetButtons(Action<ScrollButton, int> fill,
                           Action<ScrollButton, bool> click, int count)
    {
        // Existing children are ordered left to right by x, so index i maps to the i-th position.
        // For example, with 3 children and count 5, the three are reused and two prefabs are
        // added; with count 1, the last two are hidden.
        Buttons = new List<T> (CoverFlow.container.GetComponentsInChildren<T>());
        Buttons.Sort(SortByPosition);

        ClickEvent = click;
        for (int i = 0; i < count; i++) {
            T obj;
            if (i < Buttons.Count) {
                obj = Buttons[i];
                obj.Panel.IsVisible = true;
            }
            else {
                obj = CoverFlow.container.AddPrefab(Prefab).GetComponent<T>();
                Buttons.Add(obj);
            }
            obj.OnClick        = ManagerClick;
            obj.FillFunction   = fill;
            obj.Index          = i;
            obj.Refresh();
        }

        for (int i = count; i < Buttons.Count; i++) {
            Buttons[i].Panel.IsVisible = false;
        }
    }

    int SortByPosition(ScrollButton lhs, ScrollButton rhs)
    {
        return lhs.Panel.Position.x.CompareTo(rhs.Panel.Position.x);
    }

    /// <summary>
    /// The caller's callback runs before the selection update, and then each button is told whether
    /// it is the selected one.
    /// </summary>
    void ManagerClick(ScrollButton selected, bool isUserClick)
    {
        if (ClickEvent != null) ClickEvent(selected, isUserClick);
        Buttons.ForEach(btn => btn.Selected(btn == selected));
    }
}
