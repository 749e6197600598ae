/*
 * Takes each SpeedTester reading from the network manager's current ping time.
 */
using Ixvirex.Networking;

public class SocketPingTester : SpeedTester {
    public override float Value {
        get { return NetworkManager.Instance.PingTime; }
    }
}
