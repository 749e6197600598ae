/*
 * Fills the card's texts and icon from a TacticsTankInfo and shows or hides the card by enabling
 * its Canvas. isOpen is set by the same two calls.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stats card of one tank on the troops arrangement screen, shown over it until closed.
/// </summary>
public class TankDetailInfo : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private Text m_NameText;
    [SerializeField]
    private uGUILoadTankIcon m_TankIcon;
    [SerializeField]
    private Text m_HpText;
    [SerializeField]
    private Text m_AtkText;
    [SerializeField]
    private Text m_DefText;
    [SerializeField]
    private Text m_SpdText;

    public bool isOpen { get; private set; }

    public void OpenDetail(TacticsTankInfo tankInfo)
    {
        isOpen = true;
        m_Canvas.enabled = true;
        m_NameText.text = Localization2.Localize(tankInfo.TankId);
        // The tank figure is requested at 300 by 200.
        m_TankIcon.LoadFigure(tankInfo.TankId, new Vector2(300, 200));
        m_HpText.text = tankInfo.Hp.ToString();
        m_AtkText.text = tankInfo.Atk.ToString();
        m_DefText.text = tankInfo.Def.ToString();
        m_SpdText.text = tankInfo.Spd.ToString();
    }

    public void CloseDetail()
    {
        // Closing plays the cancel sound; opening plays no sound.
        TacticsUI.PlayCancelSound();
        m_Canvas.enabled = false;
        isOpen = false;
    }
}
