/// <summary>
/// Abstract base that gives every configuration record its string Id, which the extension helpers
/// read.
/// </summary>
public abstract class Element
{
    public string Id;
}
