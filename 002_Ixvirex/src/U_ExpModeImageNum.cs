using UnityEngine;

public class U_ExpModeImageNum : MonoBehaviour {}
