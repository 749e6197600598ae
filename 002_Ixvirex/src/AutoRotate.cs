using UnityEngine;

public class AutoRotate : MonoBehaviour {}
