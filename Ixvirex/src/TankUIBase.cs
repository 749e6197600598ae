using UnityEngine;

/// <summary>
/// Base of the DFGUI battle panels; TankUIMgr calls Initial once the player's tank exists.
/// </summary>
public class TankUIBase : MonoBehaviour
{
    public virtual void Initial()
    {
    }
}
