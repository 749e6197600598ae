/*
 * Plays a looping sound while this buff is active on the tank that equals MainGame.RefTank, and
 * stops it when the component is disabled.
 */
using UnityEngine;

public class StickyBuff : Buff 
{
    AudioSource audioSource;
    public override void ActiveBuff() 
    {
        base.ActiveBuff();
        if(TankBehaviour == MainGame.RefTank)
        {
            // The clip is loaded and the AudioSource added once, then reused. If the clip is
            // missing, nothing plays, and loading is tried again on the next activation.
            if(audioSource == null)
            {
                AudioClip clip = Resources.Load("Sound/Effect/marked") as AudioClip;
                if (clip != null)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                    audioSource.loop = true;
                    audioSource.clip = clip;
                }
            }

            if (audioSource != null)
            {
                 audioSource.Play();
            }
        }
    }
    public override void OnDisable() 
    {
        base.OnDisable();

        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
