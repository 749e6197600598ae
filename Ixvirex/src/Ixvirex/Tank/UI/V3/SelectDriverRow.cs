/*
 * Empty MonoBehaviour with no fields or behavior of its own.
 */
namespace Ixvirex.Tank.UI.V3
{
    public class SelectDriverRow : UnityEngine.MonoBehaviour
    {

    }
}
