using UnityEngine;

public class TankDriverPanel : MonoBehaviour {}
