/*
 * Serializable data record of four float settings: Duration, Recoil, Smooth and MaxTime.
 */
using System;

[Serializable]
public class FireRecoilSetElement : Element
{
    public float Duration;
    public float Recoil;
    public float Smooth;
    public float MaxTime;

    public FireRecoilSetElement()
    {
    }
}
