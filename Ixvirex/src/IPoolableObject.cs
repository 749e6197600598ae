/// <summary>
/// Contract for objects that can return themselves to an object pool.
/// </summary>
public interface IPoolableObject
{
    void PutToPool();
}
