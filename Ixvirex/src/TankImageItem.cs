using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One tank of the troops arrangement scroll. A tap places the tank in the selected slot, or, for
/// a tank the player lacks (the buy image), shows the buy tip; a press that turned into a scroll
/// drag does nothing. The detail button opens the tank's stats.
/// </summary>
public class TankImageItem : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    [SerializeField]
    private Text m_NameText;
    [SerializeField]
    private uGUILoadTankIcon m_TankIcon;
    [SerializeField]
    private Image m_BuyTankImage;

    public int Id { get; set; }
    public string TankId { get; set; }
    public TacticsTankInfo TacticsTankInfo { get; set; }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    /// <summary>
    /// A raw name is shown as given; otherwise it is a text key, as tank ids are.
    /// </summary>
    public void SetTankName(string name, bool isRaw)
    {
        m_NameText.text = isRaw ? name : Localization2.Localize(name);
    }

    public void SetTankImage(string tankId)
    {
        m_TankIcon.LoadFigure(tankId, new Vector2(150, 100));
    }

    public void SetBuyTankImage(bool isBuy)
    {
        m_BuyTankImage.enabled = isBuy;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TroopsArrangeUI.Instance.OnStartPress();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (TroopsArrangeUI.Instance.IsScorllPanelMoving())
            return;

        TacticsUI.PlayClickSound();
        if (m_BuyTankImage.enabled)
            TroopsArrangeUI.Instance.OnBuyTankClick(TankId);
        else
            TroopsArrangeUI.Instance.OnSelectTankClick(Id, TankId);
    }

    public void OnDetailClick()
    {
        TacticsUI.PlayClickSound();
        TroopsArrangeUI.Instance.ShowDetail(TacticsTankInfo);
    }
}
