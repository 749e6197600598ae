/*
 * Lists three connection states: disconnected, connecting and connected.
 */
namespace Ixvirex.Networking
{
	public enum ConnectionState
	{
		Disconnected,
		Connecting,
		Connected,
	}
}
