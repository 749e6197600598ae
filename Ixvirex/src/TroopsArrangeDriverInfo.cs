using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel under the formation grid while a slot holding a tank is selected: the tank's name
/// and the driver assigned to it (figure, level and rank stars), or none.
/// </summary>
public class TroopsArrangeDriverInfo : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private Text m_TipText;
    [SerializeField]
    private uGUILoadDriverFigure m_DriverFigure;
    [SerializeField]
    private Text m_DriverLevel;
    [SerializeField]
    private Image[] m_Stars;

    public void ShowDriverInfoPanel(bool isShow)
    {
        m_Canvas.enabled = isShow;
    }

    public void SetTipText(string tankId)
    {
        m_TipText.text = Localization2.Localize(tankId);
    }

    /// <summary>
    /// Takes the driver's serial id; an empty or unknown serial shows no driver.
    /// </summary>
    public void SetDriverInformation(string driverSerialId)
    {
        TacticsDriverInfo driver = null;
        if (!string.IsNullOrEmpty(driverSerialId))
        {
            driver = Tactics.Instance.TacticsDataInfo.DriverList.Find(d => d.SerialId == driverSerialId);
        }

        m_DriverFigure.DriverImage.enabled = driver != null;
        // Level is stored zero-based, as on the driver cards.
        m_DriverLevel.text = driver != null ? "LV." + (driver.Level + 1) : string.Empty;
        for (int i = 0; i < m_Stars.Length; i++)
        {
            m_Stars[i].enabled = driver != null && i < driver.Rank;
        }

        if (driver != null)
        {
            m_DriverFigure.LoadFigure(driver.Id, uGUILoadDriverFigure.SIZE_150x190);
        }
    }
}
