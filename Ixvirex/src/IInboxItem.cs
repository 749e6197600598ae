/// <summary>
/// This has no namespace; a separate interface with the same name lives in Ixvirex.Tank.UI.V3.
/// </summary>
interface IInboxItem
{
    int Bid { get; }

    void SetClaimButton(bool enable);

    void SetReceiven(bool receive);

    void SetCheckTag(bool enable, bool playAnim);
}
