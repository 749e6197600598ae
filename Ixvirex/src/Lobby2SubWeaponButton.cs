/*
 * Drives one sub-weapon slot button: hidden on Awake; Start records the texture size, wires the
 * click and subscribes to the gun designate event, calling the handler once directly. A click
 * advances teaching step 104 and opens the selector through Lobby2.
 */
using UnityEngine;

public class Lobby2SubWeaponButton : MonoBehaviour
{
    [Tooltip("zero-based")]
    public int Index = -1;
    public dfButton Button;
    public dfSprite IconMore;
    public dfTextureSprite Texture;

    Vector3 mSize;

    void Awake()
    {
        Button.IsVisible = false;
    }

    void Start()
    {
        mSize = Texture.Size;

        Button.Click += Button_Click;

        Client.Instance.OnSetGun2Designate += Instance_OnSetGun2Designate; 
        Instance_OnSetGun2Designate(true, null, null);
    }

    void Button_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Ixvirex.Tank.UI.V3.TeachManager.StepEndGoNext(104);
        Lobby2.Instance.SubWeaponSelector_Click(control, mouseEvent);
    }

    void OnDestroy()
    {
        Client.Instance.OnSetGun2Designate -= Instance_OnSetGun2Designate;
    }

    void Instance_OnSetGun2Designate(bool success, string[] subIds, string errMsg)
    {
    }
}
