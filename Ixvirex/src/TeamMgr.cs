using UnityEngine;

/// <summary>
/// The team information panel of the battle (members of each side).
/// </summary>
public class TeamMgr : MonoBehaviour
{
    public static TeamMgr instance;
    public GameObject InformationPanel;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void InformationSwitch(bool show)
    {
        if (InformationPanel != null) InformationPanel.SetActive(show);
    }
}
