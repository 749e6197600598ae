/*
 * Serializable pair of growth type and label with a float value. Note that the constructor takes
 * type before text.
 */
using System;

[Serializable]
public class GrowGunItem
{
	public string typeText;
    public string growType;
    public float growValue;

    public GrowGunItem(string type, string text, float value)
    {
        typeText = text;
        growType = type;
        growValue = value;
    }
}
