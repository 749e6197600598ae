/*
 * Creates or reuses one default tank under a given root and returns its TankParts component; the
 * prefabs come from Resources once, on the class's first use.
 */
using UnityEngine;


public static class TankLoader
{
    private const string DEFAULT_TANK_NAME = "__DEFAULT__";

    private static readonly Object DEFAULT_TANK_PREFAB = Resources.Load("Tank/TankTII/TankTII");

    private static readonly Object TANK_PLUGIN_PREFAB = Resources.Load("Prefab/TankPlugin");

    private static readonly Vector3 TANK_SCALE = new Vector3(10, 10, 10);

    public static void LoadDefault(Transform root, out TankParts parts)
    {
        // Looking the tank up by its fixed name makes repeated calls reuse one instance instead of
        // creating another.
        Transform trans = root.FindChild(DEFAULT_TANK_NAME);

        if (trans == null)
        {
            GameObject go = Object.Instantiate(DEFAULT_TANK_PREFAB) as GameObject;
            go.name = DEFAULT_TANK_NAME;
            trans = go.transform;

            trans.parent = root;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            // The scale is local, so the tank stays ten times larger than root on each axis.
            trans.localScale = TANK_SCALE;
        }

        parts = trans.GetComponent<TankParts>();
    }

	public static void Load(Transform root, TankInfo3 tank_info)
    {

	}

    public class TankLoadOperation : YieldInstruction
    {
    }
}
