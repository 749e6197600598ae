/*
 * Decoration kinds valued 5 to 7, so casting 0 gives an unnamed value.
 */
namespace Ixvirex.Tank.UI.V3
{
    public enum DecorationType { Paint = 5, Decals = 6, Skin = 7, }
}
