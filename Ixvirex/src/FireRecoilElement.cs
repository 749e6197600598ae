/*
 * Serializable data record carrying a single string Set besides the inherited Id.
 */
using System;

[Serializable]
public class FireRecoilElement : Element
{
    public string Set;

    public FireRecoilElement()
    {
    }
}
