namespace Ixvirex.Tank.UI.Driver.Filter
{
    /// <summary>
    /// It has the same names and values as Ixvirex.Tank.UI.V3.OrderBy but is a separate type;
    /// convert through int.
    /// </summary>
    public enum OrderBy
    {
        GetTime = 0,
        Rank = 1,
        Level = 2,
        Armor = 3,
        Power = 4,
    }
}
