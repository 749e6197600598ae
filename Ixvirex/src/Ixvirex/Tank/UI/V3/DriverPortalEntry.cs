/*
 * Driver screen entry points, numbered implicitly from List = 0 to Gallery = 4.
 */
namespace Ixvirex.Tank.UI.V3
{
    public enum DriverPortalEntry
    {
        List,
        Upgrade,
        Combine,
        Dismiss,
        Gallery,
    }
}
