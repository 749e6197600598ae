using UnityEngine;

public class TurretAI : MonoBehaviour {}
