using UnityEngine;

public class Vibration : MonoBehaviour {}
