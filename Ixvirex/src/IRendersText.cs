/// <summary>
/// Declares one UpdateFontInfo method for the types that render text.
/// </summary>
public interface IRendersText
{
    void UpdateFontInfo();
}
