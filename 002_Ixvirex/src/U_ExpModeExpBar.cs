using UnityEngine;

public class U_ExpModeExpBar : MonoBehaviour {}
