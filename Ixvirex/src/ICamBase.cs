/// <summary>
/// A camera mode of CameraMgr; only the current one is enabled.
/// </summary>
public interface ICamBase
{
    void SetEnable();
    void SetDisable();
}
