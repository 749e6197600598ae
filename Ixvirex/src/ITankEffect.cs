/// <summary>
/// Declares an enable toggle and a double-valued interval setter for tank effects.
/// </summary>
public interface ITankEffect
{
    void SetEnabled(bool _enabled);

    void SetInterval(double _interval);
}
