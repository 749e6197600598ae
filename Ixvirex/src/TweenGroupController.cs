/*
 * Plays the serialized tween group once; further Play calls do nothing until Reset clears the
 * played flag.
 */
using UnityEngine;
using DaikonForge.Tween.Components;


public class TweenGroupController: MonoBehaviour
{
    [SerializeField]
    private TweenComponentGroup m_TweenGroup;

    /// <summary>
    /// 動畫播放過
    /// </summary>
    private bool HaveTween = false;

    public void Play()
    {
        // Already played since the last Reset, so the group is not played again.
        if (HaveTween)
        {            
           return;
        }
       
        m_TweenGroup.Play();
        HaveTween = true;        
    }

    public void Reset()
    {
        HaveTween = false;
    }
}
