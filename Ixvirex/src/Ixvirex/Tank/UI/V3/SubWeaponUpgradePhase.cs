/*
 * Fills one upgrade phase row with a numbered title from a localized format, a localized attribute
 * name and a value. An unreached phase is grey throughout; a reached one is white with a green
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SubWeaponUpgradePhase : MonoBehaviour
    {
        [SerializeField] Text m_Title;
        [SerializeField] Text m_Attritube;
        [SerializeField] Text m_Value;

        /// <summary>
        /// Mid grey, 128 of 255 on each channel.
        /// </summary>
        readonly Color GRAY_COLOR = new Color(0.5019608f, 0.5019608f, 0.5019608f);

        public void SetUpgradePhaseInfo(int titleIndex, string type, string value, bool isReach)
        {
            m_Title.text = string.Format(Localization2.Localize("wpn012"), titleIndex);
            m_Attritube.text = Localization2.Localize(type);
            m_Value.text = value;

            // Both branches set all three colors, so a reused row never keeps colors from its
            // previous state.
            if (!isReach)
            {
                m_Title.color = GRAY_COLOR;
                m_Attritube.color = GRAY_COLOR;
                m_Value.color = GRAY_COLOR;
            }
            else
            {
                m_Title.color = Color.white;
                m_Attritube.color = Color.white;
                m_Value.color = Color.green;
            }
        }
    }
}
