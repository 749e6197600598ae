using UnityEngine;

public class GunRotate : MonoBehaviour {}
