using UnityEngine;

public class GroundSensor : MonoBehaviour {}
