using UnityEngine;

public class PointerEventEx : MonoBehaviour {}
