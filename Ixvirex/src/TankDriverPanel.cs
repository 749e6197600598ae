using UnityEngine;

/// <summary>
/// A tank icon with its driver's portrait, as the tactics screens list a player's lineup. An
/// empty or "0" driver id (a tank without driver) hides the portrait.
/// </summary>
public class TankDriverPanel : MonoBehaviour
{
    [SerializeField]
    private uGUILoadTankIcon m_TankIcon;
    [SerializeField]
    private uGUILoadDriverFigure m_DriverFigure;

    public void Load(string tankId, string driverId)
    {
        gameObject.SetActive(true);
        m_TankIcon.LoadFigure(tankId, new Vector2(150, 100));

        bool hasDriver = !string.IsNullOrEmpty(driverId) && driverId != "0";
        m_DriverFigure.DriverImage.enabled = hasDriver;
        if (hasDriver)
        {
            m_DriverFigure.LoadFigure(driverId, uGUILoadDriverFigure.SIZE_60x70);
        }
    }
}
