/*
 * Configures one tank-slot checkbox on the respawn screen: RespawnUI.GenerateDesignateTanks calls
 * Set to enable or grey out the slot and label it, and a checked-state change forwards the slot
 * index to RespawnUI.SelectTank.
 */
using UnityEngine;

public class RespawnUITankCheckBox : MonoBehaviour
{
    public dfCheckbox CheckBox;
    public Collider Collider;
    public dfSprite Background;
    public GameObject CheckMark;
    public dfLabel Label;

    int mIndex;

    private void Start()
    {
        CheckBox.CheckChanged += OnActivateDelegate;
    }

    public void Set(int index, bool active)
    {
        mIndex = index;
        Collider.enabled = active;

        Background.SpriteName = active ? "Respawn_SelectBTN" : "Respawn_SelectBTN_disable";
        CheckMark.gameObject.SetActive(active);
        if (active)
        {
            // Only slots 0 to 2 have labels; an active slot with a higher index keeps its previous
            // text.
            if (index == 0) Label.Text = Localization2.instance.Get("dlg02785");
            else if (index == 1) Label.Text = Localization2.instance.Get("dlg02786");
            else if (index == 2) Label.Text = Localization2.instance.Get("dlg02787");
        }
        else
        {
            Label.Text = Localization2.instance.Get("dlg02788");
        }
        Label.Color = active ? Color.white : new Color(0x7c / 255.0f, 0x7c / 255.0f, 0x7c / 255.0f);
    }

    private void OnActivateDelegate(dfControl control, bool value)
    {
        // Ignores changes while this component is disabled.
        if (enabled)
        {
            RespawnUI.Instance.SelectTank(mIndex);
        }
    }
}
