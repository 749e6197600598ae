/*
 * Inspector component on an effect prefab that holds the animator, loop type, lifetime and tank
 * part, which EffectMgr copies when it attaches the effect.
 */
using UnityEngine;

public class EffectSetting : MonoBehaviour 
{
    #region Variable

    public enum emType
    {
        Once,
        Looping,
    }

    public Animator Ani;
    public emType LoopType;
    public float LifeTime = -1;
    public Tank.Part TankPart = Tank.Part.TotalPartsCount;

    #endregion Variable
}
