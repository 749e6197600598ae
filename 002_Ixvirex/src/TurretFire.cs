using UnityEngine;

public class TurretFire : MonoBehaviour {}
