using UnityEngine;

public class FormationSlotItem : MonoBehaviour {}
