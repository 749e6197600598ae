using UnityEngine;

public class U_TeamHPUILayout : MonoBehaviour {}
