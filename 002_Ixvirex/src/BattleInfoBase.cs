using UnityEngine;

public class BattleInfoBase : MonoBehaviour {}
