/*
 * Community UI tab page that reports its tab type and opens or closes.
 */
namespace Ixvirex.Tank.UI.V3
{
    public interface ICommunityPage
    {
        CommunityUI.TabType PageType { get; }
        void Open();
        void Close();
    }
}
