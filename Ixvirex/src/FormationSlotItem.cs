using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One position of the formation grid: the tank placed there and its driver's figure. Positions
/// outside the current formation show the disabled image; a click selects the slot.
/// </summary>
public class FormationSlotItem : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image m_SelectImage;
    [SerializeField]
    private Image m_DisableImage;
    [SerializeField]
    private uGUILoadTankIcon m_TankIcon;
    [SerializeField]
    private uGUILoadDriverFigure m_DriverFigure;

    public int Id { get; set; }
    public string TankId { get; set; }
    public bool FormationEnable { get; private set; }

    public void SetFormationEnable(bool enable)
    {
        FormationEnable = enable;
        m_DisableImage.enabled = !enable;
    }

    /// <summary>
    /// An empty id clears the slot's tank.
    /// </summary>
    public void SetTank(string tankId)
    {
        TankId = tankId;
        m_TankIcon.SelfImage.enabled = !string.IsNullOrEmpty(tankId);
        if (!string.IsNullOrEmpty(tankId))
        {
            m_TankIcon.LoadFigure(tankId, new Vector2(150, 100));
        }
    }

    /// <summary>
    /// Takes the driver's serial id; an empty or unknown serial hides the figure.
    /// </summary>
    public void SetDriver(string driverSerialId)
    {
        TacticsDriverInfo driver = null;
        if (!string.IsNullOrEmpty(driverSerialId))
        {
            driver = Tactics.Instance.TacticsDataInfo.DriverList.Find(d => d.SerialId == driverSerialId);
        }

        m_DriverFigure.DriverImage.enabled = driver != null;
        if (driver != null)
        {
            m_DriverFigure.LoadFigure(driver.Id, uGUILoadDriverFigure.SIZE_60x70);
        }
    }

    public void SetSelect(bool enable)
    {
        m_SelectImage.enabled = enable;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        TroopsArrangeUI.Instance.OnFormationSlotClick(Id, TankId);
    }
}
