/// <summary>
/// Battle UI class proto
/// U may use it to add more proto , thank u .
/// </summary>
public interface I_BattleUIBase 
{
    /// <summary>
    /// This takes no arguments, so implementers set up from their own state.
    /// </summary>
    void Initial();
}
