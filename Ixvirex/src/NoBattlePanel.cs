/*
 * Shows the title of a battle point that is not in battle: the winner after a result, or a plain
 * no-battle notice.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Information/NoBattleInfoPanel")]
public class NoBattlePanel : MonoBehaviour
{
    #region Variable   

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private Text m_TitleText;

    #endregion

    #region Property

    public bool Visible
    {
        set { m_Canvas.enabled = value; }
    }

    #endregion

    #region Function

    public void RefreshByData(TacticsBattlePointData data)
    {
        // Statuses other than 2 and 4 leave the title unchanged.
        switch(data.Status)
        {
            case 2: // Result                   
                string team = string.Empty;
                // WinTeam 1 or 2 picks the side name that goes into the war034 template; any other
                // value inserts an empty name.
                if(data.WinTeam == 1)
                {
                    team = Localization2.instance.Get("war012");
                }
                else if(data.WinTeam == 2)
                {
                    team = Localization2.instance.Get("war013");
                }
                m_TitleText.text = string.Format(Localization2.instance.Get("war034"), team);
                break;
            case 4: // No battle
                m_TitleText.text = Localization2.instance.Get("war031");
                break;
        }
    }

    #endregion
}
