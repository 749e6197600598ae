using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty behaviour; it carries no logic.
/// </summary>
public class U_DayActiveMissionItem : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
