namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// It mirrors Ixvirex.Tank.UI.Driver.Filter.OrderBy value for value, yet the two types are not
    /// assignable.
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
