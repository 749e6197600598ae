/*
 * One driver tile in the selection list. LoadDriverFigure fills it from a TacticsDriverInfo, and
 * TroopsSelectDriver drives SetSelect and SetEnable. A click on an enabled tile reports its
 * SerialId back to that selector, and the disable overlay's active state doubles as the click
 * gate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[NullCheckable]
public class TroopsDriverItem : MonoBehaviour, IPointerClickHandler
{
    public string SerialId { get; set; }
    public string DriverId { get; set; }

    [SerializeField]
    private Image m_SelectImage;
    [SerializeField]
    private Image m_DisableImage;
    [SerializeField]
    private Image m_EquipMarkImage;
    [SerializeField]
    private Text m_DuplicateText;
    [SerializeField]
    private Text Level;
    [SerializeField]
    private Image m_TerrainFit;
    [SerializeField]
    private Image m_FormationFit;
    [SerializeField]
    private Image[] Stars;
    [SerializeField]
    private uGUILoadDriverFigure m_FigureLoader;

    public void LoadDriverFigure(TacticsDriverInfo driver)
    {
        m_FigureLoader.LoadFigure(driver.Id, new Vector2(150, 190));
        DriverId = driver.Id;
        SerialId = driver.SerialId;
        // Level is stored zero-based, so a value of 0 shows as LV.1.
        Level.text = "LV." + (driver.Level + 1);
        // Each fit icon is enabled only when its fit name is present; this method never disables
        // the icons.
        if (!string.IsNullOrEmpty(driver.TerrainFit))
        {
            m_TerrainFit.enabled = true;
            m_TerrainFit.sprite = Tactics.Instance.GetTerrainSpriteByName(driver.TerrainFit);
        }
        if (!string.IsNullOrEmpty(driver.FormationFit))
        {
            m_FormationFit.enabled = true;
            m_FormationFit.sprite = Tactics.Instance.GetFormationSpriteByName(driver.FormationFit);
        }
        for(int i = 0; i < Stars.Length; i++)
        {
            // Stars light from the left: a Rank of 3 enables indices 0 to 2 and turns the rest
            // off.
            Stars[i].enabled = i < driver.Rank;
        }
    }

    public void SetSelect(bool enable)
    {
        m_SelectImage.enabled = enable;
    }

    public void SetEnable(bool enable, bool isSerialIdEqual)
    {
        m_DisableImage.gameObject.SetActive(!enable);

        if (!enable)
        {
            // When the tile is disabled, the equip mark shows if this exact serial is already
            // arranged; otherwise the duplicate text shows, meaning another driver with the same
            // Id is in use.
            m_EquipMarkImage.enabled = isSerialIdEqual;
            m_DuplicateText.enabled = !isSerialIdEqual;
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Disabled tiles ignore clicks without playing a sound.
        if (m_DisableImage.gameObject.activeSelf)
            return;

        TacticsUI.PlayClickSound();

        TroopsArrangeUI.Instance.TroopsSelectDriver.OnDriverClick(SerialId);
    }
}
