/// <summary>
/// 当成为焦点
/// </summary>
public interface IPopBecameTop
{
    /// <summary>
    /// 成为焦点
    /// </summary>
    void OnBecameTop();
}
