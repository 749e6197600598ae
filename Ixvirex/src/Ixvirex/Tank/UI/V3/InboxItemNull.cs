/*
 * A no-op IInboxItem with Bid -1 that InboxUI holds when no real tile is pending.
 */
namespace Ixvirex.Tank.UI.V3
{
    public class InboxItemNull : IInboxItem
    {
        public int Bid { get { return -1; } }

        public void SetClaimButton(bool enable) { }
        public void SetReceiven(bool receive) { }
        public void SetCheckTag(bool enable, bool playAnim) { }

    }
}
