/*
 * Draws the page-indicator dots under the product scroll. Refresh(count) reuses or adds one dot
 * sprite per product, lays the dots out with the UIGrid, and takes a name-ordered snapshot of the
 * products in m_Grid. Update then calls SetPage every frame, and SetPage highlights the dot whose
 * index matches the product nearest the world origin.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;

public class ShopProductPageMgr : MonoBehaviour 
{
    public UIAtlas m_SpriteAtlas = null;
    public UIGrid m_Grid = null;

    List<UISprite> mDotList;
    /// <summary>
    /// Starts as an empty list, so SetPage highlights nothing until the first Refresh.
    /// </summary>
    IEnumerable<Transform> mProductList = new List<Transform>();

	void Awake ()
    {
        // Removes the existing children so that the only children left are the dots this class
        // creates.
        CommonTools.ClearChild(transform);
        mDotList = new List<UISprite>();
	}

    void Update()
    {
        SetPage();
    }

    public void Refresh(int count)
    {
        // Hide every dot first so that leftovers stay hidden: with 8 dots and count 5, dots 5 to 7
        // remain disabled.
        foreach (UISprite sprite in mDotList)
            sprite.enabled = false;

        for (int i=0; i<count; ++i)
        {
            UISprite dot;
            if (i < mDotList.Count)
            {
                dot = mDotList[i];
                dot.enabled = true;
            }
            else
            {
                dot = NGUITools.AddWidget<UISprite>(gameObject);
                dot.atlas = m_SpriteAtlas;
                dot.name = "page" + i;
                mDotList.Add(dot);
            }

            dot.spriteName = "shop_pageNav";
            dot.MakePixelPerfect();
        }

        UIGrid grid = GetComponent<UIGrid>();
        grid.sorted = true;
        grid.Reposition();

        vReList();
        SetPage();
    }

    void vReList()
    {
        var list = new List<Transform>();
        foreach (Transform child in m_Grid.transform.transform)
        {
            list.Add(child);
        }
        // OrderBy is lazy, so each SetPage re-sorts the same captured list by name, which is the
        // name order the grid lays out when sorted is set.
        mProductList = list.OrderBy(product => product.name);
    }

    public void SetPage()
    {
        float minDisSqr = float.MaxValue;
        int minIdx = 0;
        int productIdx = 0;

        foreach (Transform product in mProductList)
        {
            // The squared distance avoids a square root. The product nearest the origin counts as
            // the current page, and on a tie the earlier index wins because the test is strict.
            float sqr = Vector3.SqrMagnitude(product.position);
            if (sqr < minDisSqr)
            {
                minDisSqr = sqr;
                minIdx = productIdx;
            }
            ++productIdx;
        }

        for (int i= 0; i<mDotList.Count; ++i)
        {
            mDotList[i].spriteName = "shop_pageNav";
            // Only the dot at minIdx gets the opaque highlight color; every other dot is white at
            // half alpha.
            mDotList[i].color = (minIdx == i) ? new Color(0f, 0.89411765f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
        }
    }
}
