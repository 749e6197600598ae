using UnityEngine;

public class FormationButtion : MonoBehaviour {}
