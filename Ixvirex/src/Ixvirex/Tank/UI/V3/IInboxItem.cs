/*
 * Inbox row contract: an integer id, plus toggles for the claim button, the received state and the
 * check tag, the last with an optional animation.
 */
namespace Ixvirex.Tank.UI.V3
{
    interface IInboxItem
    {
        int Bid { get; }

        void SetClaimButton(bool enable);

        void SetReceiven(bool receive);

        void SetCheckTag(bool enable, bool playAnim);
    }
}
