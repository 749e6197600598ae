using UnityEngine;

public class TeamHPUILayout : MonoBehaviour {}
