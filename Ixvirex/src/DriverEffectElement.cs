/*
 * Serializable data record pairing four total counts (S1, S2, S3 and W) with a buff id string
 * each.
 */
using System;

[Serializable]
public class DriverEffectElement : Element
{
    public int S1Total;
    public string S1BuffId;
    public int S2Total;
    public string S2BuffId;
    public int S3Total;
    public string S3BuffId;
    public int WTotal;
    public string WBuffId;

    public DriverEffectElement()
    {
    }
}
