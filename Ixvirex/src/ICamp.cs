/// <summary>
/// A capturable camp, as seen by score and alert code.
/// </summary>
public interface ICamp
{
    int TeamID { get; }
}
