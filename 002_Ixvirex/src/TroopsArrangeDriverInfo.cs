using UnityEngine;

public class TroopsArrangeDriverInfo : MonoBehaviour {}
