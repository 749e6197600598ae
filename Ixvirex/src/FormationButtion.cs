using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One formation tab of the troops arrangement screen: the formation's id and slot positions, the
/// arrangement edited for it, and its selected and goes-to-battle marks. A click switches the
/// screen to this formation.
/// </summary>
public class FormationButtion : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image m_SelectImage;
    [SerializeField]
    private Image m_GoToPlayImage;

    public string FormationId { get; set; }
    public List<int> FormationPosition { get; set; }
    public Dictionary<int, FormationTankInfo> ArrangeList { get; private set; }

    /// <summary>
    /// Copies each slot, so edits stay apart from the stored arrangement until the server accepts
    /// them (SaveFormationToServer compares the two).
    /// </summary>
    public void UpdateArrangeList(Dictionary<int, FormationTankInfo> arrangeList)
    {
        ArrangeList = new Dictionary<int, FormationTankInfo>();
        foreach (var pair in arrangeList)
        {
            ArrangeList[pair.Key] = pair.Value.Clone();
        }
    }

    public void SetSelect(bool enable)
    {
        m_SelectImage.enabled = enable;
    }

    public void SetGoToPlayState(bool isGoToPlay)
    {
        m_GoToPlayImage.enabled = isGoToPlay;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        TroopsArrangeUI.Instance.OnFormationClick(FormationId);
    }
}
