/*
 * Renders one day's battle log entries as a single rich-text block and keeps the panel's layout
 * height matched to that text. Refresh builds one colored line per log entry from localized
 * templates and writes the date label. The TextChanged subscription made in Awake and removed in
 * OnDestroy resizes the LayoutElement whenever the log text reports a change.
 */
using System.Collections.Generic;
using Ixvirex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattleRecord/LogElementPanel")]
public class BattleRecordLogPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Text m_DateText;
    [SerializeField]
    private TextEx m_LogText;

    [SerializeField]
    private LayoutElement m_PanelLayoutElement;

    #endregion

    #region Function

    void Awake()
    {
        // Removed again in OnDestroy so the TextEx event keeps no handler for a destroyed panel.
        m_LogText.TextChanged += UpdatePanelPreferredHeight;
    }
    void OnDestroy()
    {
        m_LogText.TextChanged -= UpdatePanelPreferredHeight;
    }

    void UpdatePanelPreferredHeight(string before, string after)
    {
        // The layout height follows the text's preferred height less a fixed 8 units, so the panel
        // grows with the number of log lines.
        m_PanelLayoutElement.preferredHeight = m_LogText.preferredHeight - 8.0f;
    }

    public void Refresh(int date, List<LogElement> logs)
    {
        var builder = new System.Text.StringBuilder();
        {
            LogElement log;
            string messageBase;
            string team;

            for(int i = 0; i < logs.Count; ++i)
            {
                log = logs[i];

                // Teams 1 and 2 open a color tag here; other teams open none.
                switch(log.Team)
                {
                    case 1:
                        builder.Append("<color=#00d2ff>");
                        break;
                    case 2:
                        builder.Append("<color=#f42d2d>");
                        break;
                }

                // Reasons 1 and 3 share one template and 2 and 4 another; any other reason falls
                // back to a bare format that uses team, point name and best team name.
                switch(log.WinReason)
                {
                    case 1:
                    case 3:
                        messageBase = Localization2.instance.Get("war067");
                        break;
                    case 2:
                    case 4:
                        messageBase = Localization2.instance.Get("war068");
                        break;
                    default:
                        messageBase = "{0}{1}{3}";
                        break;

                }

                switch(log.Team)
                {
                    case 1:
                        team = Localization2.instance.Get("war012");
                        break;
                    case 2:
                        team = Localization2.instance.Get("war013");
                        break;
                    default:
                        team = string.Empty;
                        break;
                }

                // The format arguments are {0} team name, {1} battle point name, {2} a constant 0
                // and {3} best team name, and each template chooses which of them it shows.
                builder.AppendFormat(messageBase, team, log.BattlePointName, 0, log.BestTeamName);
                builder.AppendLine("</color>");
            }
        }

        m_LogText.text = builder.ToString();
        // The date goes through Utility.GetDateTime, is moved forward eight hours and is printed
        // as month-day, e.g. "03-07".
        m_DateText.text = Utility.GetDateTime(date).AddHours(8).ToString("MM-dd");
    }

    #endregion
}
