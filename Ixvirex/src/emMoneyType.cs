/// <summary>
/// Money kinds starting at Gold = 1, so TankCoin is 2 and Ticket is 3.
/// </summary>
public enum emMoneyType{ Gold = 1, TankCoin, Ticket }
