/// <summary>
/// 当处理返回键
/// </summary>
public interface IPopBackClickHandler
{
    /// <summary>
    /// 点击返回
    /// </summary>
    bool OnBackClick();
}
