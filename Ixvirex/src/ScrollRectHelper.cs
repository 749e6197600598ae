/*
 * Shows a data list in a ScrollRect by reusing a growing pool of prefab instances under its
 * content. The supplied update action is called with each entry, its item and its index.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectHelper<Tdata,Tmono> where Tmono : MonoBehaviour
{
    public List<Tdata> Data { get; private set; }
    public List<Tmono> ItemPool { get; private set; }

    private ScrollRect mScrollRect;
    private GameObject mPrefab;
    private Action<Tdata,Tmono,int> mUpdateAction;

    public ScrollRectHelper(ScrollRect scrollRect,GameObject prefab,Action<Tdata,Tmono,int> updateAction)
    {
        Data = new List<Tdata>();
        ItemPool = new List<Tmono>();
        mScrollRect = scrollRect;
        mPrefab = prefab;
        mUpdateAction = updateAction;
    }

    public void UpdateContent(List<Tdata> data)
    {
        // Keeps the caller's list rather than a copy. With five pooled items and three entries,
        // items 0–2 are updated and items 3–4 are deactivated. Seven entries would add two new
        // instances, and the pool never shrinks.
        Data = data;
        for (int i = 0; i < Data.Count; i++)
        {
            if (i >= ItemPool.Count)
            {
                ItemPool.Add(uGUITools.AddPrefab(mScrollRect.content, mPrefab).GetComponent<Tmono>());
            }
            ItemPool[i].gameObject.SetActive(true);
            mUpdateAction.Invoke(Data[i], ItemPool[i],i);
        }

        for (int i = Data.Count; i < ItemPool.Count; i++)
        {
            ItemPool[i].gameObject.SetActive(false);
        }
    }
}
