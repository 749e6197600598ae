/*
 * Shows the KO panel and fires its animator trigger; AnimationComplete hides it and runs
 * OnComplete once, then clears it so a later completion does not repeat it.
 */
using UnityEngine;

public class U_BattleKOShow : UGUIContainer
{
    public System.Action OnComplete;
    public Animator Animat;

    public void PlayKOAnimation()
    {
        this.Show();
        this.Animat.SetTrigger("start Trigger");
    }

    public void AnimationComplete()
    {
        this.Hide();
        if (this.OnComplete != null)
        {
            this.OnComplete();
            this.OnComplete = null;
        }
    }
}
