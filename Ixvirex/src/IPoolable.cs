/// <summary>
/// Declares one parameterless Release method for the types that implement it.
/// </summary>
public interface IPoolable
{
    void Release();
}
