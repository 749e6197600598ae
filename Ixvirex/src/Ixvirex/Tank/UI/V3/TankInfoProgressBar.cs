/*
 * Fills a stat bar with a label and two stacked Image fills, and writes the difference between two
 * values of a stat in rich-text or label color. ForwardBar is drawn blue on top of BackBar.
 * BackBar is colored green or red depending on the mode, and every fill is value divided by max.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class TankInfoProgressBar : MonoBehaviour
    {
        const string COLOR_RED = "<color=#FF0000>",
                     COLOR_GREEN = "<color=#A8FF00>",
                     COLOR_END_TAG = "</color>";

        public Text MainLabel, SubLabel;
        public Image ForwardBar, BackBar;
        readonly Color BLUE = new Color(0.29411766f, 1, 0.9607843f), RED = Color.red, GREEN = Color.green;

        /// <summary>
        /// Writes a stat change with its sign, green for a gain and red for a loss (the other way
        /// round with colorInvert, for a stat where lower is better); 0 is written plain.
        /// </summary>
        public static void ColorSignText(Text text, float value, bool colorInvert = false)
        {
            if (value == 0)
            {
                text.text = "0";
                return;
            }
            // The comparison runs before ==, so a gain is red only when colorInvert is set: value
            // 3 without colorInvert gives true == false, which is green "+3".
            string valueColor = value > 0 == colorInvert ? COLOR_RED : COLOR_GREEN;
            text.text = valueColor + (value > 0 ? "+" : string.Empty) + value.ToString("0.##") + COLOR_END_TAG;
        }

        /// <summary>
        /// The main label shows the current value, and the sub label shows the change an upgrade
        /// would bring. For example, full 40, upgrade 50, max 100 writes green "+10", with a 0.4
        /// blue fill over a 0.5 green fill.
        /// </summary>
        public void ShowUpgrade(string lanId, float full, float upgrade, float max, bool colorInvert = false)
        {
            MainLabel.text = dfGuiTools.GetLang(lanId) + " " + full.ToString("0.##");
            if (full == upgrade)
            {
                SubLabel.text = string.Empty;
            }
            else
            {
                string valueColor = upgrade > full ? 
                    colorInvert ? COLOR_RED : COLOR_GREEN :
                    colorInvert ? COLOR_GREEN : COLOR_RED;
                SubLabel.text = valueColor + (upgrade - full > 0 ? "+" : string.Empty) + (upgrade - full).ToString("0.##") + COLOR_END_TAG;
            }
            ForwardBar.color = BLUE;
            ForwardBar.fillAmount = full / max;
            BackBar.color = GREEN;
            BackBar.fillAmount = upgrade / max;
        }

        /// <summary>
        /// The difference of current from full is always written in red. For example, current 30,
        /// full 40, max 100 writes "-10", with a 0.3 blue fill over a 0.4 red fill.
        /// </summary>
        public void ShowGarage(string lanId, float current, float full, float max)
        {
            MainLabel.text = dfGuiTools.GetLang(lanId) + " " + full.ToString("0.##");
            if (full == current)
            {
                SubLabel.text = string.Empty;
            }
            else
            {
                SubLabel.text = 
                    COLOR_RED +
                    (current - full > 0 ? "+" : string.Empty) + (current - full).ToString("0.##") +
                    COLOR_END_TAG; 
            }
            ForwardBar.color = BLUE;
            ForwardBar.fillAmount = current / max;
            BackBar.color = RED;
            BackBar.fillAmount = full / max;
        }

		/// <summary>
		/// Colors the sub label through Text.color instead of rich-text tags, and appends unit to
		/// the main label.
		/// </summary>
		public void ShowSelectTankDrivers(string lanId, float noDriversValue, float DriversValue, float max, string unit)
		{
			MainLabel.text = dfGuiTools.GetLang(lanId) + " " + noDriversValue.ToString("0.##") + " " + unit;

			if (noDriversValue == DriversValue)
			{
				SubLabel.text = string.Empty;
			}
			else
			{
				float comparison = DriversValue - noDriversValue;
				// For stat id "tnk003", a decrease is green and an increase red; all other stats
				// use the opposite colors.
				if (lanId == "tnk003")
				{
					SubLabel.text = comparison > 0 ? "+" + comparison.ToString("0.##") : comparison.ToString("0.##");
					SubLabel.color = comparison < 0 ? GREEN : RED;
				}
				else 
				{
					SubLabel.text = comparison > 0 ? "+" + comparison.ToString("0.##") : comparison.ToString("0.##");
					SubLabel.color = comparison > 0 ? GREEN : RED;
				}
			}
			// The smaller of the two values is the blue top fill. The back fill shows the larger
			// one, green when drivers raise the stat and red when they lower it.
			if (DriversValue > noDriversValue)
			{
				ForwardBar.color = BLUE;
				ForwardBar.fillAmount = noDriversValue / max;
				BackBar.color = GREEN;
				BackBar.fillAmount = DriversValue / max;
			}
			else if (DriversValue < noDriversValue)
			{
				ForwardBar.color = BLUE;
				ForwardBar.fillAmount = DriversValue / max;
				BackBar.color = RED;
				BackBar.fillAmount = noDriversValue/ max;
			}
			else
			{
				ForwardBar.color = BLUE;
				ForwardBar.fillAmount = noDriversValue/ max;
				BackBar.color = GREEN;
				BackBar.fillAmount = DriversValue / max;
			}
		}
    }
}
