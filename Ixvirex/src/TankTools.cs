/*
 * Static helpers that search a GameObject's descendants by name, and that reparent one object
 * while optionally copying or resetting its local position, rotation and scale.
 */
using UnityEngine;

public class TankTools
{
    /// <summary>
    /// Searches depth-first: each child is tested, then its whole subtree, before the next sibling.
    /// So a deep match under an early child wins over a later direct child. The root go itself is
    /// never tested.
    /// </summary>
    public static GameObject FindGameObjectS(GameObject go, string name)
    {
        foreach (Transform trans in go.transform)
        {
            if (trans.name == name)
            {
                return trans.gameObject;
            }

            GameObject tmpGO = FindGameObjectS(trans.gameObject, name);
            if (tmpGO != null)
                return tmpGO;
        }
        return null;
    }

    /// <summary>
    /// 模糊搜索
    /// </summary>
    public static GameObject FindGameObject(GameObject go, string name)
    {
        foreach (Transform trans in go.transform)
        {
            // Case-sensitive substring match, so an empty name matches the first child.
            if (trans.name.Contains(name))
            {
                return trans.gameObject;
            }

            GameObject tmpGO = FindGameObject(trans.gameObject, name);
            if (tmpGO != null)
                return tmpGO;
        }
        return null;
    }

    public static void SetSameParent(GameObject refGO, GameObject tarGO, bool samePos, bool sameRotate, bool sameScale)
    {
        // Setting transform.parent keeps the world pose. Copying the local values afterwards gives
        // tarGO the same pose as refGO for each chosen component.
        tarGO.transform.parent = refGO.transform.parent;
        if (samePos)
        {
            tarGO.transform.localPosition = refGO.transform.localPosition;
        }
        if (sameRotate)
        {
            tarGO.transform.localRotation = refGO.transform.localRotation;
        }
        if (sameScale)
        {
            tarGO.transform.localScale = refGO.transform.localScale;
        }
    }

    public static void SetParent(GameObject newParent, GameObject child, bool resetPos, bool resetRate, bool resetScale)
    {
        child.transform.parent = newParent.transform;
        // Reset values are relative to the new parent, so resetPos puts the child exactly at the
        // parent's origin.
        if (resetPos)
        {
            child.transform.localPosition = Vector3.zero;
        }
        if (resetRate)
        {
            child.transform.localRotation = Quaternion.identity;
        }
        if (resetScale)
        {
            child.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    
}
