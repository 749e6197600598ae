/*
 * Overloads that reparent a child and reset its local position and rotation. Every overload ends
 * in the Transform, Transform version, which is the only one that can also reset scale.
 */
using UnityEngine;

public static class EffectTools  
{
    public static void AddChild(GameObject parent, GameObject child)
    {
        AddChild(parent.transform, child.transform);
    }

    public static void AddChild(Transform parent, GameObject child)
    {
        AddChild(parent, child.transform);
    }

    public static void AddChild(GameObject parent, Transform child)
    {
        AddChild(parent.transform, child);
    }

    public static void AddChild(Transform parent, Transform child, bool scaleOne = false)
    {        
        // Assigning parent keeps the child's world pose, so the local values are overwritten
        // afterwards to snap it to the parent's origin. Scale keeps its world-preserving value
        // unless scaleOne is true.
        child.parent = parent;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;     
        if (scaleOne)
        {
            child.localScale = Vector3.one;
        }        
    }
}
