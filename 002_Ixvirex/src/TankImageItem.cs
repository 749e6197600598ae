using UnityEngine;

public class TankImageItem : MonoBehaviour {}
