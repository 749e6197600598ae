using UnityEngine;

/// <summary>
/// One nation in the DFGUI NationSelector: its flag, its name, and a highlight that marks the
/// chosen nation. Clicking highlights this button and clears its siblings, so one stays chosen;
/// the selector's confirm reads the highlighted button's flag. U_NationButton is the uGUI twin.
/// </summary>
public class NationButton : dfButton
{
    public dfSprite Flag;
    public dfLabel FlagText;
    public dfControl Highlight;

    public void Initial(NationInfo info)
    {
        Flag.SpriteName = info.Flag;
        FlagText.Text = info.Name;
        Highlight.Hide();
    }

    protected internal override void OnClick(dfMouseEventArgs args)
    {
        SoundMgr.ClickSound();
        foreach (NationButton other in transform.parent.GetComponentsInChildren<NationButton>())
        {
            other.Highlight.Hide();
        }
        Highlight.Show();
        base.OnClick(args);
    }
}
