/*
 * Base for any component a scroll row fills from one list entry through SetObject.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public abstract class RowObject : MonoBehaviour
    {
        public abstract void SetObject(object obj);
    }
}
