/*
 * Shows the pre-game countdown: a positive remaining time enables the container with a localized
 * label and the time; zero or less hides it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 遊戲開始倒數計時
/// </summary>
public class U_GameStartsTimeUI : UGUIContainer
{  
    private const string START_IN = "btl003";

    public Image BackGround;
    public Text Label;
    public Text Timer;
    
    public void GameStartingMessage(float time)
    {
        if (time > 0)
        {
            ObjectEnable = true;
            Label.text = Localization2.Localize(START_IN);
            // "N0" rounds to whole seconds, for example 2.6 shows "3".
            Timer.text = time.ToString("N0");
        }
        else
            ObjectEnable = false;
    }
}
