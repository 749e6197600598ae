/*
 * Fills one row of the driver skill list. SetSkillInfo shows a signed, colored value for each
 * skill point and sums them into a total. It passes the total to SetEffectText, which picks a buff
 * id from the skill's thresholds in the downloaded driver effect data. SetSkillInfoAsCombo reuses
 * the row for a combo. The effect button opens the detail text of whichever buff id was set last.
 */
#define SUPPORT_GAME_ANALYTICS
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class SkillItem : MonoBehaviour 
	{
        [SerializeField]
        private Image m_Background;

        [SerializeField]
        private Text m_SkillName;

        [SerializeField]
        private Text m_Total;

        [SerializeField]
        private Button m_EffectBtn;

        [SerializeField]
        private MarqueeText m_EffectText;

        [SerializeField]
        private Text[] m_SkillPoint;

        /// <summary>
        /// Empty means no effect applies, and the effect button then does nothing.
        /// </summary>
        private string mEffectId = string.Empty;

        private void Awake()
        {
            m_EffectBtn.onClick.AddListener( OnEffectBtnClick );
        }

        private void OnDestroy()
        {
            m_EffectBtn.onClick.RemoveListener( OnEffectBtnClick );
        }

        public void SetSkillInfo( SkillInfo skillInfo )
        {
            m_SkillName.text = Localization2.Localize( skillInfo.SkillId );

            int skillPointTotal = 0;
            // Stops at the shorter of the slot array and the point list; slots beyond the list
            // keep what they showed before.
            for ( int i = 0; i < m_SkillPoint.Length && i < skillInfo.PointList.Length; ++i )
            {
                // Example: points 2, 0, -1 show "+2" in green, a hidden slot and "-1" in red, for
                // a total of 1.
                m_SkillPoint[i].enabled = skillInfo.PointList[i] != 0;
                if ( skillInfo.PointList[i] != 0 )
                {
                    m_SkillPoint[i].text = ( skillInfo.PointList[i] > 0 ? "+" : string.Empty );
                    m_SkillPoint[i].text += skillInfo.PointList[i].ToString();

                    m_SkillPoint[i].color = skillInfo.PointList[i] > 0 ? Color.green : Color.red;

                    skillPointTotal += skillInfo.PointList[i];
                }
            }

            // A zero total shows "0" in red, because only values above zero are green.
            m_Total.text = ( skillPointTotal > 0 ? "+" : string.Empty );
            m_Total.text += skillPointTotal.ToString();
            m_Total.color = skillPointTotal > 0 ? Color.green : Color.red;

            SetEffectText( skillInfo.SkillId, skillPointTotal );
        }

        private void SetEffectText( string skillId, int value )
        {
            mEffectId = string.Empty;

            DriverEffectElement element;
            if ( GameDataDownloader.DriverEffectData.TryGetValue( skillId, out element ) )
            {
                int s1 = element.S1Total;
                int s2 = element.S2Total;
                int s3 = element.S3Total;
                int w = element.WTotal;

                // Tiers are checked in order. At or below the W total gives the W buff; between
                // that and the S1 total gives none; a zero S2 or S3 total means the tier below has
                // no upper bound. Example with W -3, S1 3, S2 6, S3 0: value 4 gives S1, 7 gives
                // S2, -5 gives W and 1 gives nothing.
                if ( value <= w )
                {
                    mEffectId = element.WBuffId;
                }
                else if ( value < s1 )
                {
                    mEffectId = string.Empty;
                }
                else if ( ( value >= s1 && ( s2 == 0 || value < s2 ) ) )
                {
                    mEffectId = element.S1BuffId;
                }
                else if ( ( value >= s2 && ( s3 == 0 || value < s3 ) ) )
                {
                    mEffectId = element.S2BuffId;
                }
                else if ( value >= s3 )
                {
                    mEffectId = element.S3BuffId;
                }
            }

            m_EffectText.SetText( Localization2.Localize( mEffectId ) );
            // The color follows the sign of the total, not the tier that was chosen.
            m_EffectText.Color = value > 0 ? Color.green : Color.red;
        }

        /// <summary>
        /// Shows a crew combo in this row: the combo's name and its buff, with no skill points.
        /// The buff's detail opens on the effect button, as for a skill.
        /// </summary>
        public void SetSkillInfoAsCombo( TankCalculator.ComboSkillData combo, System.Collections.Generic.List<global::Driver> drivers )
        {
            m_SkillName.text = Localization2.Localize( combo.Combo.Id );
            // Every point slot is hidden, not only those up to a list length, so no value from an
            // earlier SetSkillInfo call on this row stays visible.
            for ( int i = 0; i < m_SkillPoint.Length; ++i )
            {
                m_SkillPoint[i].enabled = false;
            }
            m_Total.text = string.Empty;
            mEffectId = combo.BuffId;
            m_EffectText.SetText( Localization2.Localize( mEffectId ) );
            m_EffectText.Color = Color.green;
        }

        public void SetBackground( bool enable )
        {
            m_Background.enabled = enable;
        }

        private void OnEffectBtnClick()
        {
            if ( !string.IsNullOrEmpty( mEffectId ) )
            {
                // The detail text is looked up with "1" appended to the buff id as its
                // localization key.
                ItemDetailUI.OpenUI( Localization2.Localize( mEffectId + "1" ) );
            }
        }
	}
}
