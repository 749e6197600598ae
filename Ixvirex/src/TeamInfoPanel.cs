/*
 * Shows one side's background, side name, best player name and tank-driver slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Information/TeamInfoPanel")]
public class TeamInfoPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Sprite[] m_BackgroundSprites;
    [SerializeField]
    private Image m_BackgroundImage;
    [SerializeField]
    private Text m_SideNameText;
    [SerializeField]
    private Text m_BestTeamNameText;
    [SerializeField]
    private TankDriverPanel[] m_TankDrivers;

    #endregion

    #region Property

    /// <summary>
    /// Values 1 and 2 choose background sprite 0 or 1 and the matching side name; other values
    /// change nothing.
    /// </summary>
    public int team
    {
        set
        {
            switch(value)
            {
                case 1:
                    m_BackgroundImage.sprite = m_BackgroundSprites[0];
                    m_SideNameText.text = Localization2.instance.Get("war012");
                    break;
                case 2:
                    m_BackgroundImage.sprite = m_BackgroundSprites[1];
                    m_SideNameText.text = Localization2.instance.Get("war013");
                    break;
            }
        }
    }

    public string bestTeam
    {
        set
        {
            m_BestTeamNameText.text = value;
        }
    }
    #endregion

    #region Function

    /// <summary>
    /// Loads each list entry into the slot with the same index, using entry[0] and entry[1], then
    /// deactivates every slot after the list ends. With four slots and two entries, slots 0 and 1
    /// load and slots 2 and 3 hide. The list must not be longer than m_TankDrivers, and each entry
    /// needs at least two elements.
    /// </summary>
    public void SetTankAndDriver(List<string[]> list)
    {
        int i = 0;
        for(int c = list.Count; i < c; ++i)
        {
            m_TankDrivers[i].Load(list[i][0], list[i][1]);
        }
        for(; i < m_TankDrivers.Length; ++i)
        {
            m_TankDrivers[i].gameObject.SetActive(false);
        }
            
    }

    #endregion
}
