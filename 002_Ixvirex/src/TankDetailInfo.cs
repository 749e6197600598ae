using UnityEngine;

public class TankDetailInfo : MonoBehaviour {}
