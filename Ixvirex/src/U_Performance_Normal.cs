using UnityEngine;

/// <summary>
/// Empty behaviour; it carries no logic.
/// </summary>
public class U_Performance_Normal : MonoBehaviour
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
