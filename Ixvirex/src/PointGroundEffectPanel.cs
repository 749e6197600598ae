/*
 * Declares a component holding a vertical layout group and an array of effect texts, with no
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PointBattleInfo/PointGroundEffectPanel")]
public class PointGroundEffectPanel : MonoBehaviour
{
    [SerializeField]
    private VerticalLayoutGroup m_LayoutGroup;

    [SerializeField]
    private Text[] m_EffectTexts;
}
