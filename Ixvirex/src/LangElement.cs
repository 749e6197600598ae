using System.Collections.Generic;
using System;

/// <summary>
/// Web Language Element
/// </summary>
[Serializable]
public class LangElement : Element
{
    /// <summary>
    /// Null unless the deserialized data fills it in.
    /// </summary>
    public List<string> LangTags;

}
