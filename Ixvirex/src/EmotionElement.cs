/*
 * Serializable data record carrying a single integer type besides the inherited Id.
 */
using System;

[Serializable]
public class EmotionElement : Element
{
    public int type;

    public EmotionElement()
    {
    }
}
