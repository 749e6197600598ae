using UnityEngine;

public class TypeWriterEffect : MonoBehaviour {}
