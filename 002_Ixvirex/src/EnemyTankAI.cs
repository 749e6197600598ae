using UnityEngine;

public class EnemyTankAI : MonoBehaviour {}
