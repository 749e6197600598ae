using UnityEngine;

public class BattleInfoButton : MonoBehaviour {}
