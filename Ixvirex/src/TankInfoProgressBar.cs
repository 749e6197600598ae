/*
 * Fills a stat row made of a main label, a signed difference label and two overlaid fill bars.
 * Each of the three Show methods compares two values of a stat against a shared maximum. Every
 * bar's fill is its value divided by max, so 10 against a max of 40 fills 0.25. The front bar is
 * always blue, and the back bar's color and the label color show whether the second value is
 * higher or lower.
 */
using UnityEngine;

public class TankInfoProgressBar : MonoBehaviour
{
    /// <summary>
    /// These are inline color markup tags. They wrap the signed difference text in ShowUpgrade and
    /// ShowGarage.
    /// </summary>
    private const string COLOR_RED = "[color #FF0000]";
    private const string COLOR_GREEN = "[color #A8FF00]";
    private const string COLOR_END_TAG = "[/color]";

    public dfLabel MainLabel;
    public dfLabel SubLabel;
    public dfSprite ForwardBar;
    public dfSprite BackBar;

    private readonly Color BLUE = new Color(75f / 255, 1f, 245f / 255);
    private readonly Color RED = Color.red;
    private readonly Color GREEN = Color.green;
   
    /// <summary>
    /// Compares the full stat with its upgraded value. Going from 10 to 12 shows "+2" in green, or
    /// in red when colorInvert marks a stat where lower is better. A drop to 8 shows "-2" with the
    /// colors swapped. The back bar shows the upgraded value behind the current one.
    /// </summary>
    public void ShowUpgrade(string lanId, float full, float upgrade, float max, bool colorInvert = false)
    {
        MainLabel.Text = dfGuiTools.GetLang(lanId) +" "+ full.ToString("0.##");
        if (full == upgrade)
        {
            SubLabel.Text = string.Empty;
        }
        else
        {
            string color = upgrade > full ? (colorInvert ? COLOR_RED : COLOR_GREEN) :
                            (colorInvert ? COLOR_GREEN : COLOR_RED);
            SubLabel.Text = color + (upgrade - full > 0 ? "+" : string.Empty) +
                (upgrade - full).ToString("0.##") + COLOR_END_TAG;
        }

        ForwardBar.Color = BLUE;
        ForwardBar.FillAmount = full / max;

        BackBar.Color = GREEN;
        BackBar.FillAmount = upgrade / max;
    }

    /// <summary>
    /// The difference is always wrapped in the red tag, so a current value below full shows as a
    /// red negative number. The red back bar holds the full value, and the blue front bar shows how
    /// much of it is current.
    /// </summary>
    public void ShowGarage(string lanId, float current, float full, float max)
    {
        MainLabel.Text = dfGuiTools.GetLang(lanId) + " " + full.ToString("0.##");
        if (full == current)
        {
            SubLabel.Text = string.Empty;
        }
        else
        {
            SubLabel.Text = COLOR_RED + (current - full > 0 ? "+" : string.Empty) +
                (current - full).ToString("0.##") + COLOR_END_TAG;
        }

        ForwardBar.Color = BLUE;
        ForwardBar.FillAmount = current / max;

        BackBar.Color = RED;
        BackBar.FillAmount = full / max;
    }

    /// <summary>
    /// Unlike the other methods, this one colors the difference through SubLabel.Color instead of
    /// markup, and appends a unit to the main text. The bars always put the smaller value in front,
    /// so the gap shows in green for a gain and in red for a loss.
    /// </summary>
    public void ShowSelectTankDrivers(string lanId, float noDriversValue, float DriversValue, float max, string unit)
    {
        MainLabel.Text = dfGuiTools.GetLang(lanId) + " " + noDriversValue.ToString("0.##") + " " + unit;
        if (noDriversValue == DriversValue)
        {
            SubLabel.Text = string.Empty;
        }
        else
        {
            float change = DriversValue - noDriversValue;
			// For this one label id, the color mapping is reversed, so a decrease is shown in
			// green.
			if (lanId == "tnk003") {//oil_upkeep 这个一样的道理也用颜色反向
				SubLabel.Text = change > 0 ? "+" + change.ToString("0.##") : change.ToString("0.##");
				SubLabel.Color = change < 0 ? GREEN : RED;
			} else {
				SubLabel.Text = change > 0 ? "+" + change.ToString("0.##") : change.ToString("0.##");
				SubLabel.Color = change > 0 ? GREEN : RED;
			}
        }

        if (DriversValue > noDriversValue)
        {
            ForwardBar.Color = BLUE;
            ForwardBar.FillAmount = noDriversValue / max;

            BackBar.Color = GREEN;
            BackBar.FillAmount = DriversValue / max;
        }
        else if (DriversValue < noDriversValue)
        {
            ForwardBar.Color = BLUE;
            ForwardBar.FillAmount = DriversValue / max;

            BackBar.Color = RED;
            BackBar.FillAmount = noDriversValue / max;
        }
        else 
        {
            ForwardBar.Color = BLUE;
            ForwardBar.FillAmount = noDriversValue / max;

            BackBar.Color = GREEN;
            BackBar.FillAmount = DriversValue / max;
        }
    }
}
