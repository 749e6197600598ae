using UnityEngine;

public class TrailData : ScriptableObject {}
