/*
 * Finds the distinct SceneItem components that own colliders inside a sphere and returns them
 * sorted by distance from the centre.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AITools
{
    /// <summary>
    /// Scene items whose colliders lie within radius of the centre, nearest first.
    /// </summary>
    public static List<SceneItem> SeachAroundSceneItem(Transform center, float radius, LayerMask mask)
    {
        List<SceneItem> items = new List<SceneItem>();
        foreach (Collider c in Physics.OverlapSphere(center.position, radius, mask))
        {
            // One item can own several colliders, so the item is looked up in the parents and
            // added only once.
            SceneItem item = c.GetComponentInParent<SceneItem>();
            if (item != null && !items.Contains(item))
            {
                items.Add(item);
            }
        }
        // Distance is measured to each item's transform position, not its collider, so an item at
        // 3 units sorts before one at 5.
        items.Sort((a, b) => Vector3.Distance(center.position, a.transform.position).CompareTo(Vector3.Distance(center.position, b.transform.position)));
        return items;
    }
}
