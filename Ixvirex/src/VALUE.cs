/// <summary>
/// Shared numeric constants of the battle code.
/// </summary>
public static class VALUE
{
    /// <summary>
    /// Turns a diameter (a sense or explode range) into a radius.
    /// </summary>
    public const float HALF = 0.5f;
}
